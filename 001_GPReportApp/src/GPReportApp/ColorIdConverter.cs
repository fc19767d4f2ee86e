/*
 * Converts a string color id from a WPF binding into one of three image brushes held by
 * GPPieChart, for one-way display. Unknown ids, null or non-string values yield null, and any
 * exception is logged.
 */
using System;
using System.Windows.Data;

namespace GPReportApp
{
    public class ColorIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
        {
            try
            {
                // A non-string value makes this cast throw, which the catch below turns into a
                // null result.
                string colorId = (string)value;

                switch (colorId)
                {
                    case "0":
                        return GPCharts.GPPieChart.RedImageBrush;

                    case "1":
                        return GPCharts.GPPieChart.YellowImageBrush;

                    case "2":
                        return GPCharts.GPPieChart.GreenImageBrush;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                MIREVO.GPResult.LogException("Convert(...) :- " + ex.ToString());
            }

            // Null or unrecognised ids reach here.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
        {
            // Bindings using this converter must be one-way.
            throw new System.NotSupportedException();
        }
    }
}
