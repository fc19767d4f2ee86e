/*
 * Gives the managed layout of DEVMODEW as passed to DocumentProperties and CreateDC. With
 * sequential layout and Unicode strings, each ByValTStr field holds 32 UTF-16 characters, 64
 * bytes, and all the fields add up to the 220-byte public part. The order and widths must stay as
 * they are, or every later field lands at the wrong offset. The driver's private bytes are not
 * part of this class, so a full device mode stays in an unmanaged buffer and only this part is
 * marshalled in and out.
 */
using System.Runtime.InteropServices;

namespace MSAPI
{
    /// <summary>
    /// Windows structures passed to the printer driver.
    /// </summary>
    public static class SafeNativeMethods
    {
        /// <summary>
        /// DEVMODEW: the public part of a printer's device mode; the driver's private bytes
        /// follow it in the same buffer. A class, so a caller can hold "none yet" as null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class DEVMODE
        {
            /// <summary>
            /// DocumentProperties modes.
            /// </summary>
            public const int DM_UPDATE = 10; // DM_IN_BUFFER | DM_OUT_BUFFER: merge the input, write the output
            /// <summary>
            /// Has the same value as DM_OUT_BUFFER alone: it writes the printer's current settings
            /// to the output buffer and reads no input.
            /// </summary>
            public const int DM_COPY = 2;
            /// <summary>
            /// Shows the driver's own settings dialog.
            /// </summary>
            public const int DM_PROMPT = 4;

            /// <summary>
            /// dmFields bits.
            /// </summary>
            public enum DM : uint
            {
                DM_ORIENTATION = 0x00000001,
                DM_PAPERSIZE = 0x00000002,
                DM_PAPERLENGTH = 0x00000004,
                DM_PAPERWIDTH = 0x00000008,
                DM_COPIES = 0x00000100,
                DM_DEFAULTSOURCE = 0x00000200,
                DM_PRINTQUALITY = 0x00000400,
                DM_COLOR = 0x00000800,
                DM_DUPLEX = 0x00001000,
                DM_YRESOLUTION = 0x00002000,
                DM_COLLATE = 0x00008000,
                DM_FORMNAME = 0x00010000,
                DM_MEDIATYPE = 0x02000000
            }

            public enum DMORIENT : short
            {
                DMORIENT_PORTRAIT = 1,
                DMORIENT_LANDSCAPE = 2
            }

            public enum DMCOLLATE : short
            {
                DMCOLLATE_FALSE = 0,
                DMCOLLATE_TRUE = 1
            }

            public enum DMCOLOR : short
            {
                DMCOLOR_MONOCHROME = 1,
                DMCOLOR_COLOR = 2
            }

            public enum DMDUPLEX : short
            {
                DMDUP_SIMPLEX = 1,
                /// <summary>
                /// Vertical turns the sheet on the long edge of a portrait page, horizontal on the
                /// short edge.
                /// </summary>
                DMDUP_VERTICAL = 2,
                DMDUP_HORIZONTAL = 3
            }

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public ushort dmSpecVersion;
            public ushort dmDriverVersion;
            public ushort dmSize;
            /// <summary>
            /// Byte count of the private data after the public part; the whole buffer is dmSize
            /// plus dmDriverExtra.
            /// </summary>
            public ushort dmDriverExtra;
            /// <summary>
            /// The driver reads a member only when its DM bit is set here, so changing a value
            /// needs its bit set as well.
            /// </summary>
            public uint dmFields;
            public short dmOrientation;
            public short dmPaperSize;
            /// <summary>
            /// dmPaperLength and dmPaperWidth are in tenths of a millimetre and override
            /// dmPaperSize when their bits are set.
            /// </summary>
            public short dmPaperLength;
            public short dmPaperWidth;
            public short dmScale;
            public short dmCopies;
            public short dmDefaultSource;
            public short dmPrintQuality;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public ushort dmLogPixels;
            public uint dmBitsPerPel;
            public uint dmPelsWidth;
            public uint dmPelsHeight;
            public uint dmNup;
            public uint dmDisplayFrequency;
            public uint dmICMMethod;
            public uint dmICMIntent;
            public int dmMediaType;
            public uint dmDitherType;
            public uint dmReserved1;
            public uint dmReserved2;
            public uint dmPanningWidth;
            public uint dmPanningHeight;
        }

        /// <summary>
        /// DEVMODE dmFields bits.
        /// </summary>
        public enum DEVMODEFields : uint
        {
            Orientation = 0x00000001,
            PaperSize = 0x00000002
        }
    }
}
