/*
 * A sector-shaped ROI substitute stores a center point and a radius as dependency properties and
 * derives three read-only geometry values from them: the point one radius right of the center, the
 * point one radius below it, and a square arc size. Those derived values have no storage, so each
 * input's change callback passes their names to the inherited OnPropertyChanged whenever the input
 * changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// SectorROISubstitute.xaml 的交互逻辑
    /// </summary>
    public partial class SectorROISubstitute : ROISubstitute
    {
        public static readonly DependencyProperty CenterPointProperty =
            DependencyProperty.Register("CenterPoint", typeof(Point), typeof(SectorROISubstitute), new PropertyMetadata(default(Point), OnCenterPointChanged));
        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }

        /// <summary>
        /// ArcSize is not named here because it depends only on Radius.
        /// </summary>
        private static void OnCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as SectorROISubstitute;
            item.OnPropertyChanged("RightPoint");
            item.OnPropertyChanged("BottomPoint");
        }

        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(SectorROISubstitute), new PropertyMetadata(OnRadiusChanged));
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        private static void OnRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as SectorROISubstitute;
            item.OnPropertyChanged("RightPoint");
            item.OnPropertyChanged("BottomPoint");
            item.OnPropertyChanged("ArcSize");
        }

        /// <summary>
        /// Example: CenterPoint (10,20) with Radius 5 gives RightPoint (15,20), BottomPoint (10,25)
        /// and ArcSize 5 by 5.
        /// </summary>
        public Point RightPoint
        { get { return new Point(CenterPoint.X + Radius, CenterPoint.Y); } }

        public Point BottomPoint
        { get { return new Point(CenterPoint.X, CenterPoint.Y + Radius); } }

        public Size ArcSize
        { get { return new Size(Radius, Radius); } }

        public SectorROISubstitute()
        {
            InitializeComponent();
        }
    }
    
}
