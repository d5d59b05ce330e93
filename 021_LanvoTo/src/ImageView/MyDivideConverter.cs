/*
 * Divides the first of two bound doubles by the second for a multi-binding, converting one way
 * only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// values[0] / values[1], e.g. a width over 2 for a rotation centre.
    /// </summary>
    public class MyDivideConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two values, or one that is not a double, gives UnsetValue so the binding
            // uses its fallback; a zero divisor gives Infinity or NaN by double rules.
            if (values == null || values.Length < 2 || !(values[0] is double) || !(values[1] is double))
                return DependencyProperty.UnsetValue;
            return (double)values[0] / (double)values[1];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
