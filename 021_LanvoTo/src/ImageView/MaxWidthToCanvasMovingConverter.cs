using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Margin of a label that CanvasMoving drags: none, so the label stays where it is moved to.
    /// </summary>
    public class MaxWidthToCanvasMovingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
