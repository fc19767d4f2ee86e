namespace MIREVO
{
    /// <summary>
    /// Duplex mode of a target printer.
    /// </summary>
    public enum EDuplexMode
    {
        /// <summary>
        /// No duplex choice stored for the printer yet (never saved: only values from 0 are).
        /// </summary>
        eDuplexMode_NotDefined = -1,
        eDuplexMode_None,
        eDuplexMode_LongEdge,
        eDuplexMode_ShortEdge
    }

    /// <summary>
    /// A target printer as the preview shows and prints to it.
    /// </summary>
    /// <summary>
    /// The values of GPPrinterInfo.eColorId, a printer's colour label (red, yellow, green), as the
    /// printer list colours it.
    /// </summary>
    public static class QualityStamp
    {
        public const uint FORMAL_BW_INCORRECT = 0;
        public const uint INFORMAL_BW_INCORRECT = 1;
        public const uint INFORMAL_GRAY_CORRECT = 2;
    }

    public class GPPrinterInfo
    {
        public string strPrinterUniqueName;
        public EDuplexMode eDuplexMode;
        public EColorModeState eColorModeState;
        public uint eColorId;
        public double dSheetCost;
        public double dColorInkCost;
        public double dBWInkCost;
        public bool bIsColorCapable;
        public bool bIsFilePrinter;
    }
}
