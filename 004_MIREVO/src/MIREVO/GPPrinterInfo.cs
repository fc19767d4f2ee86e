namespace MIREVO
{
    /// <summary>
    /// Duplex mode of a target printer.
    /// </summary>
    public enum EDuplexMode
    {
        eDuplexMode_None,
        eDuplexMode_LongEdge,
        eDuplexMode_ShortEdge
    }

    /// <summary>
    /// A target printer as the preview shows and prints to it.
    /// </summary>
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
