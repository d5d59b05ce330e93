/*
 * Maps a point in the MoveAreaPage's own point space to a pixel position on that page by scaling
 * its offset from OriPoint by ActualWidth/PointsWidth and ActualHeight/PointsHeight.
 */
using Apps.UIHelper.Extern;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace VMBaseControls.Base.ImageView.ROI
{
    public class PointFillConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var p = (Point)values[0];
            var t = parameter as MoveAreaPage;
            // The converter parameter must be the MoveAreaPage; with OriPoint (0,0), PointsWidth
            // 200 and ActualWidth 100, an X of 50 maps to 25.
            return new Point(t.ActualWidth * (p.X - t.OriPoint.X) / t.PointsWidth, t.ActualHeight * (p.Y - t.OriPoint.Y) / (t.PointsHeight));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The mapping is one-way, so both back-conversions return null.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
