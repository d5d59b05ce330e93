/*
 * Behaves as PolygonROI, except that once its template is applied it fills the template polygon
 * named "mPolygon" with a fixed brush parsed from a colour string, a new brush on each template
 * application.
 */
using System.Windows.Controls;
using System.Windows.Media;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// 多边型掩膜ROI
    /// </summary>
    [ROIDisplayForInterfaceType(typeof(IPolygonMaskROI))]
    public class PolygonMaskROI : PolygonROI
    {
        System.Windows.Shapes.Polygon mPolygon;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            mPolygon = Template.FindName("mPolygon", this) as System.Windows.Shapes.Polygon;
            mPolygon.Fill = new BrushConverter().ConvertFromString("#7FFF5400") as Brush;
        }
    }
}
