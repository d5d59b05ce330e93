/*
 * Stores centre and radius through the base SetProperty and exposes the centre's coordinates as
 * separate values.
 */
using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// A circle to measure: centre and radius.
    /// </summary>
    public class DorderixCircleMesRoiParameter : RoiParameter
    {
        private Point _CenterPoint;
        public Point CenterPoint { get => _CenterPoint; set => SetProperty(ref _CenterPoint, value); }

        private double _Radius;
        public double Radius { get => _Radius; set => SetProperty(ref _Radius, value); }

        /// <summary>
        /// Read from CenterPoint each time, so they have no setters; for example, centre (120, 80)
        /// gives CenterX 120 and CenterY 80.
        /// </summary>
        public double CenterX => CenterPoint.X;

        public double CenterY => CenterPoint.Y;
    }
}
