/*
 * Keeps a line of calipers by its two end points; pasting moves both by the same vector, so
 * length, direction and caliper settings stay.
 */
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>A line of calipers: start and end point, the calipers' size, angle and number.</summary>
    public class LineCaliperROIModel : RoiBaseParameter, ILineCaliperROI
    {
        private Point startPoint;
        private Point endPoint;
        private double caliperRotateAngle;
        private double caliperWidth;
        private double caliperHeight;
        private uint caliperNum;

        public Point StartPoint { get => startPoint; set => SetProperty(ref startPoint, value); }

        public Point EndPoint { get => endPoint; set => SetProperty(ref endPoint, value); }

        public double CaliperRotateAngle { get => caliperRotateAngle; set => SetProperty(ref caliperRotateAngle, value); }

        public double CaliperWidth { get => caliperWidth; set => SetProperty(ref caliperWidth, value); }

        public double CaliperHeight { get => caliperHeight; set => SetProperty(ref caliperHeight, value); }

        public uint CaliperNum { get => caliperNum; set => SetProperty(ref caliperNum, value); }

        /// <summary>Moves the line so that its middle is at center.</summary>
        public override void PastROI(Point center)
        {
            // The shift runs from the line's middle to center: start (0,0) and end (10,4) have
            // middle (5,2), so pasting at (20,20) shifts by (15,18), giving (15,18) to (25,22).
            Vector shift = center - new Point((StartPoint.X + EndPoint.X) / 2, (StartPoint.Y + EndPoint.Y) / 2);
            // Two separate sets, so listeners get two change events, the first with only the start
            // moved.
            StartPoint += shift;
            EndPoint += shift;
        }
    }
}
