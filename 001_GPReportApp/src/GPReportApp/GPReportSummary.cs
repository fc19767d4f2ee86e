/*
 * Holds the report's totals, chart inputs and top-printers table as settable properties; each
 * setter stores its value and then raises PropertyChanged with that property's name.
 */
using System.ComponentModel;
using System.Data;
using System.Windows;

namespace GPReportApp
{
    /// <summary>
    /// The totals of the savings report. The report window keeps one instance as its DataContext,
    /// so each change is announced.
    /// </summary>
    public class GPReportSummary : INotifyPropertyChanged
    {
        private int _nPagesPrinted;
        private int _nPagesSaved;
        private double _dCostSpent;
        private double _dCostSaved;
        private double _dCO2Saved;
        private double _dTreesSaved;
        private LineData _lineChartData;
        /// <summary>
        /// Read as X pages printed and Y pages saved, the same layout GPPieChart.Data expects.
        /// </summary>
        private Point _printedSavedPieChartData;
        private DataTable _topPrintersData;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// No equality check is made, so assigning an unchanged value still raises the event.
        /// </summary>
        public int PagesPrinted { get { return _nPagesPrinted; } set { _nPagesPrinted = value; OnPropertyChanged("PagesPrinted"); } }
        public int PagesSaved { get { return _nPagesSaved; } set { _nPagesSaved = value; OnPropertyChanged("PagesSaved"); } }
        public double CostSpent { get { return _dCostSpent; } set { _dCostSpent = value; OnPropertyChanged("CostSpent"); } }
        public double CostSaved { get { return _dCostSaved; } set { _dCostSaved = value; OnPropertyChanged("CostSaved"); } }
        public double CO2Saved { get { return _dCO2Saved; } set { _dCO2Saved = value; OnPropertyChanged("CO2Saved"); } }
        public double TreesSaved { get { return _dTreesSaved; } set { _dTreesSaved = value; OnPropertyChanged("TreesSaved"); } }
        public LineData LineChartData { get { return _lineChartData; } set { _lineChartData = value; OnPropertyChanged("LineChartData"); } }
        public Point PrintedSavedPieChartData { get { return _printedSavedPieChartData; } set { _printedSavedPieChartData = value; OnPropertyChanged("PrintedSavedPieChartData"); } }
        /// <summary>
        /// Only replacing the whole table raises the event; edits to its rows are not announced
        /// from here.
        /// </summary>
        public DataTable TopPrintersData { get { return _topPrintersData; } set { _topPrintersData = value; OnPropertyChanged("TopPrintersData"); } }

        private void OnPropertyChanged(string strPropertyName)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                // The name string must match the property name exactly, or bound targets will not
                // refresh.
                handler(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
    }
}
