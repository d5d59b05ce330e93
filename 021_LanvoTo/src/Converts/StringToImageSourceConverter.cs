/*
 * Converts a string path or URI, relative or absolute, into a BitmapImage for WPF bindings;
 * converting back is not supported and returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace LanvoTo.Converts
{
    public class StringToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or empty string yields null; a value that is not a string makes the cast
            // throw.
            var str = (string)value;
            if (!string.IsNullOrEmpty(str))
            {
                return new BitmapImage(new Uri(str, UriKind.RelativeOrAbsolute));
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
