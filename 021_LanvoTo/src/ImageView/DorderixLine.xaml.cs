/*
 * Implements a line region of interest on an image view in two layers. Static members draw a
 * temporary preview line while the user drags on a DorderixImageView. InitSubstitute hooks the
 * view's scale, mouse-move and mouse-up events, the move handler stretches the preview's far end,
 * and the mouse-up handler unhooks everything and, if the pointer moved, adds a
 * DorderixLineRoiParameter in image coordinates to the view's RoiList. Each control instance shows
 * one line with start and end handles, and property-changed callbacks keep its image-space points
 * (TStartPoint, TEndPoint) and display-space points (StartPoint, EndPoint) in step. Drags of the
 * body or a handle run from left-button down to up through the grandparent's MouseMove, and Init
 * must be called once the base owner is set; Dispose undoes those subscriptions.
 */
using Apps.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// 直线ROI
    /// </summary>
    public partial class DorderixLine : DorderixROIBase, RectangleRoi, IDisposable
    {
        /// <summary>
        /// Signature of OnTheSizeChange; DoCallBack passes the control's DataContext as Param.
        /// </summary>
        public delegate void SizeChange(Object Param);

        public delegate void FremeMouseLeftButtonDown(MouseButtonEventArgs e);

        /// <summary>
        /// Raised by DoCallBack when a drag ends; when null, nobody is notified.
        /// </summary>
        public DorderixLine.SizeChange OnTheSizeChange;
        public DorderixLine.FremeMouseLeftButtonDown OnFremeMouseLeftButtonDown;

        /// <summary>
        /// Drawing state is static, so one preview line is drawn at a time across all DorderixLine
        /// instances. InitSubstitute replaces Owner and substitute.
        /// </summary>
        public static DorderixImageView Owner { get; set; }
        /// <summary>
        /// Preview shape shown while drawing; null between a finished or abandoned draw and the
        /// next InitSubstitute.
        /// </summary>
        public static System.Windows.Shapes.Line substitute;

        /// <summary>
        /// 拖动开始点位置
        /// </summary>
        private static System.Windows.Point MouseDownPoint { get; set; }
        /// <summary>
        /// Set by the first mouse move after InitSubstitute; a click with no move adds no ROI on
        /// mouse up.
        /// </summary>
        private static bool IsMoved { get; set; }

        //起点、终点控制点
        private List<System.Windows.Controls.Control> childControlList = new List<Control>();

        /// <summary>
        /// Name of the element a drag began on, as set by Doth; zparent_MouseMove switches on it to
        /// move the whole line or only one end.
        /// </summary>
        private string curType = "";

        /// <summary>
        /// Element pressed for the current drag, if it implements IArea; its IsPressed is cleared
        /// on mouse up.
        /// </summary>
        private IArea curControl = null;
        /// <summary>
        /// Last stroke thickness computed by OnScaleChange.
        /// </summary>
        private double Scale = 1;
        /// <summary>
        /// Start point in image coordinates; -1,-1 is the default before any value is set.
        /// </summary>
        public static readonly DependencyProperty TStartPointProperty = DependencyProperty.Register("TStartPoint", typeof(Point),
    typeof(DorderixLine), new PropertyMetadata(new Point(-1, -1), new PropertyChangedCallback(OnTStartPointChanged)));
        /// <summary>
        /// Start point in display coordinates of the drag surface, where handle placement and
        /// clamping work.
        /// </summary>
        public static readonly DependencyProperty StartPointProperty = DependencyProperty.Register("StartPoint", typeof(Point),
    typeof(DorderixLine), new PropertyMetadata(new Point(-1, -1), new PropertyChangedCallback(OnStartPointChanged)));
        public static readonly DependencyProperty TEndPointProperty = DependencyProperty.Register("TEndPoint", typeof(Point),
typeof(DorderixLine), new PropertyMetadata(new Point(-1, -1), new PropertyChangedCallback(OnTEndPointChanged)));
        public static readonly DependencyProperty EndPointProperty = DependencyProperty.Register("EndPoint", typeof(Point),
typeof(DorderixLine), new PropertyMetadata(new Point(-1, -1), new PropertyChangedCallback(OnEndPointChanged)));
        public static readonly DependencyProperty TMiddlePointProperty = DependencyProperty.Register("TMiddlePoint", typeof(Point),
typeof(DorderixLine), new PropertyMetadata(new Point(-1, -1), new PropertyChangedCallback(OnTMiddlePointChanged)));

        /// <summary>
        /// Base stroke thickness, divided by the current zoom in OnScaleChange.
        /// </summary>
        private static double RP = 2;

        public DorderixLine()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the startpoint and endpoint handles come
            // from the markup loaded there.
            InitSelf();
        }
        /// <summary>
        /// Collects both end handles so Init and Dispose can add and remove their scale handlers
        /// together, and sets this line as each handle's Container.
        /// </summary>
        private void InitSelf()
        {
            childControlList.Add(startpoint);
            childControlList.Add(endpoint);
            foreach (IArea tmp in childControlList)
            {
                tmp.Container = this;
            }
        }

        /// <summary>
        /// Abandons an in-progress preview without creating an ROI, using the same teardown as
        /// OnDrawROISubstitute_MouseUp minus the RoiList add. With no active preview it returns at
        /// once, so a repeated call does nothing.
        /// </summary>
        public static void DoFinishSubstitute()
        {
            if (Owner == null)
                return;
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.SourceImage.ReleaseMouseCapture();
            // Removing a newly created delegate works because delegate equality compares target
            // and method, and these handlers are static.
            Owner.OnScaleChange -= new DorderixImageView.ScaleChanged(OnScaleChangeSubstitute);
            Owner.OnDrawRoi_MouseUpChange -= new DorderixImageView.DrawRoi_MouseUpChange(OnDrawROISubstitute_MouseUp);
            Owner.OnDrawRoi_MouseMoveChange -= new DorderixImageView.DrawRoi_MouseMoveChange(OnDrawROISubstitute_MouseMove);
            Owner = null;
            substitute = null;
        }

        /// <summary>
        /// Starts a preview whose two ends both begin at mouseDownPoint, so the line has zero
        /// length until the first move.
        /// </summary>
        public static void InitSubstitute(DorderixImageView view, Point mouseDownPoint)
        {
            Owner = view;
            Owner.OnScaleChange += new DorderixImageView.ScaleChanged(OnScaleChangeSubstitute);
            Owner.OnDrawRoi_MouseMoveChange += new DorderixImageView.DrawRoi_MouseMoveChange(OnDrawROISubstitute_MouseMove);
            Owner.OnDrawRoi_MouseUpChange += new DorderixImageView.DrawRoi_MouseUpChange(OnDrawROISubstitute_MouseUp);
            MouseDownPoint = mouseDownPoint;
            substitute = new System.Windows.Shapes.Line();
            substitute.Stroke = DorderixROIBase.SubstituteBrush;
            // Divides by the view's total zoom so the preview stays about 2 screen pixels wide;
            // for example, ScaleX 4 and viewScal 0.5 give 2 / 2 = 1.
            substitute.StrokeThickness = 2 / (Owner.sfr.ScaleX * Owner.viewScal);
            substitute.Opacity = 0.5;
            substitute.Fill = System.Windows.Media.Brushes.LawnGreen;
            substitute.X1 = mouseDownPoint.X;
            substitute.Y1 = mouseDownPoint.Y;
            substitute.X2 = mouseDownPoint.X;
            substitute.Y2 = mouseDownPoint.Y;
            // Reset for each new draw so movement from an earlier draw does not count.
            IsMoved = false;
            Owner.AddROIChild(substitute);
        }

        private void myControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once; the null check keeps a single MouseMove
            // subscription.
            if (parent == null)
            {
                parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
                // The grandparent is the drag surface: zparent_MouseMove takes pointer positions
                // and clamp bounds relative to it.
                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                parent.MouseMove += new MouseEventHandler(zparent_MouseMove);
            }
        }

        /// <summary>
        /// Runs on every move over the grandparent but acts only while isDragging is set by Doth.
        /// </summary>
        private void zparent_MouseMove(object sender, MouseEventArgs e)
        {
            double y = 0;
            double x = 0;
            if (isDragging)
            {
                var posNow = e.GetPosition(parent);
                switch (curType)
                {
                    case "userControl":
                        // Offsets are measured from the snapshot taken at button down rather than
                        // from the last move, so rounding does not accumulate.
                        var disy = posNow.Y - CurPoint.Y;
                        var disx = posNow.X - CurPoint.X;
                        var sx = CurStartPoint.X + disx;
                        var sy = CurStartPoint.Y + disy;
                        var ex = CurEndPoint.X + disx;
                        var ey = CurEndPoint.Y + disy;
                        // Fixed length components; every clamp below shifts the partner end by the
                        // same amount, so the line keeps its length and direction.
                        double disyy = CurEndPoint.Y - CurStartPoint.Y;
                        double disxx = CurEndPoint.X - CurStartPoint.X;
                        // Each check pins one coordinate to the surface bounds and moves its
                        // partner. For example, start x 10 and end x 30 (disxx 20) dragged 15 left
                        // give sx -5, so sx becomes 0 and ex becomes 20.
                        if (sy < 0)
                        {
                            sy = 0;
                            ey = sy + disyy;
                        }
                        if (sx < 0)
                        {
                            sx = 0;
                            ex = sx + disxx;
                        }
                        if (sy > parent.ActualHeight)
                        {
                            sy = parent.ActualHeight;
                            ey = sy + disyy;
                        }
                        if (sx > parent.ActualWidth)
                        {
                            sx = parent.ActualWidth;
                            ex = sx + disxx;
                        }
                        if (ey < 0)
                        {
                            ey = 0;
                            sy = ey - disyy;
                        }
                        if (ex < 0)
                        {
                            ex = 0;
                            sx = ex - disxx;
                        }
                        if (ey > parent.ActualHeight)
                        {
                            ey = parent.ActualHeight;
                            sy = ey - disyy;
                        }
                        if (ex > parent.ActualWidth)
                        {
                            ex = parent.ActualWidth;
                            sx = ex - disxx;
                        }
                        StartPoint = new Point(sx, sy);
                        EndPoint= new Point(ex, ey);
                        break;
                    case "startpoint":
                        // Subtracts the offset held in the handle's CurPoint and adds half the
                        // handle's size, then clamps the result to the surface.
                        y = posNow.Y - startpoint.CurPoint.Y + startpoint.Height / 2;
                        x = posNow.X - startpoint.CurPoint.X + startpoint.Width / 2;
                        if (y < 0)
                            y = 0;
                        if (x < 0)
                            x = 0;
                        if (y > parent.ActualHeight)
                            y = parent.ActualHeight;
                        if (x > parent.ActualWidth)
                            x = parent.ActualWidth;
                        // Setting StartPoint runs OnChangStartPoint, which moves the handle and
                        // updates TStartPoint.
                        StartPoint = new Point(x, y);
                        break;
                    case "endpoint":
                        y = posNow.Y - endpoint.CurPoint.Y + endpoint.Height / 2;
                        x = posNow.X - endpoint.CurPoint.X + endpoint.Width / 2;
                        if (y < 0)
                            y = 0;
                        if (x < 0)
                            x = 0;
                        if (y > parent.ActualHeight)
                            y = parent.ActualHeight;
                        if (x > parent.ActualWidth)
                            x = parent.ActualWidth;
                        EndPoint = new Point(x, y);
                        break;
                    default:
                        break;
                }
            }
        }




        /// <summary>
        /// Keeps the preview stroke thin on screen as the view zooms; a Tag that is not a double
        /// counts as a zoom of 1.
        /// </summary>
        public static void OnScaleChangeSubstitute(object sender, object Tag)
        {
            double zoo = 1;
            if (Tag is double)
            {
                zoo = (double)Tag;
            }
            substitute.StrokeThickness = 1 / ((sender as ScaleTransform).ScaleX * zoo);
        }

        public static void OnDrawROISubstitute_MouseMove(object sender, MouseEventArgs e)
        {
            if (Owner == null) return;
            if (Owner.SourceImage.Source == null) return;
            if (!IsMoved) IsMoved = true;
            // Position is taken relative to SourceImage and clamped so the preview's end stays
            // within the image.
            Point currentPoint = e.GetPosition(Owner.SourceImage);
            if (currentPoint.X < 0)
                currentPoint.X = 0;
            if (currentPoint.Y < 0)
                currentPoint.Y = 0;
            if (currentPoint.X > Owner.SourceImage.Width)
                currentPoint.X = Owner.SourceImage.Width;
            if (currentPoint.Y > Owner.SourceImage.ActualHeight)
                currentPoint.Y = Owner.SourceImage.ActualHeight;
            substitute.X2 = currentPoint.X;
            substitute.Y2 = currentPoint.Y;
        }
        /// <summary>
        /// Ends a draw: it detaches from the view first, then turns the preview into an ROI only if
        /// the pointer moved.
        /// </summary>
        public static void OnDrawROISubstitute_MouseUp(object sender, MouseEventArgs e)
        {
            if (Owner == null)
                return;
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnScaleChange -= new DorderixImageView.ScaleChanged(OnScaleChangeSubstitute);
            Owner.OnDrawRoi_MouseUpChange -= new DorderixImageView.DrawRoi_MouseUpChange(OnDrawROISubstitute_MouseUp);
            Owner.OnDrawRoi_MouseMoveChange -= new DorderixImageView.DrawRoi_MouseMoveChange(OnDrawROISubstitute_MouseMove);
            if (IsMoved)
            {
                DorderixLineRoiParameter rectParam = new DorderixLineRoiParameter();
                // Converts display to image coordinates, the inverse of OnTStartPointChanged; for
                // example, Radio 2 and X1 21 give 21 / 2 - 0.5 = 10.
                rectParam.StartPoint = new Point(substitute.X1 / Owner.Radio - 0.5, substitute.Y1 / Owner.Radio - 0.5);
                rectParam.EndPoint = new Point(substitute.X2 / Owner.Radio - 0.5, substitute.Y2 / Owner.Radio - 0.5);
                Owner.RoiList.Add(rectParam);
            }
            // Clearing the static state lets the next InitSubstitute start fresh and turns
            // DoFinishSubstitute into a no-op.
            Owner = null;
            substitute = null;
        }

        //直线初始点
        public Point TStartPoint
        {
            get
            {
                return (Point)GetValue(TStartPointProperty);
            }
            set
            {
                SetValue(TStartPointProperty, value);
            }
        }
        /// <summary>
        /// Converts image to display coordinates with the base owner's Radio; for example, 10 with
        /// Radio 2 becomes (10 + 0.5) * 2 = 21. Setting StartPoint calls OnChangStartPoint, which
        /// sets TStartPoint back to 21 / 2 - 0.5 = 10. WPF skips the callback when a value is
        /// unchanged, which ends the round trip.
        /// </summary>
        private static void OnTStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Point tmp = (Point)e.NewValue;
            double Radio = (d as DorderixLine).owner.Radio;
            tmp.X = (tmp.X + 0.5) * Radio;
            tmp.Y = (tmp.Y + 0.5) * Radio;
            (d as DorderixLine).StartPoint = tmp;
        }
        public Point StartPoint
        {
            get
            {
                return (Point)GetValue(StartPointProperty);
            }
            set
            {
                SetValue(StartPointProperty, value);
            }
        }

        private static void OnStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixLine).OnChangStartPoint();
        }

        /// <summary>
        /// Keeps the image-space twin and the start handle in step with a display-space change. The
        /// base owner must be set before StartPoint changes, because Radio is read from it.
        /// </summary>
        private void OnChangStartPoint()
        {
            double Radio = owner.Radio;
            TStartPoint = new Point(StartPoint.X / Radio - 0.5, StartPoint.Y / Radio - 0.5);
            startpoint.X = StartPoint.X;
            startpoint.Y = StartPoint.Y;
        }

        //直线结束点
        public Point TEndPoint
        {
            get
            {
                return (Point)GetValue(TEndPointProperty);
            }
            set
            {
                SetValue(TEndPointProperty, value);
            }
        }
        /// <summary>
        /// Same conversion as OnTStartPointChanged, for the end point.
        /// </summary>
        private static void OnTEndPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Point tmp = (Point)e.NewValue;
            double Radio = (d as DorderixLine).owner.Radio;
            tmp.X = (tmp.X + 0.5) * Radio;
            tmp.Y = (tmp.Y + 0.5) * Radio;
            (d as DorderixLine).EndPoint = tmp;
        }
        public Point EndPoint
        {
            get
            {
                return (Point)GetValue(EndPointProperty);
            }
            set
            {
                SetValue(EndPointProperty, value);
            }
        }

        private static void OnEndPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixLine).OnChangEndPoint();
        }

        /// <summary>
        /// Mirror of OnChangStartPoint for the end handle.
        /// </summary>
        private void OnChangEndPoint()
        {
            double Radio = owner.Radio;
            TEndPoint = new Point(EndPoint.X / Radio - 0.5, EndPoint.Y / Radio - 0.5);
            endpoint.X = EndPoint.X;
            endpoint.Y = EndPoint.Y;
        }

        //直线中点
        public Point TMiddlePoint
        {
            get
            {
                return (Point)GetValue(TMiddlePointProperty);
            }
            set
            {
                SetValue(TMiddlePointProperty, value);
            }
        }
        private static void OnTMiddlePointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixLine).OnChangMiddlePoint();
        }
        private void OnChangMiddlePoint()
        {
            line.X1 = TStartPoint.X;
            line.Y1 = TStartPoint.Y;
        }

        /// <summary>
        /// Hands listeners the DataContext after a drag so bound data can pick up the new points.
        /// </summary>
        public void DoCallBack()
        {
            if (OnTheSizeChange != null)
            {
                OnTheSizeChange(this.DataContext);
            }
        }

        /// <summary>
        /// Pointer position at button down, relative to this control; body drags measure their
        /// offset from it.
        /// </summary>
        public Point CurPoint { get; set; }
        /// <summary>
        /// Snapshot of StartPoint and EndPoint at button down; each body move offsets from these
        /// rather than from the current values.
        /// </summary>
        public Point CurStartPoint { get; set; }
        public Point CurEndPoint { get; set; }

        /// <summary>
        /// The handles are visible only while the pointer is over the line.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            startpoint.Opacity = 1;
            endpoint.Opacity = 1;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            startpoint.Opacity = 0;
            endpoint.Opacity = 0;
        }

        /// <summary>
        /// Starts a drag. The element's Name selects the branch in zparent_MouseMove, and capturing
        /// the mouse keeps move events routed through this control up to the grandparent handler.
        /// </summary>
        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
            isDragging = true;
            curType = rectangleArea.Name;
            curControl = rectangleArea as IArea;
            this.CaptureMouse();
        }

        /// <summary>
        /// Subscribes the handles and the line to the base owner's zoom events. Call it once after
        /// the base owner is set, because each call adds another subscription; Dispose removes one
        /// set.
        /// </summary>
        public void Init()
        {
            if (owner != null)
            {
                foreach (IArea tmp in childControlList)
                {
                    owner.OnScaleChange += new DorderixImageView.ScaleChanged(tmp.OnScaleChange);
                }
                owner.OnScaleChange += new DorderixImageView.ScaleChanged(OnScaleChange);
            }
        }

        public void OnScaleChange(object sender, object Tag)
        {
            double zoo = 1;
            if (Tag is double)
            {
                zoo = (double)Tag;
            }
            // For example, ScaleX 2 and zoo 0.5 give 2 / 1 = 2, so the stroke stays about RP
            // screen pixels wide at any zoom.
            double zoom = RP / ((sender as ScaleTransform).ScaleX * zoo);
            Scale = zoom;
            line.StrokeThickness = zoom;
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // If the base class's DoDragROI handles the press, selection and dragging are skipped.
            if (DoDragROI(e))
                return;
            //通知选择集合我被选择了
            if (ownerCanvas != null && (ownerCanvas is ROIContainer))
            {
                (ownerCanvas as ROIContainer).SelectionService.RoiSelected(this.DataContext);
            }
            else
            {
                // Without an ROIContainer canvas, selection goes through the base owner's
                // SelectionService.
                owner.SelectionService.RoiSelected(this.DataContext);
            }

            this.Focus();
            //允许拖动
            if (!isDragging)
            {
                CurPoint = e.GetPosition(this);
                CurStartPoint = StartPoint;
                CurEndPoint = EndPoint;
                Doth(this, e);
                owner.DoRoiClick(this, e);
            }
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends any active drag, whether it began on the body or a handle, and reports the
            // final points through DoCallBack before releasing capture.
            if (isDragging)
            {
                isDragging = false;
                if (curControl != null)
                {
                    curControl.IsPressed = false;
                }
                DoCallBack();
                this.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Also tears down the static preview even if another instance started it, because
        /// DoFinishSubstitute acts on shared state.
        /// </summary>
        public void Dispose()
        {
            DoFinishSubstitute();
            if (owner != null)
            {
                foreach (IArea tmp in childControlList)
                {
                    owner.OnScaleChange -= new DorderixImageView.ScaleChanged(tmp.OnScaleChange);
                }
                owner.OnScaleChange -= new DorderixImageView.ScaleChanged(OnScaleChange);
            }
            if (parent != null)
            {
                parent.MouseMove -= new MouseEventHandler(zparent_MouseMove);
            }
        }
    }
}
