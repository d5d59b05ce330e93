/*
 * Shows the template part named "line" once the base template is applied, so this rectangle ROI
 * draws with a visible line.
 */
using System.Windows;
using System.Windows.Shapes;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.ROI
{
    [ROIDisplayForInterfaceType(typeof(ILineRectROI))]
    public class LineRectROI : RectROI
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var line =Template.FindName("line",this) as Line;
            line.Visibility = Visibility.Visible;
        }
    }
}
