using System.IO.Compression;
using TalriVo;
using MIREVO;

namespace GPPreviewCode
{
    /// <summary>
    /// Declares a class whose only member is a parameterless constructor with an empty body.
    /// </summary>
    class PTReader
    {
        public PTReader()
        {
        }
    }
}
