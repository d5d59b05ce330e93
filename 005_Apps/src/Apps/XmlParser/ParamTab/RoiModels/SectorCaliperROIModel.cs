/*
 * Keeps an arc of calipers by its end points, radius and two flags; pasting moves both points
 * alike and leaves the rest, so the arc keeps its shape.
 */
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>An arc of calipers: start and end point, radius, arc flags, and the calipers' size and number.</summary>
    public class SectorCaliperROIModel : RoiBaseParameter, ISectorCaliperROI
    {
        private Point startPoint;
        private Point endPoint;
        private double radius;
        private bool isLargeArc;
        private bool isClockwise;
        private double caliperWidth;
        private double caliperHeight;
        private uint caliperNum;

        public Point StartPoint { get => startPoint; set => SetProperty(ref startPoint, value); }

        public Point EndPoint { get => endPoint; set => SetProperty(ref endPoint, value); }

        public double Radius { get => radius; set => SetProperty(ref radius, value); }

        public bool IsLargeArc { get => isLargeArc; set => SetProperty(ref isLargeArc, value); }

        public bool IsClockwise { get => isClockwise; set => SetProperty(ref isClockwise, value); }

        public double CaliperWidth { get => caliperWidth; set => SetProperty(ref caliperWidth, value); }

        public double CaliperHeight { get => caliperHeight; set => SetProperty(ref caliperHeight, value); }

        /// <summary>
        /// Unsigned, so a negative count cannot be stored; zero is accepted.
        /// </summary>
        public uint CaliperNum { get => caliperNum; set => SetProperty(ref caliperNum, value); }

        /// <summary>Moves the arc so that the middle of its chord is at center.</summary>
        public override void PastROI(Point center)
        {
            // Shift is center minus the chord's middle: ends (2,2) and (8,2) have middle (5,2), so
            // pasting at (0,0) shifts by (-5,-2), giving (-3,0) and (3,0).
            Vector shift = center - new Point((StartPoint.X + EndPoint.X) / 2, (StartPoint.Y + EndPoint.Y) / 2);
            // Two separate sets, so two change events fire, the first with only the start moved.
            StartPoint += shift;
            EndPoint += shift;
        }
    }
}
