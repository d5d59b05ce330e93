/*
 * Places and moves a single point region on the image view. Drawing is static: InitSubstitute
 * stores the view in Owner and hooks its draw mouse-up, and that handler unhooks through
 * DoFinishSubstitute, converts the release position to image pixels and appends a parameter to
 * RoiList. An instance keeps TCenterPoint in image pixels, and Place puts the control on the
 * canvas after each change of that value, each zoom change and Init. A left press selects the
 * region and starts a captured drag, moves rewrite TCenterPoint, and the release reports through
 * OnTheSizeChange.
 */
using Apps.Interface;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Point region: a small cross-marked circle at TCenterPoint (image pixels), dragged to move.
    /// Drawn with one click (InitSubstitute, then the view's mouse-up), which adds a
    /// DorderixPointRoiParameter to the view's RoiList.
    /// </summary>
    public class DorderixPoint : DorderixROIBase, RectangleRoi, IDisposable
    {
        public delegate void SizeChange(object Param);

        /// <summary>
        /// Called with the DataContext through DoCallBack after a drag. As a public field, callers
        /// can replace the handler as well as add to it.
        /// </summary>
        public SizeChange OnTheSizeChange;

        /// <summary>
        /// Static and set only while a point is being drawn. Only one drawing session is tracked at
        /// a time, and DoFinishSubstitute clears it.
        /// </summary>
        public static DorderixImageView Owner { get; set; }

        /// <summary>
        /// Marker size in screen units. OnScaleChange divides it by the zoom, so the canvas is
        /// InitSize / scale view units wide.
        /// </summary>
        private const double InitSize = 10;

        /// <summary>
        /// The transparent background makes the whole square hit-testable, not only the stroked
        /// lines.
        /// </summary>
        private readonly Canvas view = new Canvas { Width = InitSize, Height = InitSize, Background = Brushes.Transparent };
        /// <summary>
        /// Stretch.Fill fits the path to the size it is bound to in the constructor, so resizing
        /// view rescales the drawing.
        /// </summary>
        private readonly Path cview = new Path
        {
            Stroke = Brushes.Lime,
            StrokeThickness = 2,
            Stretch = Stretch.Fill,
            Data = Geometry.Parse("M 0,5 L 10,5 M 5,0 L 5,10 M 10,5 A 5,5 0 1 1 0,5 A 5,5 0 1 1 10,5"),
        };

        /// <summary>
        /// Press position inside this control, stored by Doth. The drag moves the marker by this
        /// offset instead of snapping its corner to the mouse.
        /// </summary>
        private Point grabPoint;

        public DorderixPoint()
        {
            // Width and Height follow the canvas, so OnScaleChange only has to resize view.
            cview.SetBinding(WidthProperty, new System.Windows.Data.Binding("Width") { Source = view });
            cview.SetBinding(HeightProperty, new System.Windows.Data.Binding("Height") { Source = view });
            view.Children.Add(cview);
            Content = view;
            MouseLeftButtonDown += UserControl_MouseLeftButtonDown;
            MouseLeftButtonUp += UserControl_MouseLeftButtonUp;
            MouseMove += UserControl_MouseMove;
        }

        #region 绘制
        /// <summary>
        /// Starts drawing. The point is placed where the button is released, in
        /// OnDrawROISubstitute_MouseUp.
        /// </summary>
        public static void InitSubstitute(DorderixImageView view, Point mouseDownPoint)
        {
            Owner = view;
            Owner.OnDrawRoi_MouseUpChange += OnDrawROISubstitute_MouseUp;
        }

        /// <summary>
        /// Leaves drawing mode on the view, releases the image's capture and unhooks the handler. A
        /// second call returns at once because Owner is then null.
        /// </summary>
        public static void DoFinishSubstitute()
        {
            if (Owner == null)
                return;
            Owner.IsDrawRoi = false;
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnDrawRoi_MouseUpChange -= OnDrawROISubstitute_MouseUp;
            Owner = null;
        }

        public static void OnDrawROISubstitute_MouseUp(object sender, MouseEventArgs e)
        {
            if (Owner == null)
                return;
            // Kept in a local because DoFinishSubstitute clears Owner before the parameter is
            // built.
            var view = Owner;
            DoFinishSubstitute();
            // Uses the view's extended parameter when it is of this type, otherwise a new default
            // one.
            var roiParam = view.DoGetExtendROIParam(RoiUIType.DorderixPointRoi) as DorderixPointRoiParameter ?? new DorderixPointRoiParameter();
            // Example with Radio 2: a release at (21, 41) on the image gives centre (10, 20).
            Point p = e.GetPosition(view.SourceImage);
            // View units to image pixels: v / Radio - 0.5.
            roiParam.CenterPoint = new Point(p.X / view.Radio - 0.5, p.Y / view.Radio - 0.5);
            view.RoiList.Add(roiParam);
        }
        #endregion

        public Point TCenterPoint
        {
            get { return (Point)GetValue(TCenterPointProperty); }
            set { SetValue(TCenterPointProperty, value); }
        }
        public static readonly DependencyProperty TCenterPointProperty =
            DependencyProperty.Register("TCenterPoint", typeof(Point), typeof(DorderixPoint), new PropertyMetadata(new Point(0.0, 0.0), OnTCenterPointChanged));

        private static void OnTCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DorderixPoint)d).Place();
        }

        /// <summary>
        /// Centres the marker on TCenterPoint: view = (image + 0.5) * Radio.
        /// </summary>
        private void Place()
        {
            // Without an owner there is no Radio, so the control stays where it is until Init.
            if (owner == null)
                return;
            // Example: centre (10, 20), Radio 2 and a 10-wide canvas give left 21 - 5 = 16 and top
            // 41 - 5 = 36.
            Canvas.SetLeft(this, (TCenterPoint.X + 0.5) * owner.Radio - view.Width / 2);
            Canvas.SetTop(this, (TCenterPoint.Y + 0.5) * owner.Radio - view.Height / 2);
        }

        /// <summary>
        /// Call after owner is set. It hooks zoom changes and places the marker once.
        /// </summary>
        public void Init()
        {
            if (owner != null)
                owner.OnScaleChange += OnScaleChange;
            Place();
        }

        public void OnScaleChange(object sender, object Tag)
        {
            // The Tag carries an extra zoom factor when it is a double; otherwise the factor is 1.
            double s = Tag is double ? (double)Tag : 1;
            // Example: ScaleX 2 and Tag 1.5 give scale 3, a 10/3-unit canvas and a stroke of 2/3.
            double scale = (sender as ScaleTransform).ScaleX * s;
            // A zero scale would divide by zero below.
            if (scale == 0)
                return;
            // Keeps the marker's screen size and a 2-pixel outline at any zoom.
            cview.StrokeThickness = 2 / scale;
            view.Width = InitSize / scale;
            view.Height = InitSize / scale;
            Place();
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // When drag-copy is on, the press starts a drag-and-drop copy instead of selecting or
            // moving.
            if (DoDragROI(e))
                return;
            // Selection goes to the ROIContainer's service when the control is hosted in one,
            // otherwise to the view's.
            if (ownerCanvas is ROIContainer)
                (ownerCanvas as ROIContainer).SelectionService.RoiSelected(DataContext);
            else
                owner?.SelectionService.RoiSelected(DataContext);
            owner?.DoRoiClick(this, e);
            Doth(this, e);
            e.Handled = true;
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (!isDragging || owner == null)
                return;
            Point p = e.GetPosition(owner.SourceImage);
            // Mouse minus grab offset gives the new top-left, and adding half the marker size
            // gives the centre, clamped to the image's displayed size. Example with Radio 2, grab
            // (5, 5) and width 10: mouse (40, 60) gives centre pixel (19.5, 29.5).
            double x = Math.Max(0, Math.Min(owner.SourceImage.ActualWidth, p.X - grabPoint.X + view.Width / 2));
            double y = Math.Max(0, Math.Min(owner.SourceImage.ActualHeight, p.Y - grabPoint.Y + view.Height / 2));
            // Setting the property fires Place, which moves the control.
            TCenterPoint = new Point(x / owner.Radio - 0.5, y / owner.Radio - 0.5);
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!isDragging)
                return;
            isDragging = false;
            ReleaseMouseCapture();
            // Reports after every drag release, whether or not the marker moved.
            DoCallBack();
        }

        /// <summary>
        /// Captures the mouse, so moves and the release still reach this control when the pointer
        /// leaves the marker.
        /// </summary>
        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
            isDragging = true;
            grabPoint = e.GetPosition(this);
            CaptureMouse();
        }

        public void DoCallBack()
        {
            OnTheSizeChange?.Invoke(DataContext);
        }

        /// <summary>
        /// Unhooks the zoom handler that Init added.
        /// </summary>
        public void Dispose()
        {
            if (owner != null)
                owner.OnScaleChange -= OnScaleChange;
        }
    }
}
