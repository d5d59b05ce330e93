/*
 * A WPF control marking one point of a region of interest, placed on a parent Canvas through its
 * Position and drawn with a stroke width and inner margin that its template can read. Setting
 * Position moves the control at once through the change callback, while StrokeThickness and
 * RectMargin only store values for bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// MoveArea.xaml 的交互逻辑
    /// </summary>
    public partial class MoveArea : Control
    {
        public Point Position
        {
            get { return (Point)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Position.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(Point), typeof(MoveArea), new PropertyMetadata(new Point(), new PropertyChangedCallback(OnPositionChanged)));

        /// <summary>
        /// Copies the new point into the Canvas.Left and Canvas.Top attached properties, so
        /// Position is a top-left offset that only moves the control when its panel is a Canvas;
        /// Position (3,7) gives Left 3 and Top 7.
        /// </summary>
        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Point p = (Point)e.NewValue;
            MoveArea zone = d as MoveArea;
            Canvas.SetLeft(zone, p.X);
            Canvas.SetTop(zone, p.Y);
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        // Using a DependencyProperty as the backing store for StrokeThickness.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(MoveArea), new PropertyMetadata(0.0d));

        public Thickness RectMargin
        {
            get { return (Thickness)GetValue(RectMarginProperty); }
            set { SetValue(RectMarginProperty, value); }
        }

        public static readonly DependencyProperty RectMarginProperty =
            DependencyProperty.Register("RectMargin", typeof(Thickness), typeof(MoveArea), new PropertyMetadata(new Thickness(), null));


        public MoveArea()
        {
            InitializeComponent();
        }
    }
}
