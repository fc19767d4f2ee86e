/*
 * Defines Unicode, byte-packed structs for exchanging a print job report with native code.
 * JOBREPORT nests TARGETPRINTERJOBINFO, which in turn nests PRINTERJOBINFO. Strings are inline
 * character arrays and bools are single bytes, so the whole layout has a fixed size.
 */
using System.Runtime.InteropServices;

namespace GPPreviewCode
{
    public enum EJobType
    {
        eGPJob,
        eNGPJob,
        ePGPJob
    }

    [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack=1 )]
    public struct PRINTERJOBINFO
    {
        /// <summary>
        /// An inline array of 5 UTF-16 chars; marshaling keeps at most 4 chars plus a null
        /// terminator.
        /// </summary>
        [ MarshalAs( UnmanagedType.ByValTStr, SizeConst = 5 ) ]
        public string strPrnUniqueName;
        public uint unPaperSize;

        /// <summary>
        /// Marshaled as one byte rather than the default four-byte BOOL, so with Pack=1 unCopies
        /// follows it directly.
        /// </summary>
        [ MarshalAs( UnmanagedType.I1 ) ]
        public bool bColorJob;
        public uint unCopies;

        [ MarshalAs( UnmanagedType.I1 ) ]
        public bool bCollate;
        public uint unNUp;

        [ MarshalAs( UnmanagedType.I1 ) ]
        public bool bDuplex;
    };

    [ StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1 ) ]
    public struct TARGETPRINTERJOBINFO
    {
        public PRINTERJOBINFO PrinterJobInfo;

        /// <summary>
        /// SizeConst counts characters, each 2 bytes under CharSet.Unicode, including the
        /// terminator.
        /// </summary>
        [ MarshalAs( UnmanagedType.ByValTStr, SizeConst = 21 ) ]
        public string strApplicationName;

        [ MarshalAs( UnmanagedType.ByValTStr, SizeConst = 51 ) ]
        public string strApplicationDesc;

        [ MarshalAs( UnmanagedType.ByValTStr, SizeConst = 260 ) ]
        public string strDocumentName;
        public uint unColorSidesPrinted;
        public uint unColorSidesSaved;
        public uint unBWSidesPrinted;
        public uint undwBWSidesSaved;
    }

    [ StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1 ) ]
    public struct JOBREPORT
    {
        public ushort sNoOfTries;
        /// <summary>
        /// The enum marshals as a 4-byte int.
        /// </summary>
        public EJobType eJobType;
        public TARGETPRINTERJOBINFO TrgPrnJobInfo;
        [ MarshalAs( UnmanagedType.ByValTStr, SizeConst = 11 ) ]
        public string strDate;
        [ MarshalAs( UnmanagedType.ByValTStr, SizeConst = 9 ) ]
        public string strTime;
    };
}
