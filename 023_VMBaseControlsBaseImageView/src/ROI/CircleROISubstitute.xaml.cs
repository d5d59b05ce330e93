/*
 * Placeholder circle shown while a circle ROI is drawn. CircleROI.Draw sets CenterPoint to the
 * start position and its move handler sets Radius, both in parent control coordinates, which are
 * divided by ControlToImageRadio on release.
 */
using System.Windows;

namespace VMBaseControls.Base.ImageView.ROI
{
    public partial class CircleROISubstitute : ROISubstitute
    {
        public CircleROISubstitute()
        {
            InitializeComponent();
        }

        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }

        public static readonly DependencyProperty CenterPointProperty =
            DependencyProperty.Register("CenterPoint", typeof(Point), typeof(CircleROISubstitute), new PropertyMetadata(new Point()));

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(CircleROISubstitute), new PropertyMetadata((double)0));
    }
}
