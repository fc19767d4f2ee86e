using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TalriVo
{
    /// <summary>
    /// A binding converter that calls a view's Convert* method (a ConvertHandler); the views
    /// register one under each method's name.
    /// </summary>
    public class GPValueConverter : IValueConverter
    {
        private readonly ConvertHandler m_ConvertHandler;

        public GPValueConverter(ConvertHandler convertHandler)
        {
            m_ConvertHandler = convertHandler;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return m_ConvertHandler(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
