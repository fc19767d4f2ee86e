using System.Runtime.InteropServices;

namespace GPXPSPartReader
{
    /// <summary>
    /// Notifications the external part reader writes to the "<event>_Pipe" pipe: a NOTIFYSTATE
    /// header, then the FDS, FD or FP record it names (unSize bytes). The reader fixes the layout:
    /// sequential, part URIs as MAX_PATH wide-character strings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct NOTIFYSTATE
    {
        public ENotifyEvent eEvent;
        public uint unSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FDSNOTIFY
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MIREVO.GPConstants.MAX_PATH)]
        public string strPTURI;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FDNOTIFY
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MIREVO.GPConstants.MAX_PATH)]
        public string strPTURI;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FPNOTIFY
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MIREVO.GPConstants.MAX_PATH)]
        public string strPTURI;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MIREVO.GPConstants.MAX_PATH)]
        public string strPageURI;
    }
}
