/*
 * Draws and edits a circular measuring region on a DorderixImageView. Each circle keeps two linked
 * pairs of dependency properties: TCenterPoint and TRadius in image units, and CenterPoint and
 * Radius in display units. A change to either side recomputes the other through owner.Radio, then
 * repositions the control and its Move and rec1 handles. A drag starts in Doth or the
 * left-button-down handler, runs through the grandparent's MouseMove handler, and ends on
 * button-up, which raises OnTheSizeChange. The static members draw a temporary ellipse while a new
 * circle is dragged out, and on release add a DorderixCircleMesRoiParameter to the owner's
 * RoiList.
 */
using Apps.Interface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Interaction logic for DorderixCircleMeasure.xaml
    /// </summary>
    public partial class DorderixCircleMeasure : DorderixROIBase, RectangleRoi, IDisposable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name, and does nothing when no handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Owner, MouseDownPoint, IsMoved and substitute are static and shared by every instance,
        /// so only one new circle can be dragged out at a time.
        /// </summary>
        public static DorderixImageView Owner { set; get; }
        private static Point MouseDownPoint { set; get; }
        private static bool IsMoved { set; get; }
        //画替身
        public static Ellipse substitute;
        /// <summary>
        /// Both pairs default to -1, and each pair's change callback rewrites its partner.
        /// </summary>
        public static readonly DependencyProperty TCenterPointProperty = DependencyProperty.Register("TCenterPoint", typeof(Point), typeof(DorderixCircleMeasure),
    new PropertyMetadata(new Point(-1, -1), OnTCenterPointChanged));
        public static readonly DependencyProperty CenterPointProperty = DependencyProperty.Register("CenterPoint", typeof(Point), typeof(DorderixCircleMeasure),
            new PropertyMetadata(new Point(-1, -1), OnCenterPointChanged));
        public static readonly DependencyProperty TRadiusProperty = DependencyProperty.Register("TRadius", typeof(double), typeof(DorderixCircleMeasure),
            new PropertyMetadata(-1.0, OnTRadiusChanged));
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", typeof(double), typeof(DorderixCircleMeasure),
            new PropertyMetadata(-1.0, OnRadiusChanged));

        #region DependencyProperty
        /// <summary>
        /// 中心点
        /// </summary>
        public Point TCenterPoint
        {
            get { return (Point)GetValue(TCenterPointProperty); }
            set { SetValue(TCenterPointProperty, value); }
        }

        private static void OnTCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Converts image to display coordinates by shifting half a pixel and multiplying by
            // owner.Radio, so with Radio 2, (10, 20) becomes (21, 41). Setting CenterPoint writes
            // TCenterPoint back, and the loop stops because WPF raises no change callback when the
            // value is unchanged.
            Point tCenterPointProperty = (Point)e.NewValue;
            double zoom = (d as DorderixCircleMeasure).owner.Radio;
            tCenterPointProperty.X = (tCenterPointProperty.X + 0.5) * zoom;
            tCenterPointProperty.Y = (tCenterPointProperty.Y + 0.5) * zoom;
            (d as DorderixCircleMeasure).CenterPoint = tCenterPointProperty;
        }

        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }

        private static void OnCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            (d as DorderixCircleMeasure).OnChangCenterPoint();
        }

        /// <summary>
        /// Inverts the conversion in OnTCenterPointChanged, so (21, 41) with Radio 2 gives (10,
        /// 20). The top-left corner is the center minus the radius, which keeps the circle centered
        /// on CenterPoint. Infinite results are not written to Canvas.Left or Canvas.Top.
        /// </summary>
        private void OnChangCenterPoint()
        {
            double zoom = owner.Radio;
            TCenterPoint = new Point(CenterPoint.X / zoom - 0.5, CenterPoint.Y / zoom - 0.5);
            double v = CenterPoint.X - Radius;
            if (!double.IsInfinity(v))
            {
                SetValue(Canvas.LeftProperty, v);
            }
            v = CenterPoint.Y - Radius;
            if (!double.IsInfinity(v))
            {
                SetValue(Canvas.TopProperty, v);
            }
        }

        public double TRadius
        {
            get { return (double)GetValue(TRadiusProperty); }
            set { SetValue(TRadiusProperty, value); }
        }

        /// <summary>
        /// Scales the image-unit radius to display units, so with owner.Radio 2, a TRadius of 5
        /// becomes a Radius of 10.
        /// </summary>
        private static void OnTRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleMeasure).Radius = (double)e.NewValue * (d as DorderixCircleMeasure).owner.Radio;
        }

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        private static void OnRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleMeasure).OnChangRadius((double)e.OldValue);
        }
        /// <summary>
        /// Keeps TRadius in step, sizes the control to the circle's diameter, re-centers it on
        /// CenterPoint and then moves both handles.
        /// </summary>
        private void OnChangRadius(double oldRadius)
        {
            TRadius = Radius / owner.Radio;
            #region 圆位置控制
            this.Width = 2 * Radius;
            this.Height = 2 * Radius;

            double l = CenterPoint.X - Radius;
            if (!double.IsInfinity(l))
            {
                SetValue(Canvas.LeftProperty, l);
            }

            l = CenterPoint.Y - Radius;
            if (!double.IsInfinity(l))
            {
                SetValue(Canvas.TopProperty, l);
            }
            #endregion

            #region 控制点 位置移动
            //move.center
            l = (this.Width - Move.Width) / 2.0;
            // Centering the Move handle within the control places it over CenterPoint.
            if (!double.IsInfinity(l))
            {
                Move.SetValue(Canvas.LeftProperty, l);
            }
            l = (this.Height - Move.Height) / 2.0;
            if (!double.IsInfinity(l))
            {
                Move.SetValue(Canvas.TopProperty, l);
            }

            //rec1 x = 0.5 * w + 0.25 * sqrt(2) * w,  y = 0.5 * h + 0.25 * sqrt(2) * h
            if (!recInited)
            {
                // On the first sizing, rec1 goes onto the circle at 45 degrees toward the lower
                // right. Width*(0.5 + sqrt(2)/4) equals R + R*cos 45°, so for R = 10 it lands at
                // (17.07, 17.07).
                recInited = true;
                rec1.X = Width * (0.5 + Math.Sqrt(2) / 4.0);
                rec1.Y = Height * (0.5 + Math.Sqrt(2) / 4.0);
            }
            else
            {
                RelocationRec1(oldRadius);
            }
            #endregion

        }

        #endregion //DependencyProperty

        /// <summary>
        /// Set once rec1 has had its first diagonal placement, after which resizes go through
        /// RelocationRec1.
        /// </summary>
        private bool recInited = false;
        /// <summary>
        /// Name of the element that started the current drag; zparent_MouseMove acts only on "Move"
        /// and "rec1".
        /// </summary>
        private string curType = "";
        /// <summary>
        /// Element whose IsPressed flag is cleared when the drag ends.
        /// </summary>
        private IArea curControl = null;
        /// <summary>
        /// Handles that get this control as Container and are subscribed to scale changes in Init.
        /// </summary>
        private List<Control> childControlList = new List<Control>();

        #region 运行时刻缩放计算
        double Scale = 1.0;
        /// <summary>
        /// Numerator of the circle's stroke width in OnScaleChange.
        /// </summary>
        private static double RP = 2.0;
        #endregion

        /// <summary>
        /// 重定位rec1
        /// </summary>
        /// <param name="oldRadius">改变前的半径</param>
        private void RelocationRec1(double oldRadius)
        {
            //rec1 x = 0.5 * w + 0.25 * sqrt(2) * w,  y = 0.5 * h + 0.25 * sqrt(2) * h
            double x = rec1.X - oldRadius;
            // The offset is taken from the old center at oldRadius, because the control was
            // 2*oldRadius wide. Scaling it by Radius/oldRadius keeps the handle at the same angle,
            // so for old radius 10, new radius 20 and rec1 at 17.07, the offset 7.07 becomes 14.14
            // and rec1 moves to 34.14.
            double y = rec1.Y - oldRadius;

            // A zero old radius would divide by zero, so the handle falls back to the default
            // diagonal spot.
            if (oldRadius != 0)
            {
                double rate = Radius / oldRadius;
                rec1.X = x * rate + Radius;
                rec1.Y = y * rate + Radius;
            }
            else
            {
                rec1.X = Width * (0.5 + Math.Sqrt(2) / 4.0);
                rec1.Y = Height * (0.5 + Math.Sqrt(2) / 4.0);
            }
        }

        /// <summary>
        /// InitializeComponent must run first so that Move and rec1 exist before InitSelf lists
        /// them.
        /// </summary>
        public DorderixCircleMeasure()
        {
            InitializeComponent();
            InitSelf();
        }

        private void InitSelf()
        {
            childControlList.Add(Move);
            childControlList.Add(rec1);

            // Each handle is cast to IArea and linked back to this control as its Container.
            foreach (IArea item in childControlList)
            {
                item.Container = this;
            }
        }

        /// <summary>
        /// OnTheSizeChange receives the DataContext. It is raised once per finished drag on
        /// button-up, not on every mouse move.
        /// </summary>
        public delegate void SizeChange(object Param);
        /// <summary>
        /// ROI尺寸发生变化的回调
        /// </summary>
        public SizeChange OnTheSizeChange;
        /// <summary>
        /// ROI尺寸发生变化的回调
        /// </summary>
        public void DoCallBack()
        {
            if (OnTheSizeChange != null)
            {
                OnTheSizeChange(this.DataContext);
            }
        }
        private void circleControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // The handles are visible only while the pointer is over the circle.
            Move.Opacity = 1;
            rec1.Opacity = 1;
        }

        private void circleControl_MouseLeave(object sender, MouseEventArgs e)
        {
            Move.Opacity = 0;
            rec1.Opacity = 0;
        }

        private void circleControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The MouseMove handler is attached once, to the grandparent in the visual tree, so a
            // drag keeps updating while the pointer is outside the handles. Dispose detaches it.
            if (parent == null)
            {
                parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
                //获取父对象的父对象
                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                //注册外层的MouseMove事件，这样拖拽给控件的时候，不仅是在我们的“小方块”内也可以拖拽进来
                parent.MouseMove += zparent_MouseMove;
            }
        }

        private void zparent_MouseMove(object sender, MouseEventArgs e)
        {
            double y = 0.0, x = 0.0;
            if (isDragging)
            {
                // Positions are taken relative to parent, whose ActualWidth and ActualHeight also
                // clamp the result.
                Point dragData = e.GetPosition(parent);
                switch (curType)
                {
                    case "Move":
                        // Subtracting the grab point inside the handle (CurPoint) and adding half
                        // the handle's size gives the handle's center, so the circle does not jump
                        // to the pointer. The result is then clamped to parent's bounds.
                        y = dragData.Y - Move.CurPoint.Y + Move.Height / 2;
                        x = dragData.X - Move.CurPoint.X + Move.Width / 2;
                        if (y < 0) y = 0;
                        if (x < 0) x = 0;
                        if (y > parent.ActualHeight) y = parent.ActualHeight;
                        if (x > parent.ActualWidth) x = parent.ActualWidth;
                        CenterPoint = new Point(x, y);
                        break;
                    case "rec1":
                        y = dragData.Y - rec1.CurPoint.Y + rec1.Height / 2;
                        x = dragData.X - rec1.CurPoint.X + rec1.Width / 2;
                        if (y < 0) y = 0;
                        if (x < 0) x = 0;
                        if (y > parent.ActualHeight) y = parent.ActualHeight;
                        if (x > parent.ActualWidth) x = parent.ActualWidth;
                        // The radius is the distance from the center to the clamped handle center,
                        // so center (50, 50) and handle (56, 58) give 10.
                        double radius = Math.Sqrt(Math.Pow(x - CenterPoint.X, 2) + Math.Pow(y - CenterPoint.Y, 2));
                        Radius = radius;
                        // Radius must be set first, because OnChangRadius updates Canvas.Top and
                        // Canvas.Left. Subtracting them turns the position into control-local
                        // coordinates for rec1, overriding the spot that RelocationRec1 computed.
                        y -= (double)GetValue(Canvas.TopProperty);
                        x -= (double)GetValue(Canvas.LeftProperty);
                        rec1.X = x;
                        rec1.Y = y;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Records the element's Name for zparent_MouseMove and captures the mouse on this control,
        /// so moves and the button-up still arrive here.
        /// </summary>
        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
            isDragging = true;
            curType = rectangleArea.Name;
            curControl = rectangleArea as IArea;
            this.CaptureMouse();
        }

        /// <summary>
        /// Requires owner to be set, and subscribes each handle and this control to
        /// owner.OnScaleChange. Dispose reverses this, but calling Init twice subscribes twice.
        /// </summary>
        public void Init()
        {
            if (owner != null)
            {
                foreach (IArea item in childControlList)
                {
                    owner.OnScaleChange += item.OnScaleChange;
                }
                owner.OnScaleChange += OnScaleChange;
            }
        }

        #region Event
        /// <summary>
        /// Divides RP by the total zoom so the stroke keeps a constant on-screen width; ScaleX 4
        /// with a Tag of 0.5 gives 2 / 2 = 1. Tag counts only when it is a double, and sender must
        /// be a ScaleTransform.
        /// </summary>
        public void OnScaleChange(object sender, Object Tag)
        {
            double s = 1.0;
            if (Tag is double)
            {
                s = (double)Tag;
            }
            double v = RP / ((sender as ScaleTransform).ScaleX * s);
            Scale = v;
            circle.StrokeThickness = v;
        }
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // When DoDragROI handles the press, no selection or drag starts here.
            if (DoDragROI(e))
                return;
            // The selection goes to the containing ROIContainer's service when there is one, and
            // otherwise to the owner's.
            if (ownerCanvas != null && ownerCanvas is ROIContainer)
            {
                (ownerCanvas as ROIContainer).SelectionService.RoiSelected(this.DataContext);
            }
            else
            {
                owner.SelectionService.RoiSelected(this.DataContext);
            }
            this.Focus();
            // A press on the circle body starts a drag named after this control, which
            // zparent_MouseMove acts on only if that name is "Move" or "rec1".
            if (!isDragging)
            {
                Doth(this, e);
                owner.DoRoiClick(this, e);
            }
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                // Clears the pressed state, notifies listeners, then releases the capture taken in
                // Doth.
                isDragging = false;
                if (curControl != null)
                {
                    curControl.IsPressed = false;
                }
                DoCallBack();
                this.ReleaseMouseCapture();
            }
        }
        #endregion //Event

        #region 释放
        public void Dispose()
        {
            // Also ends any substitute drawing in progress, because that state is static and
            // shared.
            DoFinishSubstitute();
            if (owner != null)
            {
                foreach (IArea item in childControlList)
                {
                    owner.OnScaleChange -= item.OnScaleChange;
                }
                owner.OnScaleChange -= OnScaleChange;
            }
            if (parent != null)
            {
                parent.MouseMove -= zparent_MouseMove;
            }
        }
        #endregion
        #region 静态
        /// <summary>
        /// Cancels a substitute drawing without adding a ROI. It removes the ellipse, unhooks the
        /// three handlers and clears the static state, and returns at once when no drawing is
        /// active.
        /// </summary>
        public static void DoFinishSubstitute()
        {
            if (Owner == null) return;
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnScaleChange -= OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseMoveChange -= OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_MouseUpChange -= OnDrawROISubstitute_MouseUp;
            Owner = null;
            substitute = null;
        }
        /// <summary>
        /// Hooks the view's scale and draw events to the static handlers, then adds a
        /// half-transparent ellipse whose stroke is divided by the view's current zoom.
        /// </summary>
        public static void InitSubstitute(DorderixImageView view, Point mouseDownPoint)
        {
            //替身
            //首先先在界面上放一个和要画的ROI一样的替身
            Owner = view;
            Owner.OnScaleChange += OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseMoveChange += OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_MouseUpChange += OnDrawROISubstitute_MouseUp;
            MouseDownPoint = mouseDownPoint;
            substitute = new Ellipse();
            substitute.Stroke = SubstituteBrush;
            substitute.StrokeThickness = 2.0 / (Owner.sfr.ScaleX * Owner.viewScal);
            substitute.Opacity = 0.5;
            IsMoved = false;
            Owner.AddROIChild(substitute);
        }

        public static void OnScaleChangeSubstitute(object sender, Object Tag)
        {
            double s = 1.0;
            if (Tag is double)
            {
                s = (double)Tag;
            }
            // Keeps the preview stroke one unit wide on screen at any zoom.
            substitute.StrokeThickness = 1.0 / ((sender as ScaleTransform).ScaleX * s);
        }

        public static void OnDrawROISubstitute_MouseMove(object sender, MouseEventArgs e)
        {
            if (Owner == null) return;
            if (Owner.SourceImage.Source == null) return;
            // Without at least one move, mouse-up adds no ROI.
            if (!IsMoved) IsMoved = true;
            Point p = e.GetPosition(Owner.SourceImage);
            if (p.X < 0)
            {
                p.X = 0;
            }
            if (p.Y < 0)
            {
                p.Y = 0;
            }
            if (p.X > Owner.SourceImage.ActualWidth)
            {
                p.X = Owner.SourceImage.ActualWidth;
            }
            if (p.Y > Owner.SourceImage.ActualHeight)
            {
                p.Y = Owner.SourceImage.ActualHeight;
            }
            // The radius is the distance from the press point, and the ellipse stays centered on
            // that point, so press (20, 20) and pointer (23, 24) give radius 5, size 10 and
            // top-left (15, 15).
            double rd = Math.Sqrt(Math.Pow(p.X - MouseDownPoint.X, 2) + Math.Pow(p.Y - MouseDownPoint.Y, 2));
            substitute.Width = 2 * rd;
            substitute.Height = 2 * rd;
            Canvas.SetLeft(substitute, MouseDownPoint.X - rd);
            Canvas.SetTop(substitute, MouseDownPoint.Y - rd);
        }

        /// <summary>
        /// Undoes what InitSubstitute hooked up, and if the pointer moved, turns the preview into a
        /// ROI parameter in image units.
        /// </summary>
        public static void OnDrawROISubstitute_MouseUp(object sender, MouseEventArgs e)
        {
            if (Owner == null) return;
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnScaleChange -= OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseUpChange -= OnDrawROISubstitute_MouseUp;
            Owner.OnDrawRoi_MouseMoveChange -= OnDrawROISubstitute_MouseMove;
            if (IsMoved)
            {
                //移交制造圆形ROI
                DorderixCircleMesRoiParameter circleParam = new DorderixCircleMesRoiParameter();
                // Uses the same conversion as OnChangCenterPoint, so Radio 2, a 20-wide ellipse
                // and press point (21, 41) give radius 5 and center (10, 20).
                circleParam.Radius = substitute.Width / 2.0 / Owner.Radio;


                Point cp = new Point(MouseDownPoint.X, MouseDownPoint.Y);
                //准备坐标转换
                cp.X = cp.X / Owner.Radio - 0.5;
                cp.Y = cp.Y / Owner.Radio - 0.5;

                circleParam.CenterPoint = cp;
                // Adding to Owner.RoiList is the only hand-off, and no circle control is created
                // here.
                Owner.RoiList.Add(circleParam);
            }
            // Clearing the static state lets the next InitSubstitute start fresh and turns
            // DoFinishSubstitute into a no-op.
            Owner = null;
            substitute = null;
        }
        #endregion
    }
}
