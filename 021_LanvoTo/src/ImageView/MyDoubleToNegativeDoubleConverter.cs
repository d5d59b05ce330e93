using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// A thickness v gives -v: as a Margin it pulls the element out by its own stroke.
    /// </summary>
    public class MyDoubleToNegativeDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double v = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (targetType == typeof(Thickness))
                return new Thickness(-v);
            return -v;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
