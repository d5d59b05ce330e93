using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// A coordinate system: origin and the two axis vectors.
    /// </summary>
    public class DorderixXYParameter : RoiParameter
    {
        private Point _OriginPoint;
        public Point OriginPoint { get => _OriginPoint; set => SetProperty(ref _OriginPoint, value); }

        private Vector _XVector;
        public Vector XVector { get => _XVector; set => SetProperty(ref _XVector, value); }

        private Vector _YVector;
        public Vector YVector { get => _YVector; set => SetProperty(ref _YVector, value); }
    }
}
