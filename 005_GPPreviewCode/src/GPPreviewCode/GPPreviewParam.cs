using System.Runtime.InteropServices;

namespace GPPreviewCode
{
    /// <summary>
    /// What the driver sends on the "<event>P_Pipe" pipe in execute mode: copies and collate the
    /// application asked for, and the application's name. The driver fixes the layout.
    /// </summary>
    public static class GPPreviewParam
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PREVIEWINVOKEREQDATA
        {
            public uint unCopies;
            [MarshalAs(UnmanagedType.Bool)]
            public bool bCollate;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PREVIEWINVOKEAPPDATA
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MIREVO.GPConstants.MAX_PATH)]
            public string strAppName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MIREVO.GPConstants.MAX_PATH)]
            public string strAppDesc;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PAPREVIEWPARAM
        {
            public PREVIEWINVOKEREQDATA PreviewInvokeReqData;
            public PREVIEWINVOKEAPPDATA PreviewInvokeAppData;
        }
    }
}
