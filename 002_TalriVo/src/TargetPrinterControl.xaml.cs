using System.Windows.Controls;
using MIREVO;

namespace TalriVo
{
    /// <summary>
    /// The toolbar's target printer list (combo_Items, of PrinterInfoCol) and duplex choice.
    /// </summary>
    public partial class TargetPrinterControl : UserControl
    {
        public TargetPrinterControl()
        {
            InitializeComponent();
            // The duplex list shows the chosen printer's eDuplexMode (0/1/2 = None/LongEdge/
            // ShortEdge; none selected while it is not defined) and writes the user's choice back
            // to it, before PreviewUI's handlers and the print job read it.
            combo_Items.SelectionChanged += (sender, e) =>
            {
                PrinterInfoCol printerInfoCol = combo_Items.SelectedItem as PrinterInfoCol;
                if (null != printerInfoCol)
                    ComboDuplex.SelectedIndex = (int)printerInfoCol.PrinterInfo.eDuplexMode;
            };
            ComboDuplex.SelectionChanged += (sender, e) =>
            {
                PrinterInfoCol printerInfoCol = combo_Items.SelectedItem as PrinterInfoCol;
                if (null != printerInfoCol && 0 <= ComboDuplex.SelectedIndex)
                    printerInfoCol.PrinterInfo.eDuplexMode = (EDuplexMode)ComboDuplex.SelectedIndex;
            };
        }
    }
}
