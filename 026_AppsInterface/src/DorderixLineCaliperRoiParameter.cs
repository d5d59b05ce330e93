/*
 * Describes a line by its two end points plus the count, size and rotation of the caliper boxes
 * along it. Each of the six values is set and notified on its own, so nothing here recomputes box
 * positions when an end point moves.
 */
using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// A line with CaliperNum caliper boxes spaced along it.
    /// </summary>
    public class DorderixLineCaliperRoiParameter : RoiParameter
    {
        private Point _StartPoint;
        public Point StartPoint { get => _StartPoint; set => SetProperty(ref _StartPoint, value); }

        private Point _EndPoint;
        public Point EndPoint { get => _EndPoint; set => SetProperty(ref _EndPoint, value); }

        /// <summary>
        /// Unsigned, so it cannot be negative; zero is accepted.
        /// </summary>
        private uint _CaliperNum;
        public uint CaliperNum { get => _CaliperNum; set => SetProperty(ref _CaliperNum, value); }

        private double _CaliperWidth;
        public double CaliperWidth { get => _CaliperWidth; set => SetProperty(ref _CaliperWidth, value); }

        private double _CaliperHeight;
        public double CaliperHeight { get => _CaliperHeight; set => SetProperty(ref _CaliperHeight, value); }

        private double _CaliperRotateAngle;
        public double CaliperRotateAngle { get => _CaliperRotateAngle; set => SetProperty(ref _CaliperRotateAngle, value); }
    }
}
