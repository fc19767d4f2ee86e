using System.Windows.Controls;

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
        }
    }
}
