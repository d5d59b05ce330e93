/*
 * Keeps a ring's centre and two radii; pasting shifts only the centre, so both radii survive a
 * paste.
 */
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>A ring ROI: centre, outer and inner radius.</summary>
    public class CircleROIModel : RoiBaseParameter, ICircleROI
    {
        private Point centerPoint;
        private double radius;
        private double minRadius;

        public Point CenterPoint { get => centerPoint; set => SetProperty(ref centerPoint, value); }

        /// <summary>
        /// CenterX and CenterY rebuild the point and report the change under CenterPoint.
        /// </summary>
        public double CenterX { get => centerPoint.X; set => CenterPoint = new Point(value, centerPoint.Y); }

        public double CenterY { get => centerPoint.Y; set => CenterPoint = new Point(centerPoint.X, value); }

        public double Radius { get => radius; set => SetProperty(ref radius, value); }

        /// <summary>
        /// Stored apart from Radius with no check between them, so a MinRadius above Radius is kept
        /// as given.
        /// </summary>
        public double MinRadius { get => minRadius; set => SetProperty(ref minRadius, value); }

        public override void PastROI(Point center)
        {
            CenterPoint = center;
        }
    }
}
