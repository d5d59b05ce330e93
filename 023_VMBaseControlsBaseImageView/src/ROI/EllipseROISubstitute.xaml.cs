/*
 * Placeholder ellipse for drawing an elliptical ROI, the counterpart of CircleROISubstitute with
 * separate horizontal and vertical radii. Its dependency properties start at the origin and at
 * zero, so the shape has no size until its radii are set.
 */
using System.Windows;

namespace VMBaseControls.Base.ImageView.ROI
{
    public partial class EllipseROISubstitute : ROISubstitute
    {
        public EllipseROISubstitute()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Center of the ellipse; both radii are measured from this point.
        /// </summary>
        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }

        public static readonly DependencyProperty CenterPointProperty =
            DependencyProperty.Register("CenterPoint", typeof(Point), typeof(EllipseROISubstitute), new PropertyMetadata(new Point()));

        /// <summary>
        /// Horizontal half-axis, independent of RadiusY; equal values give a circle.
        /// </summary>
        public double RadiusX
        {
            get { return (double)GetValue(RadiusXProperty); }
            set { SetValue(RadiusXProperty, value); }
        }

        public static readonly DependencyProperty RadiusXProperty =
            DependencyProperty.Register("RadiusX", typeof(double), typeof(EllipseROISubstitute), new PropertyMetadata((double)0));

        /// <summary>
        /// Vertical half-axis, defaulting to 0 like RadiusX.
        /// </summary>
        public double RadiusY
        {
            get { return (double)GetValue(RadiusYProperty); }
            set { SetValue(RadiusYProperty, value); }
        }

        public static readonly DependencyProperty RadiusYProperty =
            DependencyProperty.Register("RadiusY", typeof(double), typeof(EllipseROISubstitute), new PropertyMetadata((double)0));


    }
}
