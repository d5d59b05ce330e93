/*
 * Stores a rotatable rectangle as bindable properties set through the base SetProperty, with a
 * name and two visibility flags beside its geometry.
 */
using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// A rotatable rectangle (template box or mask): top-left origin, size and angle.
    /// </summary>
    public class DorderixCoverRoiParameter : RoiParameter
    {
        private string _Name;
        public string Name { get => _Name; set => SetProperty(ref _Name, value); }

        /// <summary>
        /// When Angle is 0, the opposite corner is OriginPoint plus Width and Height; for example,
        /// (10, 20) with 30 by 40 reaches (40, 60).
        /// </summary>
        private Point _OriginPoint;
        public Point OriginPoint { get => _OriginPoint; set => SetProperty(ref _OriginPoint, value); }

        private double _Width;
        public double Width { get => _Width; set => SetProperty(ref _Width, value); }

        private double _Height;
        public double Height { get => _Height; set => SetProperty(ref _Height, value); }

        private double _Angle;
        public double Angle { get => _Angle; set => SetProperty(ref _Angle, value); }

        /// <summary>
        /// Both flags start false.
        /// </summary>
        private bool _TIsSignVisible;
        public bool TIsSignVisible { get => _TIsSignVisible; set => SetProperty(ref _TIsSignVisible, value); }

        private bool _IsAngleVis;
        public bool IsAngleVis { get => _IsAngleVis; set => SetProperty(ref _IsAngleVis, value); }
    }
}
