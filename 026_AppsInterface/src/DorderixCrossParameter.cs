using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// The point placed by the centre-locating cross.
    /// </summary>
    public class DorderixCrossParameter : RoiParameter
    {
        private double _PointX;
        public double PointX { get => _PointX; set => SetProperty(ref _PointX, value); }

        private double _PointY;
        public double PointY { get => _PointY; set => SetProperty(ref _PointY, value); }
    }
}
