/*
 * Keeps one point; pasting replaces it with the given centre, and setting an equal point raises no
 * change.
 */
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>A point ROI.</summary>
    public class PointROIModel : RoiBaseParameter, IPointROI
    {
        private Point centerPoint;

        public Point CenterPoint { get => centerPoint; set => SetProperty(ref centerPoint, value); }

        public override void PastROI(Point center)
        {
            CenterPoint = center;
        }
    }
}
