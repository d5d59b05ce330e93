/*
 * Holds the placement of one pasted layer (origin, angle, X skew, width, height), together with a
 * group name and two untyped slots for its state and content. All of these are bindable through
 * SetProperty.
 */
using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// A pasted layer: origin, angle, skew, size and its content.
    /// </summary>
    public class DorderixPasterParameter : RoiParameter
    {
        private Point _OriginPoint;
        public Point OriginPoint { get => _OriginPoint; set => SetProperty(ref _OriginPoint, value); }

        private double _Angle;
        public double Angle { get => _Angle; set => SetProperty(ref _Angle, value); }

        private double _SkewAngleX;
        public double SkewAngleX { get => _SkewAngleX; set => SetProperty(ref _SkewAngleX, value); }

        private double _Width;
        public double Width { get => _Width; set => SetProperty(ref _Width, value); }

        private double _Height;
        public double Height { get => _Height; set => SetProperty(ref _Height, value); }

        private string _GroupName;
        public string GroupName { get => _GroupName; set => SetProperty(ref _GroupName, value); }

        /// <summary>
        /// State and SubContent are plain references, so the base MemberwiseClone leaves a copy
        /// pointing at the same objects as the original.
        /// </summary>
        private object _State;
        public object State { get => _State; set => SetProperty(ref _State, value); }

        private object _SubContent;
        public object SubContent { get => _SubContent; set => SetProperty(ref _SubContent, value); }
    }
}
