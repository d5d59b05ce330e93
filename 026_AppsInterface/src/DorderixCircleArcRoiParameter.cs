/*
 * Stores an arc's geometry as bindable properties, each set through the base SetProperty; nothing
 * here checks or derives a value.
 */
using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// An arc: centre, radius and the start and end angles in degrees.
    /// </summary>
    public class DorderixCircleArcRoiParameter : RoiParameter
    {
        private Point _CenterPoint;
        public Point CenterPoint { get => _CenterPoint; set => SetProperty(ref _CenterPoint, value); }

        private double _Radius;
        public double Radius { get => _Radius; set => SetProperty(ref _Radius, value); }

        /// <summary>
        /// Nothing here ties MinRadius to Radius, so it can exceed it.
        /// </summary>
        private double _MinRadius;
        public double MinRadius { get => _MinRadius; set => SetProperty(ref _MinRadius, value); }

        /// <summary>
        /// The angles are kept as given, with no wrapping into a range and no ordering of start
        /// against end.
        /// </summary>
        private double _StartAngle;
        public double StartAngle { get => _StartAngle; set => SetProperty(ref _StartAngle, value); }

        private double _EndAngle;
        public double EndAngle { get => _EndAngle; set => SetProperty(ref _EndAngle, value); }
    }
}
