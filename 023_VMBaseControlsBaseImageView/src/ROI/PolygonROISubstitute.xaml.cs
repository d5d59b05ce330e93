/*
 * Shows the temporary polygon while a polygon ROI is drawn; PolygonROI's static mouse handlers
 * add, move and remove entries in its Points and read them when the drawing finishes.
 */
using System.Windows;
using System.Windows.Media;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// PolygonROISubstitute.xaml 的交互逻辑
    /// </summary>
    public partial class PolygonROISubstitute : ROISubstitute
    {
        public PointCollection Points
        {
            get { return (PointCollection)GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }

        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points", typeof(PointCollection), typeof(PolygonROISubstitute), new PropertyMetadata(null));

        public PolygonROISubstitute()
        {
            InitializeComponent();
        }
    }
}
