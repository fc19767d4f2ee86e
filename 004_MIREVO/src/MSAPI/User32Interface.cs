/*
 * Holds constants for DocumentProperties modes and GetDeviceCaps indexes. DM_IN_BUFFER and
 * DM_OUT_BUFFER OR together into the 10 of DEVMODE.DM_UPDATE.
 */
namespace MSAPI
{
    /// <summary>
    /// Constants of the Windows printing and device-context API.
    /// </summary>
    public static class User32Interface
    {
        public const int DM_OUT_BUFFER = 2;
        public const int DM_IN_BUFFER = 8;
        public const string DRIVER_WINSPOOL = "WINSPOOL";

        /// <summary>
        /// GetDeviceCaps indexes.
        /// </summary>
        public static class NativeHelper
        {
            public const int HORZRES = 8;
            public const int VERTRES = 10;
            public const int LOGPIXELSX = 88;
            public const int LOGPIXELSY = 90;
            public const int PHYSICALWIDTH = 110;
            public const int PHYSICALHEIGHT = 111;
            /// <summary>
            /// Offsets of the printable area from the paper edge, in device units. PHYSICALWIDTH
            /// covers the whole sheet, HORZRES only the printable width.
            /// </summary>
            public const int PHYSICALOFFSETX = 112;
            public const int PHYSICALOFFSETY = 113;
        }
    }
}
