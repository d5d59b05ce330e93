/*
 * Groups four DorderixCover boxes on one canvas and exposes their geometry as sixteen dependency
 * properties named by ordinal, so one parameter object can bind a region made of four boxes. The
 * constructor creates the boxes in order from First to Fourth and binds each box's TAngle,
 * TOriginPoint, TWidth and THeight two-way to the matching properties. It also forwards each box's
 * size changes and left presses to this control's own delegates. The owner setter, Init,
 * SetROITypeUI and Dispose each pass on to all four boxes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Four template boxes edited as one region, in the manner of DorderixDoubleCover: the
    /// First..Fourth properties carry each box's angle, origin and size, and each box is bound to
    /// its four.
    /// </summary>
    public class DorderixQuadraCover : Canvas, IDisposable, RectangleRoi
    {
        /// <summary>
        /// Box i builds its property names from Ordinals[i], so this order fixes which properties
        /// drive which box.
        /// </summary>
        private static readonly string[] Ordinals = { "First", "Second", "Third", "Fourth" };

        /// <summary>
        /// Every geometry property binds two-way by default, so a binding from a parameter writes
        /// box edits back without naming a mode.
        /// </summary>
        private static DependencyProperty Register(string name, Type type, object value)
        {
            return DependencyProperty.Register(name, type, typeof(DorderixQuadraCover), new FrameworkPropertyMetadata(value, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        }

        /// <summary>
        /// The default is zero for each angle, origin and size. These names must match the strings
        /// built in the constructor, because the bindings find the properties by name.
        /// </summary>
        public static readonly DependencyProperty AngleFirstProperty = Register("AngleFirst", typeof(double), 0d);
        public static readonly DependencyProperty OriginPointFirstProperty = Register("OriginPointFirst", typeof(Point), new Point());
        public static readonly DependencyProperty WidthFirstProperty = Register("WidthFirst", typeof(double), 0d);
        public static readonly DependencyProperty HeightFirstProperty = Register("HeightFirst", typeof(double), 0d);
        public static readonly DependencyProperty AngleSecondProperty = Register("AngleSecond", typeof(double), 0d);
        public static readonly DependencyProperty OriginPointSecondProperty = Register("OriginPointSecond", typeof(Point), new Point());
        public static readonly DependencyProperty WidthSecondProperty = Register("WidthSecond", typeof(double), 0d);
        public static readonly DependencyProperty HeightSecondProperty = Register("HeightSecond", typeof(double), 0d);
        public static readonly DependencyProperty AngleThirdProperty = Register("AngleThird", typeof(double), 0d);
        public static readonly DependencyProperty OriginPointThirdProperty = Register("OriginPointThird", typeof(Point), new Point());
        public static readonly DependencyProperty WidthThirdProperty = Register("WidthThird", typeof(double), 0d);
        public static readonly DependencyProperty HeightThirdProperty = Register("HeightThird", typeof(double), 0d);
        public static readonly DependencyProperty AngleFourthProperty = Register("AngleFourth", typeof(double), 0d);
        public static readonly DependencyProperty OriginPointFourthProperty = Register("OriginPointFourth", typeof(Point), new Point());
        public static readonly DependencyProperty WidthFourthProperty = Register("WidthFourth", typeof(double), 0d);
        public static readonly DependencyProperty HeightFourthProperty = Register("HeightFourth", typeof(double), 0d);

        /// <summary>
        /// Nullable and defaults to true.
        /// </summary>
        public static readonly DependencyProperty SignProperty =
            DependencyProperty.Register("Sign", typeof(bool?), typeof(DorderixQuadraCover), new PropertyMetadata(true));
        /// <summary>
        /// Collapsed, not Hidden, so the control takes no layout space when it is turned off.
        /// </summary>
        public static readonly DependencyProperty TIsVisibleProperty =
            DependencyProperty.Register("TIsVisible", typeof(bool), typeof(DorderixQuadraCover), new PropertyMetadata(true, (d, e) => ((UIElement)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));
        /// <summary>
        /// Plain metadata, so a binding to it is one-way unless it asks for two-way.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DorderixQuadraCover), new PropertyMetadata(false));

        public delegate void SizeChange(object Param);
        /// <summary>
        /// Fires with this control's DataContext, not the box's, when any box reports a change or
        /// when DoCallBack is called.
        /// </summary>
        public SizeChange OnTheSizeChange;

        public delegate void FremeMouseLeftButtonDown(MouseButtonEventArgs e);
        /// <summary>
        /// Raised for a left press on any box. The handler is not told which box it was.
        /// </summary>
        public FremeMouseLeftButtonDown OnFremeMouseLeftButtonDown;

        /// <summary>
        /// Always four boxes, created once in the constructor and never replaced.
        /// </summary>
        private readonly DorderixCover[] boxes = new DorderixCover[4];

        public DorderixQuadraCover()
        {
            for (int i = 0; i < boxes.Length; i++)
            {
                var box = new DorderixCover();
                // n selects the property set: box 0 binds to AngleFirst and the rest, box 3 to
                // AngleFourth and the rest.
                string n = Ordinals[i];
                // Each box shows its own quarter of the region through its T* (image pixel) values.
                box.SetBinding(DorderixCover.TAngleProperty, new Binding("Angle" + n) { Source = this, Mode = BindingMode.TwoWay });
                box.SetBinding(DorderixCover.TOriginPointProperty, new Binding("OriginPoint" + n) { Source = this, Mode = BindingMode.TwoWay });
                box.SetBinding(DorderixCover.TWidthProperty, new Binding("Width" + n) { Source = this, Mode = BindingMode.TwoWay });
                box.SetBinding(DorderixCover.THeightProperty, new Binding("Height" + n) { Source = this, Mode = BindingMode.TwoWay });
                // A change in any box is passed on as a change of the whole region.
                box.OnTheSizeChange += OnBoxSizeChange;
                // The event args are forwarded unchanged, so e.Source still refers to the box that
                // was pressed.
                box.MouseLeftButtonDown += (s, e) => OnFremeMouseLeftButtonDown?.Invoke(e);
                boxes[i] = box;
                // Boxes are added in order, so the Fourth box is drawn on top where boxes overlap.
                Children.Add(box);
            }
        }

        public double AngleFirst { get { return (double)GetValue(AngleFirstProperty); } set { SetValue(AngleFirstProperty, value); } }
        public Point OriginPointFirst { get { return (Point)GetValue(OriginPointFirstProperty); } set { SetValue(OriginPointFirstProperty, value); } }
        public double WidthFirst { get { return (double)GetValue(WidthFirstProperty); } set { SetValue(WidthFirstProperty, value); } }
        public double HeightFirst { get { return (double)GetValue(HeightFirstProperty); } set { SetValue(HeightFirstProperty, value); } }
        public double AngleSecond { get { return (double)GetValue(AngleSecondProperty); } set { SetValue(AngleSecondProperty, value); } }
        public Point OriginPointSecond { get { return (Point)GetValue(OriginPointSecondProperty); } set { SetValue(OriginPointSecondProperty, value); } }
        public double WidthSecond { get { return (double)GetValue(WidthSecondProperty); } set { SetValue(WidthSecondProperty, value); } }
        public double HeightSecond { get { return (double)GetValue(HeightSecondProperty); } set { SetValue(HeightSecondProperty, value); } }
        public double AngleThird { get { return (double)GetValue(AngleThirdProperty); } set { SetValue(AngleThirdProperty, value); } }
        public Point OriginPointThird { get { return (Point)GetValue(OriginPointThirdProperty); } set { SetValue(OriginPointThirdProperty, value); } }
        public double WidthThird { get { return (double)GetValue(WidthThirdProperty); } set { SetValue(WidthThirdProperty, value); } }
        public double HeightThird { get { return (double)GetValue(HeightThirdProperty); } set { SetValue(HeightThirdProperty, value); } }
        public double AngleFourth { get { return (double)GetValue(AngleFourthProperty); } set { SetValue(AngleFourthProperty, value); } }
        public Point OriginPointFourth { get { return (Point)GetValue(OriginPointFourthProperty); } set { SetValue(OriginPointFourthProperty, value); } }
        public double WidthFourth { get { return (double)GetValue(WidthFourthProperty); } set { SetValue(WidthFourthProperty, value); } }
        public double HeightFourth { get { return (double)GetValue(HeightFourthProperty); } set { SetValue(HeightFourthProperty, value); } }

        public bool? Sign { get { return (bool?)GetValue(SignProperty); } set { SetValue(SignProperty, value); } }
        public bool TIsVisible { get { return (bool)GetValue(TIsVisibleProperty); } set { SetValue(TIsVisibleProperty, value); } }
        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }

        /// <summary>
        /// Reads from the first box and writes to all four, so it stays consistent only when it is
        /// set through this property.
        /// </summary>
        public DorderixImageView owner
        {
            get { return boxes[0].owner; }
            set
            {
                foreach (var box in boxes)
                    box.owner = value;
            }
        }

        /// <summary>
        /// Param, the box's own value, is dropped in favour of this control's DataContext.
        /// </summary>
        private void OnBoxSizeChange(object Param)
        {
            OnTheSizeChange?.Invoke(DataContext);
        }

        public void DoCallBack()
        {
            OnTheSizeChange?.Invoke(DataContext);
        }

        /// <summary>
        /// Runs each box's Init from First to Fourth, after the owner setter has handed the view to
        /// them.
        /// </summary>
        public void Init()
        {
            foreach (var box in boxes)
                box.Init();
        }

        /// <summary>
        /// Passes the view's region style to every box.
        /// </summary>
        internal void SetROITypeUI(ROITypeUIEnum ROITypeUI)
        {
            foreach (var box in boxes)
                box.SetROITypeUI(ROITypeUI);
        }

        /// <summary>
        /// Does nothing for the group as a whole.
        /// </summary>
        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Disposes all four boxes. The boxes stay in Children.
        /// </summary>
        public void Dispose()
        {
            foreach (var box in boxes)
                box.Dispose();
        }
    }
}
