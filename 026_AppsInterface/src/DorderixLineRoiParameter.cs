/*
 * Stores a line as two bindable Points, with read-only X and Y accessors over them.
 */
using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// A line from StartPoint to EndPoint.
    /// </summary>
    public class DorderixLineRoiParameter : RoiParameter
    {
        private Point _StartPoint;
        public Point StartPoint { get => _StartPoint; set => SetProperty(ref _StartPoint, value); }

        private Point _EndPoint;
        public Point EndPoint { get => _EndPoint; set => SetProperty(ref _EndPoint, value); }

        /// <summary>
        /// Computed on each read; moving a point raises a change named StartPoint or EndPoint only.
        /// </summary>
        public double StartPointX => StartPoint.X;

        public double StartPointY => StartPoint.Y;

        public double EndPointX => EndPoint.X;

        public double EndPointY => EndPoint.Y;
    }
}
