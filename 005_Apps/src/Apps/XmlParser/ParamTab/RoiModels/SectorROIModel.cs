/*
 * Keeps a ring sector by centre, radii and two angles; pasting moves only the centre, and
 * AngleRange is derived, not stored.
 */
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>A sector of a ring: centre, radii, and start and end angle (AngleRange is their span).</summary>
    public class SectorROIModel : RoiBaseParameter, ISectorROI
    {
        private Point centerPoint;
        private double radius;
        private double minRadius;
        private double startAngle;
        private double endAngle;

        public Point CenterPoint { get => centerPoint; set => SetProperty(ref centerPoint, value); }

        /// <summary>
        /// Rebuilds the point, so the change is reported as CenterPoint.
        /// </summary>
        public double CenterX { get => centerPoint.X; set => CenterPoint = new Point(value, centerPoint.Y); }

        public double CenterY { get => centerPoint.Y; set => CenterPoint = new Point(centerPoint.X, value); }

        public double Radius { get => radius; set => SetProperty(ref radius, value); }

        public double MinRadius { get => minRadius; set => SetProperty(ref minRadius, value); }

        public double StartAngle { get => startAngle; set => SetProperty(ref startAngle, value); }

        public double EndAngle { get => endAngle; set => SetProperty(ref endAngle, value); }

        public double AngleRange
        {
            // Span from start to end: StartAngle 30 and EndAngle 120 give 90.
            get => EndAngle - StartAngle;
            // Keeps StartAngle and moves EndAngle: with StartAngle 30, setting 90 makes EndAngle
            // 120; the event is raised for EndAngle, not AngleRange.
            set => EndAngle = StartAngle + value;
        }

        public override void PastROI(Point center)
        {
            CenterPoint = center;
        }
    }
}
