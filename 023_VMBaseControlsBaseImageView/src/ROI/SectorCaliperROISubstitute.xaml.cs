/*
 * Previews a sector caliper while it is drawn. Start, End and Radius are dependency properties in
 * page control units, and ArcSize is computed from Radius. Because ArcSize is a plain property
 * with no storage, each Radius change raises PropertyChanged for it through the base class so that
 * bindings read it again.
 */
using System.Windows;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// Preview of a sector caliper: the arc of the given radius from Start to End.
    /// </summary>
    public partial class SectorCaliperROISubstitute : ROISubstitute
    {
        public Point Start
        {
            get { return (Point)GetValue(StartProperty); }
            set { SetValue(StartProperty, value); }
        }
        public static readonly DependencyProperty StartProperty =
            DependencyProperty.Register("Start", typeof(Point), typeof(SectorCaliperROISubstitute), new PropertyMetadata(new Point()));

        public Point End
        {
            get { return (Point)GetValue(EndProperty); }
            set { SetValue(EndProperty, value); }
        }
        public static readonly DependencyProperty EndProperty =
            DependencyProperty.Register("End", typeof(Point), typeof(SectorCaliperROISubstitute), new PropertyMetadata(new Point()));

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(SectorCaliperROISubstitute), new PropertyMetadata(0d, OnRadiusChanged));

        /// <summary>
        /// Runs on every change of Radius away from its current value; for example, setting Radius
        /// to 25 makes ArcSize 25 by 25. Start and End need no callback because bindings read them
        /// directly.
        /// </summary>
        private static void OnRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SectorCaliperROISubstitute).OnPropertyChanged(nameof(ArcSize));
        }

        /// <summary>
        /// Radius on both axes, for the arc of the preview.
        /// </summary>
        public Size ArcSize
        {
            // The same value on both axes keeps the arc circular rather than elliptical.
            get { return new Size(Radius, Radius); }
        }

        public SectorCaliperROISubstitute()
        {
            InitializeComponent();
        }
    }
}
