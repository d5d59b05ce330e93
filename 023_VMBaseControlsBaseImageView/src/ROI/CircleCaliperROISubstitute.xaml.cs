using System.Windows;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// Preview of a circle caliper: the circle around the press point through the pointer.
    /// </summary>
    public partial class CircleCaliperROISubstitute : ROISubstitute
    {
        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }
        public static readonly DependencyProperty CenterPointProperty =
            DependencyProperty.Register("CenterPoint", typeof(Point), typeof(CircleCaliperROISubstitute), new PropertyMetadata(new Point()));

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(CircleCaliperROISubstitute), new PropertyMetadata(0d));

        public CircleCaliperROISubstitute()
        {
            InitializeComponent();
        }
    }
}
