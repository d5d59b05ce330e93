/*
 * Holds four rectangles as sixteen independent bindable values: an angle, origin point, width and
 * height for each of First, Second, Third and Fourth. Each setter goes through
 * RoiParameter.SetProperty, so a change notification carries that one property's name, and an
 * equal value raises nothing. No setter touches another rectangle's values. The base Clone copies
 * all sixteen by value, since double and Point are value types.
 */
using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// Four rotatable rectangles edited together.
    /// </summary>
    public class DorderixQuadraCoverRoiParameter : RoiParameter
    {
        private double _AngleFirst;
        public double AngleFirst { get => _AngleFirst; set => SetProperty(ref _AngleFirst, value); }

        /// <summary>
        /// A Point cannot be edited in place through the property; assign a new Point to move the
        /// first rectangle's origin.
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

        private double _AngleThird;
        public double AngleThird { get => _AngleThird; set => SetProperty(ref _AngleThird, value); }

        private Point _OriginPointThird;
        public Point OriginPointThird { get => _OriginPointThird; set => SetProperty(ref _OriginPointThird, value); }

        private double _WidthThird;
        public double WidthThird { get => _WidthThird; set => SetProperty(ref _WidthThird, value); }

        private double _HeightThird;
        public double HeightThird { get => _HeightThird; set => SetProperty(ref _HeightThird, value); }

        /// <summary>
        /// Until set, every value keeps its default, so an unset rectangle has zero angle, zero
        /// width and height, and origin (0,0).
        /// </summary>
        private double _AngleFourth;
        public double AngleFourth { get => _AngleFourth; set => SetProperty(ref _AngleFourth, value); }

        private Point _OriginPointFourth;
        public Point OriginPointFourth { get => _OriginPointFourth; set => SetProperty(ref _OriginPointFourth, value); }

        private double _WidthFourth;
        public double WidthFourth { get => _WidthFourth; set => SetProperty(ref _WidthFourth, value); }

        private double _HeightFourth;
        public double HeightFourth { get => _HeightFourth; set => SetProperty(ref _HeightFourth, value); }
    }
}
