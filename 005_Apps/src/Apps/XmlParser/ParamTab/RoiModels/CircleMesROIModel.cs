/*
 * Keeps a measuring circle's centre and radius; pasting moves the centre and leaves the radius,
 * and an equal value raises no change.
 */
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>A measuring circle ROI: centre and radius.</summary>
    public class CircleMesROIModel : RoiBaseParameter, ICircleMesROI
    {
        private Point centerPoint;
        private double radius;

        public Point CenterPoint { get => centerPoint; set => SetProperty(ref centerPoint, value); }

        public double Radius { get => radius; set => SetProperty(ref radius, value); }

        public override void PastROI(Point center)
        {
            CenterPoint = center;
        }
    }
}
