/*
 * Converts a count-like binding value to a Visibility. Null shows the element, values of one or
 * less collapse it, and larger values show it: 1 gives Collapsed, 2 gives Visible. Converting back
 * is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace LanvoTo.Controls
{
    public class ComboxVisbileConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // System.Convert.ToInt32 throws on values it cannot turn into an integer.
                if (System.Convert.ToInt32(value) <= 1)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
