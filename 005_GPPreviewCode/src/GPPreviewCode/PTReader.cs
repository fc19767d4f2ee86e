using System.IO.Compression;
using System.Reflection.Emit;
using TalriVo;
using MIREVO;
using GPUXMLSchema;

namespace GPPreviewCode
{
    /// <summary>
    /// It has no members, and constructing it has no effect.
    /// </summary>
    class PTReader
    {
        public PTReader()
        {
        }
    }
}
