/*
 * A small square drag handle that can show as an arrow head instead and can mark itself as the
 * selected item. Any change to Color, Flag or SelectedItem goes through ApplyColor, which picks
 * the visible shape and fills the square red when selection is on and it holds the selected
 * DataContext. TX and TY bind two way by default for the vertex it edits. A press first claims the
 * selection, then passes to the base handler.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Square drag handle (corner, vertex or end handle). TX/TY carry the vertex it edits in image
    /// pixels; with SelectedEnable a press makes its DataContext the SelectedItem. Flag "End" draws
    /// it as an arrow head.
    /// </summary>
    public class SquareArea : AreaBase
    {
        private readonly Rectangle body = new Rectangle { Stretch = Stretch.Fill };
        /// <summary>
        /// A triangle pointing right in a unit box, stretched to the handle.
        /// </summary>
        private readonly Path arrow = new Path { Stretch = Stretch.Fill, Data = Geometry.Parse("M 0,0 L 1,0.5 L 0,1 Z"), Visibility = Visibility.Collapsed };

        /// <summary>
        /// ApplyColor runs once here because the property callbacks fire only on changes, not for
        /// default values.
        /// </summary>
        public SquareArea() : base(8)
        {
            view.Children.Add(body);
            view.Children.Add(arrow);
            ApplyColor();
        }

        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Brush), typeof(SquareArea), new PropertyMetadata(Brushes.Lime, (d, e) => ((SquareArea)d).ApplyColor()));
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public static readonly DependencyProperty FlagProperty =
            DependencyProperty.Register("Flag", typeof(string), typeof(SquareArea), new PropertyMetadata(null, (d, e) => ((SquareArea)d).ApplyColor()));
        public string Flag
        {
            get { return (string)GetValue(FlagProperty); }
            set { SetValue(FlagProperty, value); }
        }

        private void ApplyColor()
        {
            bool isEnd = Flag == "End";
            body.Visibility = isEnd ? Visibility.Collapsed : Visibility.Visible;
            arrow.Visibility = isEnd ? Visibility.Visible : Visibility.Collapsed;
            // The red fill needs both SelectedEnable and reference equality with DataContext; the
            // arrow always uses Color.
            body.Fill = (SelectedEnable && SelectedItem != null && SelectedItem == DataContext) ? Brushes.Red : Color;
            arrow.Fill = Color;
        }

        public static readonly DependencyProperty TXProperty =
            DependencyProperty.Register("TX", typeof(float), typeof(SquareArea), new FrameworkPropertyMetadata(0f, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public float TX
        {
            get { return (float)GetValue(TXProperty); }
            set { SetValue(TXProperty, value); }
        }

        public static readonly DependencyProperty TYProperty =
            DependencyProperty.Register("TY", typeof(float), typeof(SquareArea), new FrameworkPropertyMetadata(0f, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public float TY
        {
            get { return (float)GetValue(TYProperty); }
            set { SetValue(TYProperty, value); }
        }

        /// <summary>
        /// A plain property, not a dependency one, so changing it does not repaint until the next
        /// ApplyColor.
        /// </summary>
        public bool SelectedEnable { get; set; }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(SquareArea), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((SquareArea)d).ApplyColor()));
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        protected override void view_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Setting SelectedItem before the base handler repaints this handle and can push the
            // choice to a bound source.
            if (SelectedEnable)
                SelectedItem = DataContext;
            base.view_MouseDown(sender, e);
        }
    }
}
