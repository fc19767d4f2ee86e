/*
 * Defines a managed copy of a native settings block whose byte layout is fixed by sequential
 * layout, 1-byte packing and Unicode strings of fixed length, so it can be marshalled to and from
 * unmanaged memory. GPDEVMODE nests print settings (printer name, process id and basic page
 * settings), features (duplex, pages per sheet and watermark) and a rules profile, and two
 * signature words around them are what IsValid checks. The class holds one such block behind the
 * Devmode property. The enums supply the numeric values stored in those fields.
 */
using System.Runtime.InteropServices;


namespace MIREVO
{
	public class GPDevmode
	{
		/// <summary>
		/// Pages per printed sheet group: two sides with duplex on, one with it off.
		/// </summary>
		public const uint c_unDUPLEX_STATE_ENABLED = 2;
		public const uint c_unDUPLEX_STATE_DISABLED = 1;

		/// <summary>
		/// GPDEVMODE is a struct, so the getter returns a copy: changing a field on the returned
		/// value leaves the stored block alone, and the changed copy must be assigned back through
		/// the setter.
		/// </summary>
		public GPDevmode.GPDEVMODE Devmode
		{
			get
			{
				return this._gpDevmode;
			}
			set
			{
				this._gpDevmode = value;
			}
		}

		/// <summary>
		/// Pack = 1 leaves no padding between fields, so field order and each SizeConst set every
		/// byte offset; reordering or resizing one field moves every field after it.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
		public struct GPDEVMODE
		{
			/// <summary>
			/// Returns true only when both signature fields hold the same values as DEV_SIGNATURE_1
			/// and DEV_SIGNATURE_2; a default, all-zero struct returns false.
			/// </summary>
			public bool IsValid()
			{
				bool result = false;
				if (1196442701U == this.dwSignature1 && 1126279289U == this.dwSignature2)
				{
					result = true;
				}
				return result;
			}

			public uint dwSignature1;

			/// <summary>
			/// ByValTStr with CharSet.Unicode stores the text inline as a fixed buffer of 21 UTF-16
			/// characters, which is 42 bytes.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
			public string strAppName;

			public GPDevmode.PRINTSETTINGSDEV PrintSettings;

			public GPDevmode.FEATURESDEV Features;

			public GPDevmode.RULESPROFILEDEV RulesProfile;

			public uint dwSignature2;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
		public struct BASICSETTINGSDEV
		{
			/// <summary>
			/// Enums with no declared base type are int, so each enum field here takes 4 bytes in
			/// the layout.
			/// </summary>
			public GPDevmode.EOrientation eOrientation;

			public ushort usMediaSize;

			public ushort usMediaLength;

			public ushort usMediaWidth;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
			public string strMediaSize;

			public ushort usMediaType;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
			public string strMediaType;

			public GPDevmode.EColorMode eColorMode;

			public ushort usInputBin;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
			public string strInputBin;

			public ushort usOutputBin;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
			public string strOutputBin;

			public int lPrintQuality;

			public ushort usXDPI;

			public ushort usYDPI;

			public GPDevmode.ECollate eCollate;

			public ushort usCopies;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
		public struct DUPLEXDEV
		{
			public GPDevmode.EDuplexState eDuplexState;

			/// <summary>
			/// I1 marshals the bool as a single byte instead of the default 4-byte form, and the
			/// layout depends on that width.
			/// </summary>
			[MarshalAs(UnmanagedType.I1)]
			public bool bIfPrnSupports;

			[MarshalAs(UnmanagedType.I1)]
			public bool bEnforceFlag;
		}

		public enum ECollate
		{
			eUnCollated,
			eCollated,
			eForceUnCollated,
			eForceCollated
		}

		public enum EColorMode
		{
			eNone,
			eGrayScale,
			eColor
		}

		public enum EDuplexState
		{
			eDuplexOff,
			eDuplexAuto
		}

		public enum ENUpDirection
		{
			eRightBottom,
			eBottomRight,
			eLeftBottom,
			eBottomLeft
		}

		public enum EOrientation
		{
			eNone,
			ePortrait,
			eLandscape
		}

		/// <summary>
		/// Each value equals its page count, so casting to int gives pages per sheet directly:
		/// eFourUp gives 4, and eNone gives 0.
		/// </summary>
		public enum EPagesPerSheet
		{
			eNone = 0,
			eOneUp = 1,
			eTwoUp = 2,
			eFourUp = 4,
			eSixUp = 6,
			eNineUp = 9,
			eSixteenUp = 16
		}

		public enum ESmartPreview
		{
			eOnWastePage,
			eAlwaysOn
		}

		public enum EWMJustification
		{
			eLeft,
			eCenter,
			eRight
		}

		public enum EWMLayering
		{
			eWMOverlayed,
			eWMUnderlayed
		}

		public enum EWMPosition
		{
			eTop,
			eMiddle,
			eBottom
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
		public struct FEATURESDEV
		{
			public GPDevmode.DUPLEXDEV Duplex;

			public GPDevmode.NUPDEV NUp;

			public GPDevmode.WATERMARKDEV Watermark;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
		public struct NUPDEV
		{
			public GPDevmode.EPagesPerSheet eNUp;

			public GPDevmode.ENUpDirection eNUpDirection;

			[MarshalAs(UnmanagedType.I1)]
			public bool bEnforceFlag;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
		public struct PRINTSETTINGSDEV
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 221)]
			public string strPrinterName;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
			public string strPrnUniqueName;

			public uint unAppPID;

			public GPDevmode.BASICSETTINGSDEV BasicSettings;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
		public struct RULESDEV
		{
			/// <summary>
			/// These flags are 4-byte ints, not one-byte bools as elsewhere; usLinesPerPage and
			/// usPercentBlankArea each carry the value that goes with the flag before them.
			/// </summary>
			public int bCompletelyBlankPages;

			public int bRemoveHeaderFooter;

			public int bLinesPerPage;

			public ushort usLinesPerPage;

			public int bPagesOnlyImages;

			public int bPrintOnlyText;

			public int bPercentBlankArea;

			public ushort usPercentBlankArea;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
		public struct RULESPROFILEDEV
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
			public string strProfileName;

			public GPDevmode.RULESDEV RulesDev;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
		public struct WATERMARKDEV
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
			public string strWMText;

			public ushort usWMTransperancy;

			public ushort usWMAngle;

			public GPDevmode.EWMLayering eWMLayering;

			public GPDevmode.EWMPosition eWMPosition;

			public GPDevmode.EWMJustification eWMJustification;

			public GPDevmode.WMFontImage unFontImage;

			public GPDevmode.WMTextImage unTextImage;

			public GPDevmode.WMFontImageName unWMFontImage;

			[MarshalAs(UnmanagedType.I1)]
			public bool bEnforceFlag;
		}

		/// <summary>
		/// Both fields sit at offset 0 and share the same four bytes, so writing one overwrites the
		/// other and only one meaning is held at a time.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode, Pack = 1)]
		public struct WMFontImage
		{
			[FieldOffset(0)]
			public uint dwFontSize;

			[FieldOffset(0)]
			public uint dwImageWidth;
		}

		[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode, Pack = 1)]
		public struct WMFontImageName
		{
			/// <summary>
			/// Both names map to the same 21-character slot in the layout, so setting one replaces
			/// the other.
			/// </summary>
			[FieldOffset(0)]
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
			public string strWMFontName;

			[FieldOffset(0)]
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
			public string strImageFileName;
		}

		[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode, Pack = 1)]
		public struct WMTextImage
		{
			[FieldOffset(0)]
			public uint dwTextColor;

			[FieldOffset(0)]
			public uint dwImageHeight;
		}

		public const string PROPERTYBAG_GPDEVMODE = "GP DEVMODE PROPERTY";

		public const string PROPERTYBAG_GPJOBPRINTTICKET = "ELMERIA JOB PRINTTICKET";

		private const int DEV_VERSION = 20993;

		private const int DEV_SIGNATURE_1 = 1196442701;

		private const int DEV_SIGNATURE_2 = 1126279289;

		public const int nPQStartDevIndex = 90001;

		/// <summary>
		/// Starts as an all-zero block, so IsValid returns false until a block with matching
		/// signatures is assigned.
		/// </summary>
		private GPDevmode.GPDEVMODE _gpDevmode;
	}
}
