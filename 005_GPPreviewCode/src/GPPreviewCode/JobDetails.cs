/*
 * Mirrors a native job-summary record for interop. It uses sequential layout with 1-byte packing,
 * an inline fixed-length Unicode document name and one-byte booleans. Its field order and sizes
 * must match the native side for marshaling to line up.
 */
using System;
using System.Runtime.InteropServices;

namespace GPPreviewCode
{
    [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct JOBDETAILS
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MIREVO.GPConstants.MAX_PATH)]
        public string strDocumentName;
        public UInt32 unTotalPage;
        public UInt32 unPaperSize;
        [MarshalAs(UnmanagedType.I1)]
        public bool bColorJob;
        [MarshalAs(UnmanagedType.I1)]
        public bool bDuplex;
        public UInt32 unNUp;
        public UInt32 unPagesSaved;
        public UInt32 unEstimatedSaves;
        public float fTotalImagePercentage;
        public float fImagePercentageSaved;
        public float fTotalTextPercentage;
        public float fTextPercentageSaved;
    }
}
