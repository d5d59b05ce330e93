/*
 * Holds one centre point; CenterX and CenterY are read from it on each access and have no setters
 * of their own.
 */
using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// A point region.
    /// </summary>
    public class DorderixPointRoiParameter : RoiParameter
    {
        private Point _CenterPoint;
        public Point CenterPoint { get => _CenterPoint; set => SetProperty(ref _CenterPoint, value); }

        public double CenterX => CenterPoint.X;

        public double CenterY => CenterPoint.Y;
    }
}
