/*
 * Declares an empty internal reader class with only a parameterless constructor.
 */
using MIREVO;

namespace GPPreviewCode
{
    class PCReader
    {
        public PCReader()
        {
        }
    }
}
