/*
 * Holds two rectangles as eight independent bindable values, four per rectangle. Every setter goes
 * through RoiParameter.SetProperty, which stores the value and raises PropertyChanged under the
 * property's own name only when it differs from the stored one.
 */
using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// Two rotatable rectangles edited together.
    /// </summary>
    public class DorderixDoubleCoverRoiParameter : RoiParameter
    {
        private double _AngleFirst;
        public double AngleFirst { get => _AngleFirst; set => SetProperty(ref _AngleFirst, value); }

        /// <summary>
        /// Point is a struct, so moving the origin means assigning a whole new Point. The base
        /// Clone copies it by value, so the copy stays independent of the original.
        /// </summary>
        private Point _OriginPointFirst;
        public Point OriginPointFirst { get => _OriginPointFirst; set => SetProperty(ref _OriginPointFirst, value); }

        private double _WidthFirst;
        public double WidthFirst { get => _WidthFirst; set => SetProperty(ref _WidthFirst, value); }

        private double _HeightFirst;
        public double HeightFirst { get => _HeightFirst; set => SetProperty(ref _HeightFirst, value); }

        private double _AngleSecond;
        public double AngleSecond { get => _AngleSecond; set => SetProperty(ref _AngleSecond, value); }

        private Point _OriginPointSecond;
        public Point OriginPointSecond { get => _OriginPointSecond; set => SetProperty(ref _OriginPointSecond, value); }

        private double _WidthSecond;
        public double WidthSecond { get => _WidthSecond; set => SetProperty(ref _WidthSecond, value); }

        private double _HeightSecond;
        public double HeightSecond { get => _HeightSecond; set => SetProperty(ref _HeightSecond, value); }
    }
}
