/*
 * Declares one delegate type whose parameters are value, target type, parameter and culture, and
 * which returns an object.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TalriVo
{
    public delegate Object ConvertHandler(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture);
}
