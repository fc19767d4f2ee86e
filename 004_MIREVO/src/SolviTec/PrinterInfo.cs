using System;
using System.Runtime.InteropServices;

namespace SolviTec
{
    /// <summary>
    /// A target printer as the TPIL registry value stores it: capability overrides, colour
    /// label and print costs.
    /// </summary>
    public class PrinterInfo
    {
        public string strPUN;
        public bool bColorCapability;
        public bool bDuplexCapability;
        public bool bFilePrinter;
        public uint ColorId;
        public double dColorInkCost;
        public double dBWInkCost;
        public double dSheetCost;
        public Guid PrinterGUID;
        public byte byMask;
    }

    /// <summary>
    /// A printer's colour label (PrinterInfo.ColorId), as the report's top-printers list shows it.
    /// </summary>
    public enum EColorID : uint
    {
        Red = 0,
        Yellow = 1,
        Green = 2
    }

    /// <summary>
    /// Colour label and print costs given to a newly added printer.
    /// </summary>
    public class DefaultPrinterInfo
    {
        public uint DefColorId;
        public double DefSheetCost;
        public double DefColorInkCost;
        public double DefBWInkCost;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct INTEROP_PRINTCOST
    {
        public double SheetCost;
        public double ColorInkCost;
        public double BWInkCost;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct INTEROP_DEFAULTFORNEWPRINTER
    {
        public INTEROP_PRINTCOST DefPrintCost;
        public uint DefLabel;
    }

    /// <summary>
    /// The TPIL defaults registry value: defaults for new printers and the currency.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct INTEROP_TPILDEFAULTS
    {
        public ushort Version;
        public INTEROP_DEFAULTFORNEWPRINTER DefForNewPrinter;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string CurrencyID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string CurrencySymbol;
    }
}
