using System;
using System.Globalization;
using System.Windows.Data;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Gives the ConverterParameter as a double whatever the bound value (a constant divisor for
    /// MyDivideConverter).
    /// </summary>
    public class MyDoubleToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
