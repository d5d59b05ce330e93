/*
 * Converts between a packed 32-bit ARGB integer and a SolidColorBrush for WPF bindings.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Apps.Data.ShapeDefine
{
    public class ColorToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var color = (int)value;
            // Each byte is shifted down and masked with 255, so 0xFF00FF00 gives A 255, R 0, G
            // 255, B 0, even though that int is negative.
            var a = (color >> 24) & 255;
            var r = (color >> 16) & 255;
            var g = (color >> 8) & 255;
            var b = (color >> 0) & 255;

            var solidColor = new SolidColorBrush(Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b));
            return solidColor;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var solidColor = (SolidColorBrush)value;
            var color = solidColor.Color;
            // Rebuilds the bytes as unsigned and casts the sum to int, so any alpha of 128 or more
            // yields a negative value.
            int colorInt = (int)(((uint)color.A << 24) + ((uint)color.R << 16) + ((uint)color.G << 8) + ((uint)color.B << 0));
            return colorInt;
        }
    }
}
