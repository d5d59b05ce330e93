/*
 * A WPF control that shows and edits a circular-arc region of interest on an image view. Its
 * static members draw a new circle: the user presses, drags and releases, and the result is added
 * to the owner's RoiList as a parameter in image units. Each placed arc keeps its geometry in
 * dependency properties. The T-prefixed center and radius are in image units and the others are in
 * canvas units, and property-change callbacks keep the two in step. The callbacks also recompute
 * the arc's endpoints, the handle positions and the large-arc flag. Drags start with a mouse
 * press, which calls Doth. They are then handled in the grandparent's MouseMove, where the
 * element's Name picks whether to move the whole arc, bend it with the middle handle, or move one
 * end. They finish on mouse-up, which fires OnTheSizeChange only if a geometry property changed.
 */
using Apps.Interface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LanvoTo.ImageView
{
    public partial class DorderixCircleArc : DorderixROIBase, RectangleRoi, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by hand for values that are not dependency properties, such as RadiusArrowAngle,
        /// RadiusArrowPoint, StartArrowPoint and EndArrowPoint, so that bindings to them refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// DeInit unhooks the scale handlers and cancels any circle being drawn. Detaching from the
        /// grandparent's MouseMove stops disposed arcs from reacting to drags.
        /// </summary>
        public void Dispose()
        {
            this.DeInit();
            if (parent != null)
            {
                parent.MouseMove -= zparent_MouseMove;
            }
            if (this.PathFillColor.ContextMenu != null)
            {
                (this.PathFillColor.ContextMenu as ContextMenu).IsOpen = false;
            }
        }
        /// <summary>
        /// Upper radius limit in image units. The drag handlers multiply it by owner.Radio, and a
        /// drag step whose computed radius reaches that value is ignored.
        /// </summary>
        public const double MaxRadius = 10000;
        private const uint Cursor_width = 20;
        private const uint Cursor_height = 20;
        /// <summary>
        /// Base picture for the rec1 cursor, rotated again whenever the end angle changes.
        /// </summary>
        private System.Drawing.Bitmap image;
        //画圆和圆环
        public static DorderixImageView Owner { get; set; }
        public static Path substitute;
        private static EllipseGeometry ellipseGeometry;
        public delegate void SizeChange(object Param);
        /// <summary>
        /// Called by DoCallBack with the DataContext after a drag that changed the arc's
        /// parameters.
        /// </summary>
        public SizeChange OnTheSizeChange;

        #region 绘制圆形
        private static Point MouseDownPoint { get; set; }
        /// <summary>
        /// Set by the first mouse move after InitSubstitute. A press and release without movement
        /// adds no ROI.
        /// </summary>
        private static bool IsMoved { get; set; }
        /// <summary>
        /// 释放绘制圆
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
            ellipseGeometry = null;
        }
        /// <summary>
        /// 初始化绘制圆
        /// </summary>
        public static void InitSubstitute(DorderixImageView view, Point mouseDownPoint)
        {
            Owner = view;
            Owner.OnScaleChange += OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseMoveChange += OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_MouseUpChange += OnDrawROISubstitute_MouseUp;
            MouseDownPoint = mouseDownPoint;
            substitute = new Path();
            ellipseGeometry = new EllipseGeometry();
            substitute.Data = ellipseGeometry;
            substitute.Stroke = DorderixROIBase.SubstituteBrush;
            // Dividing by the combined zoom keeps the outline the same width on screen. For
            // example, ScaleX 2 and ViewScale 0.5 give a thickness of 1.
            substitute.StrokeThickness = 1 / (Owner.sfr.ScaleX * Owner.ViewScale);
            IsMoved = false;
            Owner.AddROIChild(substitute);
        }

        /// <summary>
        /// Tag carries an extra scale factor, taken as 1 when it is not a double. The sender is
        /// read as the ScaleTransform whose ScaleX is the current zoom.
        /// </summary>
        public static void OnScaleChangeSubstitute(object sender, object Tag)
        {
            double oldScale = 1;
            if (Tag is double)
            {
                oldScale = (double)Tag;
            }
            substitute.StrokeThickness = 1 / ((sender as ScaleTransform).ScaleX * oldScale);
        }

        /// <summary>
        /// The center stays at the press point, and the radius is the distance from it to the
        /// pointer. For a press at (10,10) and the pointer at (13,14), the radius is sqrt(9+16) =
        /// 5.
        /// </summary>
        public static void OnDrawROISubstitute_MouseMove(object sender, MouseEventArgs e)
        {
            if (Owner == null) return;
            if (Owner.SourceImage.Source == null) return;
            if (!IsMoved) IsMoved = true;
            Point p = e.GetPosition(Owner.SourceImage);
            // The pointer is clamped to the image (X to Width, Y to ActualHeight) before the
            // radius is measured, though the drawn circle may still reach past the image edge.
            if (p.X < 0) p.X = 0;
            if (p.Y < 0) p.Y = 0;
            if (p.X > Owner.SourceImage.Width) p.X = Owner.SourceImage.Width;
            if (p.Y > Owner.SourceImage.ActualHeight) p.Y = Owner.SourceImage.ActualHeight;
            double oldrectLeft = 0;
            double oldrectTop = 0;
            if (p.X < MouseDownPoint.X)
            {
                oldrectLeft = p.X;
            }
            else
            {
                oldrectLeft = MouseDownPoint.X;
            }

            if (p.Y < MouseDownPoint.Y)
            {
                oldrectTop = p.Y;
            }
            else
            {
                oldrectTop = MouseDownPoint.Y;
            }
            ellipseGeometry.Center = MouseDownPoint;

            double radius = Math.Sqrt(Math.Pow(p.X - MouseDownPoint.X, 2) + Math.Pow(p.Y - MouseDownPoint.Y, 2));
            ellipseGeometry.RadiusX = radius;
            ellipseGeometry.RadiusY = radius;
        }
        /// <summary>
        /// Tears down first, so later mouse events reach no handler. Then, if the mouse moved, it
        /// converts the preview circle into a new ROI parameter.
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
                // The owner may supply a preconfigured parameter object. When it returns nothing
                // of this type, a default one is created.
                var newRoi = Owner.DoGetExtendROIParam(RoiUIType.DorderixCircleArcRoi) as DorderixCircleArcRoiParameter;
                if (newRoi == null)
                {
                    newRoi = new DorderixCircleArcRoiParameter();
                }
                Point temp = ellipseGeometry.Center;
                // Converts canvas units to image units by dividing by Radio and shifting by half a
                // pixel. With Radio 2, a center of (21,41) becomes (10,20). OnTCenterPointChanged
                // applies the inverse.
                temp.X = temp.X / Owner.Radio - 0.5;
                temp.Y = temp.Y / Owner.Radio - 0.5;
                newRoi.CenterPoint = temp;
                newRoi.Radius = ellipseGeometry.RadiusX / Owner.Radio;
                // A new ROI is always a full circle with no inner radius.
                newRoi.MinRadius = 0;
                Owner.RoiList.Add(newRoi);
            }

            // Clearing the static state makes every drawing handler return early until
            // InitSubstitute runs again.
            Owner = null;
            substitute = null;
            ellipseGeometry = null;
        }

        /// <summary>
        /// Handle controls that follow zoom changes. Each one must implement IArea, because Init,
        /// DeInit and the constructor cast the items to it.
        /// </summary>
        private List<Control> childControlList = new List<Control>();

        #endregion

        /// <summary>
        /// Starts a drag. The pressed element's Name goes into curType, which picks the branch in
        /// zparent_MouseMove. IsParamChanged is cleared so mouse-up can tell whether this drag
        /// changed anything, and the mouse is captured so moves keep arriving outside the control.
        /// </summary>
        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
            this.IsParamChanged = false;
            this.isDragging = true;
            curType = rectangleArea.Name;
            curControl = rectangleArea as IArea;
            this.CaptureMouse();
        }

        /// <summary>
        /// Holds "userControl", "rec1", "startAngle" or "endAngle" while dragging. Any other name
        /// makes zparent_MouseMove do nothing.
        /// </summary>
        private string curType = "";
        private IArea curControl = null;


        #region

        public DorderixCircleArc()
        {
            InitializeComponent();
            //初始化资源图片
            var resource_stream = this.GetType().Assembly.GetManifestResourceStream("VM.PcUI.Resources.鼠标双向箭头.png");
            // The decoded image is copied into a separate Bitmap, so both the loaded image and the
            // resource stream can be disposed right away.
            using (System.Drawing.Image loaded = System.Drawing.Bitmap.FromStream(resource_stream))
            {
                image = new System.Drawing.Bitmap(loaded);
            }
            resource_stream.Dispose();
            //同步缩放比例
            childControlList.Add(this.startAngle);
            childControlList.Add(this.endAngle);
            childControlList.Add(this.rec1);
            rec1.MouseMove += Child_MouseMove;
            childControlList.Add(this.radiusArrow);
            // Gives every handle a back-reference to this arc.
            foreach (IArea item in childControlList)
            {
                item.Container = this;
            }
        }

        /// <summary>
        /// Hooks the grandparent in the visual tree only once, and only the first time the control
        /// loads. That element's MouseMove drives every drag, so pointer movement is still seen
        /// after it leaves the arc's own bounds.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (parent == null)
            {
                parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                parent.MouseMove += zparent_MouseMove;
            }
        }
        /// <summary>
        /// Last zoom compensation factor from OnScaleChange, 1 until the first zoom. DealAngleAfter
        /// uses it as its snapping threshold.
        /// </summary>
        double Scale = 1;
        /// <summary>
        /// Needs owner to be set. Pair it with DeInit: every call adds another subscription for
        /// each handle and for this control.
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

        public void DeInit()
        {
            DoFinishSubstitute();
            if (owner != null)
            {
                foreach (IArea item in childControlList)
                {
                    owner.OnScaleChange -= item.OnScaleChange;
                }
                owner.OnScaleChange -= OnScaleChange;
            }
        }
        /// <summary>
        /// The factor is the inverse of the total zoom, so strokes and borders stay the same width
        /// on screen. With ScaleX 4 and no Tag it is 0.25.
        /// </summary>
        public void OnScaleChange(object sender, object Tag)
        {
            double oldScale = 1;
            if (Tag is double)
            {
                oldScale = (double)Tag;
            }
            double AppScale = 1 / ((sender as ScaleTransform).ScaleX * oldScale);
            this.Scale = AppScale;
            this.PathFillColor.StrokeThickness = AppScale;
            this.PathFillColor2.StrokeThickness = AppScale;
            this.bd.BorderThickness = new Thickness(AppScale);
            // A negative margin as wide as the border pushes the border outward, so its inner edge
            // stays on the control's bounds.
            this.bd.Margin = new Thickness(-AppScale);
        }
        #endregion

        #region 依赖属性
        /// <summary>
        /// Raw arrow angle in degrees, written only by ChangeRadiusArrowAngle.
        /// </summary>
        private double _RadiusArrowAngle = 0;
        /// <summary>
        /// Toggled only by ChangeSweepDirection and independent of the ClockWise property. When
        /// false, the getter below adds 180 degrees, so the arrow points the other way.
        /// </summary>
        private bool IsClockWise = true;
        /// <summary>
        /// Shared rotation reused by several methods. Each caller sets the center and angle before
        /// using it, since the previous values are left over.
        /// </summary>
        private RotateTransform tlt = new RotateTransform();

        public double RadiusArrowAngle
        {
            get
            {
                return IsClockWise ? _RadiusArrowAngle : _RadiusArrowAngle + 180;
            }
            set
            {
                if (_RadiusArrowAngle != value)
                {
                    _RadiusArrowAngle = value;
                    NotifyPropertyChanged("RadiusArrowPoint");
                    NotifyPropertyChanged("RadiusArrowAngle");
                }
            }
        }

        /// <summary>
        /// Rotates StartPoint about the local center (Radius, Radius). For counterclockwise arcs
        /// the inverse rotation is used, so the point moves the other way round the circle.
        /// </summary>
        public Point RadiusArrowPoint
        {
            get
            {
                RotateTransform rotate = new RotateTransform();
                rotate.CenterX = Radius;
                rotate.CenterY = Radius;
                bool clockwise = this.ClockWise == SweepDirection.Clockwise;
                rotate.Angle = clockwise ? _RadiusArrowAngle - StartAngle - 90 : StartAngle - _RadiusArrowAngle - 90;
                return clockwise ? rotate.Transform(StartPoint) : rotate.Inverse.Transform(StartPoint);
            }
        }

        public SweepDirection ClockWise
        {
            get { return (SweepDirection)GetValue(ClockWiseProperty); }
            set { SetValue(ClockWiseProperty, value); }
        }
        /// <summary>
        /// Picks the sweep direction that all of the angle and drag geometry uses. Its callback
        /// does nothing, so a change only takes effect the next time another geometry property is
        /// recomputed.
        /// </summary>
        public static readonly DependencyProperty ClockWiseProperty =
            DependencyProperty.Register("ClockWise", typeof(SweepDirection), typeof(DorderixCircleArc), new PropertyMetadata(SweepDirection.Clockwise, OnClockWiseChange));

        private static void OnClockWiseChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public void ChangeSweepDirection()
        {
            IsClockWise = !IsClockWise;
            NotifyPropertyChanged("RadiusArrowAngle");
        }

        /// <summary>
        /// Local center of the control, set to (Radius, Radius) by OnChangRadius.
        /// </summary>
        public Point MyCenterPoint
        {
            get { return (Point)GetValue(MyCenterPointProperty); }
            set { SetValue(MyCenterPointProperty, value); }
        }
        public static readonly DependencyProperty MyCenterPointProperty =
            DependencyProperty.Register("MyCenterPoint", typeof(Point), typeof(DorderixCircleArc), new PropertyMetadata(new Point(0, 0)));

        public Size MaxSize
        {
            get { return (Size)GetValue(MaxSizeProperty); }
            set { SetValue(MaxSizeProperty, value); }
        }
        public static readonly DependencyProperty MaxSizeProperty =
            DependencyProperty.Register("MaxSize", typeof(Size), typeof(DorderixCircleArc), new PropertyMetadata(new Size(0, 0)));

        /// <summary>
        /// Computed by ChangeLargeArc and not meant to be set directly.
        /// </summary>
        public bool IsLargeArc
        {
            get { return (bool)GetValue(IsLargeArcProperty); }
            set { SetValue(IsLargeArcProperty, value); }
        }
        public static readonly DependencyProperty IsLargeArcProperty =
            DependencyProperty.Register("IsLargeArc", typeof(bool), typeof(DorderixCircleArc), new PropertyMetadata(false, OnIsLargeArcChanged));

        private static void OnIsLargeArcChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleArc).OnChangedIsLargeArc();
        }
        private void OnChangedIsLargeArc()
        {
        }

        /// <summary>
        /// Start of the arc in the control's own coordinates, inside the 2R by 2R box. Each change
        /// notifies StartArrowPoint and recomputes the arrow angle.
        /// </summary>
        public Point StartPoint
        {
            get { return (Point)GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }
        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register("StartPoint", typeof(Point), typeof(DorderixCircleArc), new PropertyMetadata(new Point(100, 0), OnStartPointChanged));

        private static void OnStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleArc).OnChangedStartPoint();
        }
        private void OnChangedStartPoint()
        {
            NotifyPropertyChanged("StartArrowPoint");
            ChangeRadiusArrowAngle();
        }

        /// <summary>
        /// Finds the swept angle between the start and end vectors taken from the local center.
        /// AngleBetween gives -180..180, so negative values are shifted into 0..360. The arrow goes
        /// two thirds of the way along. For a clockwise arc from 0 to 90, the sweep is 90 and the
        /// arrow angle is 60 + 0 + 90 = 150.
        /// </summary>
        private void ChangeRadiusArrowAngle()
        {
            Vector startVector = new Vector(StartPoint.X - Radius, StartPoint.Y - Radius);
            Vector endVector = new Vector(EndPoint.X - Radius, EndPoint.Y - Radius);
            double sweep = this.ClockWise == SweepDirection.Clockwise ? Vector.AngleBetween(startVector, endVector) : Vector.AngleBetween(endVector, startVector);
            if (sweep < 0)
            {
                sweep += 360;
            }
            // Equal angles are treated as a full circle, not as a zero-length arc.
            if (StartAngle == EndAngle)
            {
                sweep = 360;
            }
            RadiusArrowAngle = this.ClockWise == SweepDirection.Clockwise ? sweep * 2 / 3 + StartAngle + 90 : StartAngle - sweep * 2 / 3 - 90;
        }

        public Point EndPoint
        {
            get { return (Point)GetValue(EndPointProperty); }
            set { SetValue(EndPointProperty, value); }
        }
        public static readonly DependencyProperty EndPointProperty =
            DependencyProperty.Register("EndPoint", typeof(Point), typeof(DorderixCircleArc), new PropertyMetadata(new Point(100, 0), OnEndPointChanged));

        private static void OnEndPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleArc).OnChangedEndPoint();
        }
        private void OnChangedEndPoint()
        {
            NotifyPropertyChanged("EndArrowPoint");
            ChangeRadiusArrowAngle();
        }

        /// <summary>
        /// Start angle in degrees. The drag handlers set it from Atan2, which returns -180..180.
        /// Because screen y points down, a positive angle turns clockwise on screen.
        /// </summary>
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }
        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(DorderixCircleArc), new PropertyMetadata(0.0, OnStartAngleChanged));

        private static void OnStartAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleArc).IsParamChanged = true;
            (d as DorderixCircleArc).OnChangStartAngle();
        }
        /// <summary>
        /// When the angles match, PathFillColor2 is shown instead, for the full-circle case. The
        /// method then moves StartPoint and the start handle and refreshes the large-arc flag and
        /// the middle handle. Setting StartPoint also updates the arrow angle through its callback.
        /// </summary>
        private void OnChangStartAngle()
        {
            if (StartAngle == EndAngle)
            {
                PathFillColor2.Visibility = Visibility.Visible;
            }
            else
            {
                PathFillColor2.Visibility = Visibility.Collapsed;
            }
            tlt.CenterX = Radius;
            tlt.CenterY = Radius;
            tlt.Angle = StartAngle;
            // Rotates the circle's rightmost point (2R, R) about the local center. With R = 50 and
            // StartAngle 90, (100,50) turns about (50,50) to (50,100), the bottom of the circle.
            StartPoint = tlt.Transform(new Point(2 * Radius, Radius));
            tlt.CenterX = this.Width / 2;
            tlt.CenterY = this.Height / 2;
            // The handle uses the control's actual Width and Height, which OnChangRadius sets to
            // 2R, so it sits on the same point of the rim.
            Point handle = tlt.Transform(new Point(this.Width, this.Height * 0.5));
            startAngle.X = handle.X;
            startAngle.Y = handle.Y;
            ChangeLargeArc();
            Relocation_Rec12();
        }

        /// <summary>
        /// Places the rec1 handle halfway along the sweep by turning StartPoint through half the
        /// swept angle, using a negative angle for counterclockwise arcs. A clockwise sweep of 90
        /// turns it by 45. A full circle turns it by 180, to the opposite side.
        /// </summary>
        private void Relocation_Rec12()
        {
            Vector startVector = new Vector(StartPoint.X - Radius, StartPoint.Y - Radius);
            Vector endVector = new Vector(EndPoint.X - Radius, EndPoint.Y - Radius);
            double sweep = this.ClockWise == SweepDirection.Clockwise ? Vector.AngleBetween(startVector, endVector) : Vector.AngleBetween(endVector, startVector);
            if (sweep < 0)
            {
                sweep += 360;
            }
            if (StartAngle == EndAngle)
            {
                sweep = 360;
            }
            RotateTransform rotate = new RotateTransform();
            rotate.CenterX = Radius;
            rotate.CenterY = Radius;
            rotate.Angle = this.ClockWise == SweepDirection.Clockwise ? sweep / 2 : -sweep / 2;
            Point middle = rotate.Transform(StartPoint);
            rec1.X = middle.X;
            rec1.Y = middle.Y;
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }
        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register("EndAngle", typeof(double), typeof(DorderixCircleArc), new PropertyMetadata(0.0, OnEndAngleChanged));

        private static void OnEndAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleArc).IsParamChanged = true;
            (d as DorderixCircleArc).OnChangEndAngle();
        }
        /// <summary>
        /// Mirrors OnChangStartAngle for the end of the arc: it moves EndPoint and the end handle,
        /// then refreshes the large-arc flag and the middle handle.
        /// </summary>
        private void OnChangEndAngle()
        {
            if (StartAngle == EndAngle)
            {
                PathFillColor2.Visibility = Visibility.Visible;
            }
            else
            {
                PathFillColor2.Visibility = Visibility.Collapsed;
            }
            tlt.CenterX = Radius;
            tlt.CenterY = Radius;
            tlt.Angle = EndAngle;
            EndPoint = tlt.Transform(new Point(2 * Radius, Radius));
            tlt.CenterX = this.Width / 2;
            tlt.CenterY = this.Height / 2;
            Point handle = tlt.Transform(new Point(this.Width, this.Height * 0.5));
            endAngle.X = handle.X;
            endAngle.Y = handle.Y;
            ChangeLargeArc();
            Relocation_Rec12();
        }

        /// <summary>
        /// Turns both angles into positions on a 0..360 scale and marks the arc as large when
        /// (start + end) mod 360 is at most 180. For a clockwise arc from 0 to 90, end = 270 and
        /// start = 0, so it is not large. From 0 to -90, end = 90, so it is large. The result is
        /// inverted for counterclockwise arcs.
        /// </summary>
        private void ChangeLargeArc()
        {
            double end = EndAngle <= 0 ? -EndAngle : 360 - EndAngle;
            double start = StartAngle < 0 ? 360 + StartAngle : StartAngle;
            bool isLarge = (start + end) % 360 <= 180;
            if (this.ClockWise == SweepDirection.Counterclockwise)
            {
                isLarge = !isLarge;
            }
            IsLargeArc = isLarge;
        }

        /// <summary>
        /// Center in image units. Setting it converts to canvas units and sets CenterPoint, whose
        /// callback writes this property back. WPF only fires callbacks when a value actually
        /// changes, which ends the round trip.
        /// </summary>
        public Point TCenterPoint
        {
            get { return (Point)GetValue(TCenterPointProperty); }
            set { SetValue(TCenterPointProperty, value); }
        }
        public static readonly DependencyProperty TCenterPointProperty =
            DependencyProperty.Register("TCenterPoint", typeof(Point), typeof(DorderixCircleArc), new PropertyMetadata(new Point(0, 0), OnTCenterPointChanged));

        private static void OnTCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DorderixCircleArc arc = d as DorderixCircleArc;
            arc.IsParamChanged = true;
            Point center = (Point)e.NewValue;
            double radio = arc.owner.Radio;
            // With Radio 2, an image center of (10,20) becomes (21,41) on the canvas. This needs
            // owner to be set.
            center.X = (center.X + 0.5) * radio;
            center.Y = (center.Y + 0.5) * radio;
            arc.CenterPoint = center;
        }

        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }
        public static readonly DependencyProperty CenterPointProperty =
            DependencyProperty.Register("CenterPoint", typeof(Point), typeof(DorderixCircleArc), new PropertyMetadata(new Point(0, 0), OnCenterPointChanged));

        private static void OnCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleArc).OnChangCenterPoint();
        }
        /// <summary>
        /// Keeps TCenterPoint in step and places the control so that its 2R box is centred on
        /// CenterPoint. Infinite offsets are skipped, which leaves the control where it was.
        /// </summary>
        private void OnChangCenterPoint()
        {
            double radio = owner.Radio;
            TCenterPoint = new Point(CenterPoint.X / radio - 0.5, CenterPoint.Y / radio - 0.5);
            double left = CenterPoint.X - Radius;
            if (!double.IsInfinity(left))
            {
                this.SetValue(Canvas.LeftProperty, left);
            }
            double top = CenterPoint.Y - Radius;
            if (!double.IsInfinity(top))
            {
                this.SetValue(Canvas.TopProperty, top);
            }
        }

        public double TRadius
        {
            get { return (double)GetValue(TRadiusProperty); }
            set { SetValue(TRadiusProperty, value); }
        }
        public static readonly DependencyProperty TRadiusProperty =
            DependencyProperty.Register("TRadius", typeof(double), typeof(DorderixCircleArc), new PropertyMetadata(-1.0, OnTRadiusChanged));

        /// <summary>
        /// Converts an image-unit radius to canvas units by multiplying by owner.Radio. Radius then
        /// writes the value back through OnChangRadius. Both start at -1 until a value is set.
        /// </summary>
        private static void OnTRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DorderixCircleArc arc = d as DorderixCircleArc;
            arc.IsParamChanged = true;
            arc.Radius = (double)e.NewValue * arc.owner.Radio;
        }

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(DorderixCircleArc), new PropertyMetadata(-1.0, OnRadiusChanged));

        private static void OnRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleArc).OnChangRadius((double)e.OldValue);
        }
        /// <summary>
        /// Recomputes everything that depends on the radius: the control's size, local center,
        /// StartPoint, EndPoint, canvas position, both end handles, the middle handle and the arrow
        /// point. The position has to be redone here because Canvas.Left and Top are CenterPoint
        /// minus Radius.
        /// </summary>
        private void OnChangRadius(double oldRadius)
        {
            TRadius = Radius / owner.Radio;
            this.Width = 2 * Radius;
            this.Height = 2 * Radius;
            MyCenterPoint = new Point(Radius, Radius);
            tlt.CenterX = Radius;
            tlt.CenterY = Radius;
            tlt.Angle = StartAngle;
            StartPoint = tlt.Transform(new Point(2 * Radius, Radius));
            tlt.Angle = EndAngle;
            EndPoint = tlt.Transform(new Point(2 * Radius, Radius));
            MaxSize = new Size(Radius, Radius);
            double left = CenterPoint.X - Radius;
            if (!double.IsInfinity(left))
            {
                this.SetValue(Canvas.LeftProperty, left);
            }
            double top = CenterPoint.Y - Radius;
            if (!double.IsInfinity(top))
            {
                this.SetValue(Canvas.TopProperty, top);
            }
            tlt.Angle = EndAngle;
            tlt.CenterX = this.Width / 2;
            tlt.CenterY = this.Height / 2;
            Point handle = tlt.Transform(new Point(this.Width, this.Height * 0.5));
            endAngle.X = handle.X;
            endAngle.Y = handle.Y;
            tlt.Angle = StartAngle;
            handle = tlt.Transform(new Point(this.Width, this.Height * 0.5));
            startAngle.X = handle.X;
            startAngle.Y = handle.Y;
            Relocation_Rec12();
            NotifyPropertyChanged("RadiusArrowPoint");
        }
        #endregion


        /// <summary>
        /// Rebuilds the rec1 cursor only when EndAngle differs from the value cached in rec1.Tag,
        /// so plain moves reuse the current cursor. The previous cursor is disposed before it is
        /// replaced.
        /// </summary>
        private void Child_MouseMove(object sender, MouseEventArgs e)
        {
            switch ((sender as FrameworkElement).Name)
            {
                case "rec1":
                    if (rec1.Tag == null || (double)rec1.Tag != this.EndAngle)
                    {
                        rec1.Tag = this.EndAngle;
                        // The cursor picture is turned by the mean of the two angles, truncated to
                        // an integer.
                        System.Drawing.Bitmap bmp = GetRotateImage(image, (int)(StartAngle + EndAngle) / 2);
                        if(rec1.Cursor!=null)rec1.Cursor.Dispose();
                        rec1.Cursor= BitmapCursor.CreateBmpCursor(bmp);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles every drag. Positions are in the grandparent's coordinates. Each branch finds a
        /// new CenterPoint and, except for a plain move, a new Radius, StartAngle and EndAngle. A
        /// branch returns early when the geometry would degenerate.
        /// </summary>
        private void zparent_MouseMove(object sender, MouseEventArgs e)
        {
            double i = 0;
            double j = 0;
            if (this.isDragging)
            {
                Point temp = e.GetPosition(parent);
                switch (curType)
                {
                    // Moves the whole arc so the grab point stays under the pointer. CurPoint is
                    // where the control was grabbed. Grabbing a 100x100 control at (30,40) and
                    // moving to (200,300) gives a center of (220,310).
                    case "userControl":
                        {
                            i = temp.Y - this.CurPoint.Y + this.Height / 2;
                            j = temp.X - this.CurPoint.X + this.Width / 2;
                            this.CenterPoint = new Point(j, i);
                        }
                        break;
                    // Bends the arc with the middle handle while both endpoints stay fixed. The
                    // radius comes from the chord and the handle's distance to it.
                    case "rec1":
                        {
                            // Shifts the pointer by the grab offset inside rec1, so the handle's
                            // center, not the pointer, is the point the arc must pass through.
                            Point shadowTempPoint = temp + new Vector(rec1.Width / 2 - rec1.CurPoint.X, rec1.Height / 2 - rec1.CurPoint.Y);
                            Point rec1Point = new Point(rec1.X, rec1.Y);
                            Point start = this.StartPoint;
                            Point area = this.EndPoint;
                            Point userControlPoint = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                            // Converts the endpoints from local coordinates to the parent's by
                            // adding the control's canvas offset.
                            var start1 = this.StartPoint + new Vector(userControlPoint.X, userControlPoint.Y);
                            var end1 = this.EndPoint + new Vector(userControlPoint.X, userControlPoint.Y);
                            Vector V3 = new Vector(end1.X - start1.X, end1.Y - start1.Y);
                            Vector V1 = new Vector(start1.X - shadowTempPoint.X, start1.Y - shadowTempPoint.Y);
                            Vector V2 = new Vector(end1.X - shadowTempPoint.X, end1.Y - shadowTempPoint.Y);
                            //弧度所对应的弦长
                            double l = 0;

                            //当起始点和结束点角度相同时
                            double R = 0;
                            Vector V;
                            if (V3.Length == 0)
                            {
                                l = V1.Length;
                                if (l == 0) return;
                                R = (l * l + Math.Pow(V3.Length / 2, 2)) / (2 * l);
                                V = -V1;
                                V3 = new Vector(V.Y, -V.X);
                                if (Vector.CrossProduct(V3, V) > 0 == (this.ClockWise == SweepDirection.Clockwise))
                                {
                                    V3 = -V3;
                                }
                            }
                            else
                            {
                                // Distance from the handle to the chord line, found by dividing
                                // the cross product of the two endpoint vectors by the chord
                                // length.
                                l = Math.Abs(Vector.CrossProduct(V1, V2) / V3.Length);
                                if (l == 0) return;
                                // Radius from the arc height l and half-chord c/2: R = (l^2 +
                                // (c/2)^2) / (2l). A chord of 8 with l = 2 gives (4 + 16) / 4 = 5.
                                R = (l * l + Math.Pow(V3.Length / 2, 2)) / (2 * l);
                                V = new Vector(V3.Y, -V3.X);
                                if (this.ClockWise == SweepDirection.Clockwise)
                                {
                                    if (Vector.CrossProduct(V, V3) < 0)
                                    {
                                        V = -V;
                                    }
                                }
                                else
                                {
                                    if (Vector.CrossProduct(V, V3) > 0)
                                    {
                                        V = -V;
                                    }
                                }
                            }
                            // Checks which side of the chord the handle is on. If it is on the
                            // side opposite to what the sweep direction expects, the normal is
                            // flipped and the endpoints are swapped, so the arc still runs the
                            // right way.
                            Vector temp1 = V1 + V2;
                            temp1.Normalize();
                            if ((Vector.CrossProduct(temp1, V3) < 0) != (this.ClockWise == SweepDirection.Clockwise))
                            {
                                V = -V;
                                Point temp2 = start1;
                                start1 = end1;
                                end1 = temp2;
                            }
                            V.Normalize();

                            // A handle almost on the chord gives a huge radius. Such moves are
                            // dropped.
                            double maxR = MaxRadius * this.owner.Radio;
                            if (R >= maxR)
                            {
                                return;
                            }
                            Vector B = V * l;
                            // C is the arc's top point, the chord midpoint moved l along the
                            // normal. The center lies R back from it along the normal.
                            Point C = new Point((end1.X + start1.X) / 2, (end1.Y + start1.Y) / 2) + B;
                            // CenterPoint is set before Radius. OnChangRadius then places the
                            // control again using the new radius.
                            this.CenterPoint = C + -V * R;
                            this.Radius = R;
                            double temp_startAngle = Math.Atan2(start1.Y - CenterPoint.Y, start1.X - CenterPoint.X) * 180 / Math.PI;
                            double temp_endAngle = Math.Atan2(end1.Y - CenterPoint.Y, end1.X - CenterPoint.X) * 180 / Math.PI;
                            StartAngle = temp_startAngle;
                            EndAngle = temp_endAngle;
                        }
                        break;
                    // Moves the end of the arc while the start stays fixed. The current height l,
                    // from the chord midpoint to rec1, is kept, and the radius is worked out again
                    // for the new chord from start1 to the pointer.
                    case "endAngle":
                        {
                            var rec1Point = new Point(rec1.X, rec1.Y);
                            Point start = this.StartPoint;
                            Point area = this.EndPoint;
                            Point userControlPoint = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                            var start1 = this.StartPoint + new Vector(userControlPoint.X, userControlPoint.Y);
                            var end1 = this.EndPoint + new Vector(userControlPoint.X, userControlPoint.Y);
                            var center1 = new Point((start.X + area.X) / 2, (start.Y + area.Y) / 2);
                            double l = new Vector(center1.X - rec1Point.X, center1.Y - rec1Point.Y).Length;
                            if (l == 0) return;
                            double maxR = MaxRadius * this.owner.Radio;
                            Point endAngleHandle = temp + new Vector(endAngle.Width / 2 - endAngle.CurPoint.X, endAngle.Height / 2 - endAngle.CurPoint.Y);
                            Vector V5 = new Vector(endAngleHandle.X - start1.X, endAngleHandle.Y - start1.Y);
                            double R = (l * l + Math.Pow(V5.Length / 2, 2)) / (2 * l);
                            if (R >= maxR)
                            {
                                return;
                            }
                            Vector V;
                            // If the pointer is on the start point, the chord has no direction, so
                            // one is taken at right angles to the vector from the center to the
                            // start.
                            if (V5.Length == 0)
                            {
                                Vector A5 = new Vector(start1.X - CenterPoint.X, start1.Y - CenterPoint.Y);
                                V = -A5;
                                V5 = new Vector(V.Y, -V.X);
                                if (Vector.CrossProduct(V5, V) > 0 == (this.ClockWise == SweepDirection.Clockwise))
                                {
                                    V5 = -V5;
                                }
                            }
                            else
                            {
                                V = new Vector(V5.Y, -V5.X);
                            }
                            if (Vector.CrossProduct(V, V5) < 0 == (this.ClockWise == SweepDirection.Clockwise))
                            {
                                V = -V;
                            }
                            V.Normalize();
                            Vector A = V * l;
                            // Chord midpoint plus l along the normal gives the arc's top point,
                            // and the center is R back from that.
                            Point B = new Point((endAngleHandle.X + start1.X) / 2, (endAngleHandle.Y + start1.Y) / 2) + A;
                            this.CenterPoint = B + -V * R;
                            this.Radius = R;
                            this.StartAngle = Math.Atan2(start1.Y - CenterPoint.Y, start1.X - CenterPoint.X) * 180 / Math.PI;
                            this.EndAngle = Math.Atan2(endAngleHandle.Y - CenterPoint.Y, endAngleHandle.X - CenterPoint.X) * 180 / Math.PI;
                            // Snaps the end angle onto the start when the two are close, which
                            // closes the arc into a full circle.
                            DealAngleAfter(true);
                        }
                        break;
                    // Mirrors the endAngle branch: the end stays fixed and the start follows the
                    // pointer, with the chord running from end1 to the start handle.
                    case "startAngle":
                        {
                            var rec1Point = new Point(rec1.X, rec1.Y);
                            Point start = this.StartPoint;
                            Point area = this.EndPoint;
                            Point userControlPoint = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                            var start1 = this.StartPoint + new Vector(userControlPoint.X, userControlPoint.Y);
                            var end1 = this.EndPoint + new Vector(userControlPoint.X, userControlPoint.Y);
                            var center1 = new Point((start.X + area.X) / 2, (start.Y + area.Y) / 2);
                            double l = new Vector(center1.X - rec1Point.X, center1.Y - rec1Point.Y).Length;
                            if (l == 0) return;
                            Point startAngleHandle = temp + new Vector(startAngle.Width / 2 - startAngle.CurPoint.X, startAngle.Height / 2 - startAngle.CurPoint.Y);
                            Vector V4 = new Vector(startAngleHandle.X - end1.X, startAngleHandle.Y - end1.Y);
                            double R = (l * l + Math.Pow(V4.Length / 2, 2)) / (2 * l);
                            double maxR = MaxRadius * this.owner.Radio;
                            if (R >= maxR)
                            {
                                return;
                            }
                            Vector V;
                            if (V4.Length == 0)
                            {
                                Vector A4 = new Vector(start1.X - CenterPoint.X, start1.Y - CenterPoint.Y);
                                V = -A4;
                                V4 = new Vector(V.Y, -V.X);
                                if (Vector.CrossProduct(V4, V) < 0 == (this.ClockWise == SweepDirection.Clockwise))
                                {
                                    V4 = -V4;
                                }
                            }
                            else
                            {
                                V = new Vector(V4.Y, -V4.X);
                            }
                            if (Vector.CrossProduct(V, V4) > 0 == (this.ClockWise == SweepDirection.Clockwise))
                            {
                                V = -V;
                            }


                            V.Normalize();
                            Vector A = V * l;
                            Point B = new Point((startAngleHandle.X + end1.X) / 2, (startAngleHandle.Y + end1.Y) / 2) + A;
                            this.CenterPoint = B + -V * R;
                            this.Radius = R;
                            this.StartAngle = Math.Atan2(startAngleHandle.Y - CenterPoint.Y, startAngleHandle.X - CenterPoint.X) * 180 / Math.PI;
                            this.EndAngle = Math.Atan2(end1.Y - CenterPoint.Y, end1.X - CenterPoint.X) * 180 / Math.PI;
                            DealAngleAfter(false);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Atan2 can return 180 for one end and -180 for the other even though both point the same
        /// way. The first branch treats that as a full circle. Otherwise, angles less than 2*Scale
        /// degrees apart are made equal: with Scale 0.5 the limit is 1 degree. IsEnd picks which
        /// angle is overwritten, which is the one being dragged.
        /// </summary>
        private void DealAngleAfter(bool IsEnd)
        {
            if (Math.Abs(StartAngle) == 180 && Math.Abs(EndAngle)==180)
            {
                if (IsEnd)
                {
                    EndAngle = StartAngle;
                }
                else
                {
                    StartAngle = EndAngle;

                }
            }
            else
            {
                if (Math.Abs(EndAngle - StartAngle) < 2 * Scale)
                {
                    if (IsEnd)
                    {
                        EndAngle = StartAngle;
                    }
                    else
                    {
                        StartAngle = EndAngle;
                    }
                }
            }
        }
        #region
        /// <summary>
        /// The handles are shown only while the pointer is over the arc.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            rec1.Opacity = 1;
            startAngle.Opacity = 1;
            endAngle.Opacity = 1;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            rec1.Opacity = 0;
            startAngle.Opacity = 0;
            endAngle.Opacity = 0;
        }

        public void DoCallBack()
        {
            if (OnTheSizeChange != null)
            {
                OnTheSizeChange(this.DataContext);
            }
        }



        /// <summary>
        /// Ends any drag. The callback fires only when one of the geometry callbacks set
        /// IsParamChanged during this drag, and capture is released last.
        /// </summary>
        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                if (this.curControl != null)
                {
                    this.curControl.IsPressed = false;
                }
                this.isDragging = false;
                if (this.IsParamChanged)
                {
                    DoCallBack();
                }
                this.ReleaseMouseCapture();

            }
        }
        /// <summary>
        /// Grab point in the control's own coordinates, recorded when the body is pressed.
        /// </summary>
        public Point CurPoint { get; set; }

        /// <summary>
        /// If DoDragROI handles the press, nothing else runs. Otherwise the arc's DataContext is
        /// reported as selected, to the ROIContainer canvas if there is one and to the owner
        /// otherwise.
        /// </summary>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DoDragROI(e)) return;

            if (this.ownerCanvas!=null && this.ownerCanvas is ROIContainer)
            {
                (this.ownerCanvas as ROIContainer).SelectionService.RoiSelected(this.DataContext);
            }
            else
            {
                this.owner.SelectionService.RoiSelected(this.DataContext);
            }
            this.Focus();
            // A body drag starts only if no drag is already running. Doth stores this control's
            // Name, and zparent_MouseMove moves the arc only when that Name is "userControl".
            if (!this.isDragging)
            {
                CurPoint = e.GetPosition(this);
                this.Doth(this, e);
                owner.DoRoiClick(this, e);
            }
        }

        #endregion
    }
}
