/*
 * Keeps a circle of calipers as bindable values; each setter goes through SetProperty, so writing
 * an equal value raises no PropertyChanged, and pasting moves only the centre.
 */
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>A circle of calipers: centre, radius, start angle, and the calipers' size and number.</summary>
    public class CircleCaliperROIModel : RoiBaseParameter, ICircleCaliperROI
    {
        private Point centerPoint;
        private double radius;
        private double startAngle;
        private double caliperWidth;
        private double caliperHeight;
        private uint caliperNum;

        public Point CenterPoint { get => centerPoint; set => SetProperty(ref centerPoint, value); }

        /// <summary>
        /// Writes a new Point through CenterPoint, so the change is announced as CenterPoint, not
        /// CenterX; setting 5 on (3,7) gives (5,7).
        /// </summary>
        public double CenterX { get => centerPoint.X; set => CenterPoint = new Point(value, centerPoint.Y); }

        public double CenterY { get => centerPoint.Y; set => CenterPoint = new Point(centerPoint.X, value); }

        public double Radius { get => radius; set => SetProperty(ref radius, value); }

        public double StartAngle { get => startAngle; set => SetProperty(ref startAngle, value); }

        public double CaliperWidth { get => caliperWidth; set => SetProperty(ref caliperWidth, value); }

        public double CaliperHeight { get => caliperHeight; set => SetProperty(ref caliperHeight, value); }

        /// <summary>
        /// Unsigned, so a negative count cannot be stored; zero is accepted.
        /// </summary>
        public uint CaliperNum { get => caliperNum; set => SetProperty(ref caliperNum, value); }

        public override void PastROI(Point center)
        {
            CenterPoint = center;
        }
    }
}
