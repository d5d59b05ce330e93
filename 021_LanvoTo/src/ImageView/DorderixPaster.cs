/*
 * Shows bound content as a selectable box laid over an image. Its position and size are given in
 * image pixels, and Place converts them to view units through the owner's Radio. Every geometric
 * property change, every zoom change and every click reruns Place, so the box, its transforms and
 * its border stay in step. Init hooks the owner's zoom notifications and Dispose unhooks them, so
 * the two belong together.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Paster layer: SubContent shown over the image in a box at OriginPoint (top-left, image
    /// pixels) of TWidth x THeight, turned by Angle and skewed by TSkewAngleX. A click checks or
    /// unchecks it (IsSelected) and reports that through OnCheckedChange.
    /// </summary>
    public class DorderixPaster : DorderixROIBase, IDisposable
    {
        public delegate void CheckedChange(object Param);

        /// <summary>
        /// This is a public delegate field, not an event, so any holder can replace or clear it. It
        /// is called with the DataContext after each selection toggle.
        /// </summary>
        public CheckedChange OnCheckedChange;

        private readonly ContentPresenter presenter = new ContentPresenter();
        private readonly Border frame = new Border { BorderBrush = Brushes.Lime, Background = Brushes.Transparent };
        private readonly RotateTransform rotate = new RotateTransform();
        private readonly SkewTransform skew = new SkewTransform();

        public DorderixPaster()
        {
            frame.Child = presenter;
            Content = frame;
            // The box is skewed first and then rotated, both about its centre because
            // RenderTransformOrigin is (0.5, 0.5).
            var transforms = new TransformGroup();
            transforms.Children.Add(skew);
            transforms.Children.Add(rotate);
            RenderTransform = transforms;
            RenderTransformOrigin = new Point(0.5, 0.5);
            MouseLeftButtonDown += UserControl_MouseLeftButtonDown;
        }

        /// <summary>
        /// Gives each geometric property a callback that reruns Place, so a new value takes effect
        /// at once.
        /// </summary>
        private static PropertyMetadata Layout(object value) =>
            new PropertyMetadata(value, (d, e) => ((DorderixPaster)d).Place());

        public static readonly DependencyProperty OriginPointProperty =
            DependencyProperty.Register("OriginPoint", typeof(Point), typeof(DorderixPaster), Layout(new Point()));
        public Point OriginPoint
        {
            get { return (Point)GetValue(OriginPointProperty); }
            set { SetValue(OriginPointProperty, value); }
        }

        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(DorderixPaster), Layout(0.0));
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public static readonly DependencyProperty TSkewAngleXProperty =
            DependencyProperty.Register("TSkewAngleX", typeof(double), typeof(DorderixPaster), Layout(0.0));
        public double TSkewAngleX
        {
            get { return (double)GetValue(TSkewAngleXProperty); }
            set { SetValue(TSkewAngleXProperty, value); }
        }

        public static readonly DependencyProperty TWidthProperty =
            DependencyProperty.Register("TWidth", typeof(double), typeof(DorderixPaster), Layout(0.0));
        public double TWidth
        {
            get { return (double)GetValue(TWidthProperty); }
            set { SetValue(TWidthProperty, value); }
        }

        public static readonly DependencyProperty THeightProperty =
            DependencyProperty.Register("THeight", typeof(double), typeof(DorderixPaster), Layout(0.0));
        public double THeight
        {
            get { return (double)GetValue(THeightProperty); }
            set { SetValue(THeightProperty, value); }
        }

        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register("GroupName", typeof(string), typeof(DorderixPaster), new PropertyMetadata(null));
        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(object), typeof(DorderixPaster), new PropertyMetadata(null));
        public object State
        {
            get { return GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// This binds two-way by default, and each new value is pushed straight into the presenter
        /// inside the frame.
        /// </summary>
        public static readonly DependencyProperty SubContentProperty =
            DependencyProperty.Register("SubContent", typeof(object), typeof(DorderixPaster), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DorderixPaster)d).presenter.Content = e.NewValue));
        public object SubContent
        {
            get { return GetValue(SubContentProperty); }
            set { SetValue(SubContentProperty, value); }
        }

        /// <summary>
        /// Box and transforms in view units: view = (image + 0.5) * Radio for the origin, image *
        /// Radio for sizes.
        /// </summary>
        private void Place()
        {
            // Nothing is placed until the inherited owner is set, since Radio comes from it. Init,
            // or a later property change, then does the layout.
            if (owner == null)
                return;
            double radio = owner.Radio;
            // The origin is shifted half a pixel before scaling, while sizes are not. With Radio 2
            // and OriginPoint (10,20), Left is 21 and Top is 41, and a TWidth of 30 gives Width
            // 60.
            Canvas.SetLeft(this, (OriginPoint.X + 0.5) * radio);
            Canvas.SetTop(this, (OriginPoint.Y + 0.5) * radio);
            // Negative sizes are clamped to zero.
            Width = Math.Max(0, TWidth * radio);
            Height = Math.Max(0, THeight * radio);
            rotate.Angle = Angle;
            skew.AngleX = TSkewAngleX;
            // Dividing by the zoom keeps the selection border about 2 screen pixels wide, for
            // example 0.5 view units at zoom 4. An unselected box has no border.
            frame.BorderThickness = new Thickness(IsSelected ? 2 / scale : 0);
        }

        /// <summary>
        /// This is the last total zoom, starting at 1 until OnScaleChange reports one.
        /// </summary>
        private double scale = 1;

        public void Init()
        {
            if (owner != null)
                owner.OnScaleChange += OnScaleChange;
            Place();
        }

        public void OnScaleChange(object sender, object Tag)
        {
            double s = Tag is double ? (double)Tag : 1;
            // The total zoom is the transform's ScaleX times the optional factor passed in Tag,
            // which defaults to 1.
            double total = (sender as ScaleTransform).ScaleX * s;
            // A zero zoom is skipped because Place divides by the zoom for the border thickness.
            if (total == 0)
                return;
            scale = total;
            Place();
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // When the base class takes the press as a drag, the selection is left unchanged.
            if (DoDragROI(e))
                return;
            IsSelected = !IsSelected;
            Place();
            // Listeners receive the DataContext rather than the paster itself.
            OnCheckedChange?.Invoke(DataContext);
            e.Handled = true;
        }

        public void Dispose()
        {
            // Unhooks the zoom handler that Init attached to the owner.
            if (owner != null)
                owner.OnScaleChange -= OnScaleChange;
        }
    }
}
