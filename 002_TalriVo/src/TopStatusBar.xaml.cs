using System.Globalization;
using System.Windows.Controls;

namespace TalriVo
{
    /// <summary>
    /// The status bar above the pages: this job's page counts and the user's savings so far.
    /// </summary>
    public partial class TopStatusBar : UserControl
    {
        public TopStatusBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// objArray: pages printed (int), pages saved (int), cost saved (double), cost spent
        /// (double), currency symbol (string), as PreviewUI.PopulateReportSummary sends them.
        /// </summary>
        public void PopulateReportSummary(object[] objArray)
        {
            int nPagesSaved = (int)objArray[1];
            double dCostSaved = (double)objArray[2];
            double dCostSpent = (double)objArray[3];
            string strCurrency = objArray[4] as string;
            txtPagesSaved.Text = nPagesSaved.ToString(CultureInfo.CurrentCulture);
            txtCostSaved.Text = strCurrency + dCostSaved.ToString("0.00", CultureInfo.CurrentCulture);
            txtCostSpent.Text = strCurrency + dCostSpent.ToString("0.00", CultureInfo.CurrentCulture);
            txtOriginalCost.Text = strCurrency + (dCostSpent + dCostSaved).ToString("0.00", CultureInfo.CurrentCulture);
        }
    }
}
