using System.Runtime.InteropServices;

namespace MIREVO
{
    /// <summary>
    /// Sizes the native structures of the suite share.
    /// </summary>
    public static class GPConstants
    {
        /// <summary>
        /// Characters of a Windows path buffer (MAX_PATH).
        /// </summary>
        public const int MAX_PATH = 260;
    }

    /// <summary>
    /// A native RECT (left, top, right, bottom).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
