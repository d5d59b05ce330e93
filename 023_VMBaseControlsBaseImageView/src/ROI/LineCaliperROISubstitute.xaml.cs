using System.Windows;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// Preview of a line caliper: the line from the press point to the pointer.
    /// </summary>
    public partial class LineCaliperROISubstitute : ROISubstitute
    {
        public Point StartPoint
        {
            get { return (Point)GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }
        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register("StartPoint", typeof(Point), typeof(LineCaliperROISubstitute), new PropertyMetadata(new Point()));

        public Point EndPoint
        {
            get { return (Point)GetValue(EndPointProperty); }
            set { SetValue(EndPointProperty, value); }
        }
        public static readonly DependencyProperty EndPointProperty =
            DependencyProperty.Register("EndPoint", typeof(Point), typeof(LineCaliperROISubstitute), new PropertyMetadata(new Point()));

        public LineCaliperROISubstitute()
        {
            InitializeComponent();
        }
    }
}
