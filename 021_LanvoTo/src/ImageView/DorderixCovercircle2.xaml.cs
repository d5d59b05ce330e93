/*
 * Implements an interactive ring-sector region over an image view. Dependency properties hold the
 * center, the outer and inner radius, the start and end angles and the sweep direction, and each
 * change callback recomputes the arc points, handle positions, size and Canvas placement that
 * depend on it. View-space values are mirrored into the T-prefixed properties in image units
 * through owner.Radio, and changes to those flow back the same way. A drag starts on mouse down
 * through Doth, is driven by the grandparent's MouseMove, which branches on the grabbed element's
 * name, and ends on mouse up, which raises OnTheSizeChange only if a parameter changed. Static
 * members separately run a rubber-band circle tool on one image view at a time; it adds a new
 * parameter object when the mouse is released after moving.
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
    public partial class DorderixCoverCircle2 : DorderixROIBase, RectangleRoi, IDisposable, INotifyPropertyChanged
    {

        #region InotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for bindings. Several getters and dependency-property callbacks
        /// use it to refresh derived values that are plain properties, such as the arrow points and
        /// angles.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Undoes the setup: DeInit drops the scale hooks and cursors, the parent MouseMove handler
        /// added in UserControl_Loaded is removed, and an open context menu on PathFillColor is
        /// closed.
        /// </summary>
        public void Dispose()
        {
            this.DeInit();
            if (parent != null)
            {
                // Removing a freshly built delegate works because delegates compare equal by
                // target and method.
                parent.MouseMove -= new MouseEventHandler(zparent_MouseMove);
            }
            if (PathFillColor.ContextMenu != null)
            {
                PathFillColor.ContextMenu.IsOpen = false;
            }
        }
        #region 变换圆属性
        /// <summary>
        /// When true, a rec2 drag cannot push the inner radius past the outer one, and a rec1 drag
        /// across the chord swaps the end points instead of reversing ClockWise.
        /// </summary>
        public bool IsRadiusLimit
        {
            get;
            set;
        }

        /// <summary>
        /// Handles registered in the constructor; Init and DeInit walk this list to add and remove
        /// each handle's OnScaleChange on owner.
        /// </summary>
        private List<Control> childControlList = new List<Control>();
        #endregion
        //图像显示区域
        public static DorderixImageView Owner { get; set; }

        /// <summary>
        /// Cap on the radius in image units; the drag handlers multiply it by owner.Radio and
        /// ignore any move that would reach it.
        /// </summary>
        public const double MaxRadius = 10000;
        /// <summary>
        /// zparent_MouseMove matches this value to decide which geometry a drag changes.
        /// </summary>
        private string curType = ""; //鼠标按下时，被点击的控件的类型
        /// <summary>
        /// Used only to clear IsPressed on mouse up; it is null when the pressed element is not an
        /// IArea.
        /// </summary>
        private IArea curControl = null; //鼠标按下时，被点击的控件
      
        #region 当前映射视图的缩放比
        /// <summary>
        /// Reciprocal of the total view zoom, refreshed by OnScaleChange. Multiplying a
        /// screen-pixel tolerance by it gives view units, so the snap thresholds in the rec2 drag
        /// and in DealAngleAfter stay the same size on screen at any zoom.
        /// </summary>
        private double Scale = 1;
        #endregion

        #region 移动箭头的角度 与 箭头的位置

        /// <summary>
        /// Backing value for RadiusArrowAngle, written through its setter by
        /// ChangeRadiusArrowAngle.
        /// </summary>
        private double _RadiusArrowAngle = 0;
        /// <summary>
        /// Rotation shared by the change handlers. Every use sets CenterX, CenterY and Angle before
        /// Transform, so no state carries over between uses.
        /// </summary>
        private RotateTransform tlt = new RotateTransform();
        /// <summary>
        /// Ring width (Radius - MinRadius), captured by Doth at drag start. The arc-reshaping drags
        /// keep it by setting MinRadius to Radius - Distance, floored at 0.
        /// </summary>
        double Distance = 0;

        #endregion

        #region 画圈子
        /// <summary>
        /// Outline of the circle drawing tool. It is static, so only one drawing can be in progress
        /// across all instances, and it is null outside the span from InitSubstitute to teardown.
        /// </summary>
        public static Path substitute;
        /// <summary>
        /// Geometry of substitute; its center stays at the press point and its radii follow the
        /// cursor.
        /// </summary>
        static EllipseGeometry ellipseGeometry;
        /// <summary>
        /// Press position in SourceImage coordinates where the drawing started.
        /// </summary>
        private static System.Windows.Point MouseDownPoint { get; set; }
        /// <summary>
        /// Set by the first drawing mouse move; mouse up adds an ROI only when this is true, so a
        /// click without a drag creates nothing.
        /// </summary>
        private static bool IsMoved { get; set; }

        //用于通知其它的用户控件，在自身被改变后，调用该用户控件的提供的回调方法
        public delegate void SizeChange(object Param);
        /// <summary>
        /// Invoked by DoCallBack with DataContext after a drag that changed a parameter.
        /// </summary>
        public SizeChange OnTheSizeChange;
        #endregion


        /// <summary>
        /// Source bitmap for the hover cursors; it is loaded once here and rotated per angle in
        /// Child_MouseMove.
        /// </summary>
        System.Drawing.Bitmap image;

        public DorderixCoverCircle2()
        {
            InitializeComponent();

            var stream = this.GetType().Assembly.GetManifestResourceStream(@"VM.PcUI.Resources.鼠标双向箭头.png");
            // A GDI+ image built from a stream needs that stream for as long as the image lives.
            // Copying it into a new Bitmap detaches it, so the stream can be disposed right after.
            using (var loaded = System.Drawing.Image.FromStream(stream))
            {
                image = new System.Drawing.Bitmap(loaded);
            }
            stream.Dispose();


            // Only rec1, rec2, moveRec1 and moveRec2 get the hover handler that swaps in rotated
            // cursors; every listed handle still follows scale changes.
            childControlList.Add(startAngle);
            childControlList.Add(endAngle);
            childControlList.Add(rec1);
            rec1.MouseMove += Child_MouseMove;
            childControlList.Add(rec2);
            rec2.MouseMove += Child_MouseMove;
            childControlList.Add(startArrow);
            childControlList.Add(endArrow);
            childControlList.Add(radiusArrow);
            childControlList.Add(minRadiusArrow);
            childControlList.Add(moveRec1);
            moveRec1.MouseMove += Child_MouseMove;
            childControlList.Add(moveRec2);
            moveRec2.MouseMove += Child_MouseMove;

            // Each handle reports presses and drags back to this control through Container.
            foreach (IArea child in childControlList)
            {
                child.Container = this;
            }
        }

        /// <summary>
        /// Must run after owner is assigned. With no owner it does nothing, and then neither the
        /// handles nor the stroke thickness follow zoom changes.
        /// </summary>
        public void Init()
        {
            if (owner == null)
            {
                return;
            }
            foreach (IArea child in childControlList)
            {
                owner.OnScaleChange += child.OnScaleChange;
            }
            owner.OnScaleChange += OnScaleChange;
        }
        /// <summary>
        /// Reverses Init and frees the cursors built by Child_MouseMove. It also ends any circle
        /// drawing in progress, which is static state shared by all instances.
        /// </summary>
        public void DeInit()
        {
            DoFinishSubstitute();

            if (moveRec1.Cursor != null)
            {
                moveRec1.Cursor.Dispose();
                moveRec1.Cursor = null;
            }
            if (moveRec2.Cursor != null)
            {
                moveRec2.Cursor.Dispose();
                moveRec2.Cursor = null;
            }
            if (owner != null)
            {
                foreach (IArea child in childControlList)
                {
                    owner.OnScaleChange -= child.OnScaleChange;
                }
                owner.OnScaleChange -= OnScaleChange;
            }


        }
        /// <summary>
        /// sender must be the view's ScaleTransform; Tag, when it is a double, is an extra zoom
        /// factor. Example: ScaleX 2 and Tag 1.5 give currentScale 1/3, so a stroke of 1/3 unit
        /// draws one screen pixel wide.
        /// </summary>
        public void OnScaleChange(object sender, object Tag)
        {
            double extraScale = 1.0;
            if (Tag is double)
            {
                extraScale = (double)Tag;
            }
            double currentScale = 1 / ((sender as ScaleTransform).ScaleX * extraScale);
            this.Scale = currentScale;
            PathFillColor.StrokeThickness = currentScale;
            PathFillColor2.StrokeThickness = currentScale;
            bd.BorderThickness = new Thickness(currentScale);
            // Setting the margin to the negative of the border thickness keeps the border's inner
            // edge in place as the thickness changes.
            bd.Margin = new Thickness(-currentScale);
        }

        /// <summary>
        /// Direction in degrees of the start edge, from the inner start point to the outer one.
        /// Because Y grows downward, positive angles turn clockwise on screen. Example:
        /// MinStartPoint (140,100) and StartPoint (200,100) give 0.
        /// </summary>
        public double StartArrowAngle
        {
            get
            {
                //注意Y轴正向朝下
                return Math.Atan2(StartPoint.Y - MinStartPoint.Y, StartPoint.X - MinStartPoint.X) * 180.0 / Math.PI;
            }
        }

        public double EndArrowAngle
        {
            get
            {
                //注意Y轴正向朝下
                return Math.Atan2(EndPoint.Y - MinEndPoint.Y, EndPoint.X - MinEndPoint.X) * 180.0 / Math.PI;
            }
        }

        /// <summary>
        /// Midpoint of the start edge between the two arcs. Reading it also raises StartArrowAngle,
        /// so a binding refreshes the arrow's rotation together with its position.
        /// </summary>
        public Point StartArrowPoint
        {
            get
            {
                NotifyPropertyChanged("StartArrowAngle");
                return new Point((StartPoint.X + MinStartPoint.X) / 2, (StartPoint.Y + MinStartPoint.Y) / 2);
            }
        }

        /// <summary>
        /// Same as StartArrowPoint, but for the end edge and EndArrowAngle.
        /// </summary>
        public Point EndArrowPoint
        {
            get
            {
                NotifyPropertyChanged("EndArrowAngle");
                return new Point((EndPoint.X + MinEndPoint.X) / 2, (EndPoint.Y + MinEndPoint.Y) / 2);
            }
        }

        /// <summary>
        /// The setter also raises both radius arrow points, because their getters derive their
        /// rotation from this value.
        /// </summary>
        public double RadiusArrowAngle
        {
            get
            {
                return _RadiusArrowAngle;
            }
            set
            {
                if (_RadiusArrowAngle != value)
                {
                    _RadiusArrowAngle = value;
                    this.NotifyPropertyChanged("RadiusArrowPoint");
                    this.NotifyPropertyChanged("MinRadiusArrowPoint");
                    this.NotifyPropertyChanged("RadiusArrowAngle");
                }
            }
        }

        /// <summary>
        /// Rotates StartPoint about the local center by two thirds of the sweep; subtracting
        /// StartAngle + 90 removes the offsets that ChangeRadiusArrowAngle adds. Example:
        /// clockwise, StartAngle 0 and EndAngle 90 give sweep 90, RadiusArrowAngle 150 and rotation
        /// 60, so the arrow sits at 60 degrees. Counterclockwise, the computed angle is also
        /// positive and the inverse transform turns it the other way.
        /// </summary>
        public Point RadiusArrowPoint
        {
            get
            {
                RotateTransform tlt2 = new RotateTransform();
                tlt2.CenterX = Radius;
                tlt2.CenterY = Radius;
                tlt2.Angle = (ClockWise == SweepDirection.Clockwise) ? (_RadiusArrowAngle - StartAngle - 90) : (StartAngle - _RadiusArrowAngle - 90);
                return (ClockWise == SweepDirection.Clockwise) ? tlt2.Transform(StartPoint) : tlt2.Inverse.Transform(StartPoint);
            }
        }

        /// <summary>
        /// Same rotation applied to MinStartPoint, so the inner arrow lies on the same radial line
        /// as the outer one.
        /// </summary>
        public Point MinRadiusArrowPoint
        {
            get
            {
                RotateTransform tlt2 = new RotateTransform();
                tlt2.CenterX = Radius;
                tlt2.CenterY = Radius;
                tlt2.Angle = (ClockWise == SweepDirection.Clockwise) ? (_RadiusArrowAngle - StartAngle - 90) : (StartAngle - _RadiusArrowAngle - 90);
                return (ClockWise == SweepDirection.Clockwise) ? tlt2.Transform(MinStartPoint) : tlt2.Inverse.Transform(MinStartPoint);
            }
        }

        /// <summary>
        /// Static twin of OnScaleChange for the drawing outline. It is subscribed only while a
        /// drawing is in progress, because it writes to substitute.
        /// </summary>
        public static void OnScaleChangeSubstitute(object sender, object Tag)
        {
            double extraScale = 1.0;
            if (Tag is double)
            {
                extraScale = (double)Tag;
            }
            double currentScale = 1 / ((sender as ScaleTransform).ScaleX * extraScale);
            substitute.StrokeThickness = currentScale;
        }

        /// <summary>
        /// 顺、逆时针转动方向属性
        /// </summary>
        public SweepDirection ClockWise
        {
            get { return (SweepDirection)GetValue(ClockWiseProperty); }
            set { SetValue(ClockWiseProperty, value); }
        }
        /// <summary>
        /// Defaults to Clockwise; a change raises DeClockWise so that bindings to the opposite
        /// direction update.
        /// </summary>
        public static readonly DependencyProperty ClockWiseProperty = DependencyProperty.Register("ClockWise", typeof(SweepDirection), typeof(DorderixCoverCircle2), new PropertyMetadata(SweepDirection.Clockwise, OnClockWiseChange));
        private static void OnClockWiseChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle2).NotifyPropertyChanged("DeClockWise");
        }

        /// <summary>
        /// 顺、逆时针转动方向属性
        /// </summary>
        public SweepDirection DeClockWise
        {
            // Computed from ClockWise on every read and always its opposite.
            get { return (ClockWise == SweepDirection.Clockwise) ? SweepDirection.Counterclockwise : SweepDirection.Clockwise; }
        }

        /// <summary>
        /// 圆内角结束点坐标，用于arc绘图图的第二个坐标点属性
        /// </summary>
        public Point MinEndPoint
        {
            get { return (Point)GetValue(MinEndPointProperty); }
            set { SetValue(MinEndPointProperty, value); }
        }
        /// <summary>
        /// Inner end point in local coordinates, set whenever the radii or EndAngle change; a
        /// change moves the end arrow.
        /// </summary>
        public static readonly DependencyProperty MinEndPointProperty =
            DependencyProperty.Register("MinEndPoint", typeof(Point), typeof(DorderixCoverCircle2), new PropertyMetadata(new Point(0, 0), OnMinEndPointChange));
        private static void OnMinEndPointChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle2).NotifyPropertyChanged("EndArrowPoint");
        }

        /// <summary>
        /// 圆心相对点坐标，以左上角为原点
        /// </summary>
        public Point MyCenterPoint
        {
            get { return (Point)GetValue(MyCenterPointProperty); }
            set { SetValue(MyCenterPointProperty, value); }
        }
        /// <summary>
        /// Set by OnChangRadius to (Radius, Radius), the center in this control's own coordinates.
        /// </summary>
        public static readonly DependencyProperty MyCenterPointProperty =
            DependencyProperty.Register("MyCenterPoint", typeof(Point), typeof(DorderixCoverCircle2), new PropertyMetadata(new Point(0, 0)));

        /// <summary>
        /// 圆内角起始点坐标，用于arc绘图图的第一个坐标点属性
        /// </summary>
        public Point MinStartPoint
        {
            get { return (Point)GetValue(MinStartPointProperty); }
            set { SetValue(MinStartPointProperty, value); }
        }
        public static readonly DependencyProperty MinStartPointProperty =
            DependencyProperty.Register("MinStartPoint", typeof(Point), typeof(DorderixCoverCircle2), new PropertyMetadata(new Point(0, 0), OnMinStartPointChange));
        /// <summary>
        /// A new inner start point moves both the start arrow and the inner radius arrow.
        /// </summary>
        private static void OnMinStartPointChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle2).NotifyPropertyChanged("StartArrowPoint");
            (d as DorderixCoverCircle2).NotifyPropertyChanged("MinRadiusArrowPoint");
        }

        /// <summary>
        /// 获取战术给界面的内半径
        /// </summary>
        public double TMinRadius
        {
            get { return (double)GetValue(TMinRadiusProperty); }
            set { SetValue(TMinRadiusProperty, value); }
        }

        /// <summary>
        /// Inner radius in image units; -1 means unset. Its callback scales it by owner.Radio into
        /// MinRadius, whose handler writes MinRadius / Radio back. The round trip stops because a
        /// dependency property calls back only when its value changes. owner must be set before
        /// this is assigned.
        /// </summary>
        public static readonly DependencyProperty TMinRadiusProperty =
            DependencyProperty.Register("TMinRadius", typeof(double), typeof(DorderixCoverCircle2), new PropertyMetadata(-1.0, OnTMinRadiusChanged));
        private static void OnTMinRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle2).IsParamChanged = true;
            (d as DorderixCoverCircle2).MinRadius = (double)e.NewValue * (d as DorderixCoverCircle2).owner.Radio;
        }

        /// <summary>
        /// 圆内半径属性
        /// </summary>
        public double MinRadius
        {
            get { return (double)GetValue(MinRadiusProperty); }
            set { SetValue(MinRadiusProperty, value); }
        }
        /// <summary>
        /// Inner radius in view units, the same space as Radius and CenterPoint.
        /// </summary>
        public static readonly DependencyProperty MinRadiusProperty =
            DependencyProperty.Register("MinRadius", typeof(double), typeof(DorderixCoverCircle2), new PropertyMetadata(-1.0, OnMinRadiusChanged));
        private static void OnMinRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle2).OnChangMinRadius();
        }
        /// <summary>
        /// Recomputes everything that depends on the inner radius: the inner start and end points
        /// first, then the moveRec and rec2 handles, which read those points.
        /// </summary>
        private void OnChangMinRadius()
        {
            //更新与战术交互的参数
            TMinRadius = MinRadius / owner.Radio;
            //更新内半径属性
            //修改相对于父控件的位置属性
            this.MinSize = new Size(this.MinRadius, this.MinRadius);

            //修改相对于圆中心的位置属性
            tlt.CenterX = this.Radius;
            tlt.CenterY = this.Radius;
            tlt.Angle = StartAngle;
            // Takes the point MinRadius to the right of the local center (Radius, Radius) and
            // rotates it by the angle. Example: Radius 100, MinRadius 40 and StartAngle 90 turn
            // (140,100) into (100,140), straight below the center.
            MinStartPoint = tlt.Transform(new Point(this.MinRadius + this.Radius, this.Radius));
            tlt.Angle = EndAngle;
            MinEndPoint = tlt.Transform(new Point(this.MinRadius + this.Radius, this.Radius));

            //修改了内圈大小，修改moveRec1，moveRec2的相对位置
            Relocation_moveRec();
            Relocation_Rec2();
            NotifyPropertyChanged("MinRadiusArrowPoint");
        }

        /// <summary>
        /// 根据内半径大小，修改rec2的位置属性
        /// </summary>
        private void Relocation_Rec2()
        {
            // Sweep from start to end in the current direction. AngleBetween gives a signed value
            // in (-180, 180], so a negative result gets 360 added, and equal angles mean a full
            // ring of 360. Example: clockwise, StartAngle 0 and EndAngle 270 give AngleBetween
            // -90, corrected to 270.
            Vector v1 = new Vector(this.StartPoint.X - this.Radius, this.StartPoint.Y - this.Radius);
            Vector v2 = new Vector(this.EndPoint.X - this.Radius, this.EndPoint.Y - this.Radius);
            double del = (ClockWise == SweepDirection.Clockwise) ? Vector.AngleBetween(v1, v2) : Vector.AngleBetween(v2, v1);
            if (del < 0)
            {
                del += 360;
            }
            if (this.StartAngle == this.EndAngle)
            {
                del = 360;
            }

            // Rotating MinStartPoint by half the sweep places rec2 at the middle of the inner arc;
            // counterclockwise it turns the other way.
            RotateTransform tlt2 = new RotateTransform();
            tlt2.CenterX = Radius;
            tlt2.CenterY = Radius;
            tlt2.Angle = (ClockWise == SweepDirection.Clockwise) ? (del) / 2 : (-del) / 2;
            Point p = tlt2.Transform(MinStartPoint);
            rec2.X = p.X;
            rec2.Y = p.Y;
        }

        /// <summary>
        /// 呈现给外界的最小范围的尺寸属性，
        /// </summary>
        public Size MinSize
        {
            // Set to (MinRadius, MinRadius) by OnChangMinRadius for outside readers.
            get { return (Size)GetValue(MinSizeProperty); }
            set { SetValue(MinSizeProperty, value); }
        }
        public static readonly DependencyProperty MinSizeProperty =
            DependencyProperty.Register("MinSize", typeof(Size), typeof(DorderixCoverCircle2), new PropertyMetadata(new Size(0, 0)));

        /// <summary>
        /// 呈现给外界的最大范围的尺寸属性，
        /// </summary>
        public Size MaxSize
        {
            // Set to (Radius, Radius) by OnChangRadius for outside readers.
            get { return (Size)GetValue(MaxSizeProperty); }
            set { SetValue(MaxSizeProperty, value); }
        }
        public static readonly DependencyProperty MaxSizeProperty =
            DependencyProperty.Register("MaxSize", typeof(Size), typeof(DorderixCoverCircle2), new PropertyMetadata(new Size(0, 0)));
        /// <summary>
        /// Arc绘图的第三个属性，表示是劣弧还是优弧
        /// </summary>
        public bool IsLargeArc
        {
            // Written by ChangeLargeArc whenever an angle changes.
            get { return (bool)GetValue(IsLargeArcProperty); }
            set { SetValue(IsLargeArcProperty, value); }
        }
        public static readonly DependencyProperty IsLargeArcProperty =
            DependencyProperty.Register("IsLargeArc", typeof(bool), typeof(DorderixCoverCircle2),
            new PropertyMetadata(false, OnIsLargeArcChanged));
        private static void OnIsLargeArcChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle2).OnChangedIsLargeArc();
        }
        private void OnChangedIsLargeArc()
        {


        }

        /// <summary>
        /// 圆内角起始的坐标点属性，用于arc绘图图的第一个坐标点属性
        /// </summary>
        public Point StartPoint
        {
            // Outer start point in local coordinates; OnChangRadius and OnChangStartAngle replace
            // the default with the point at StartAngle on the outer circle.
            get { return (Point)GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }
        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register("StartPoint", typeof(Point), typeof(DorderixCoverCircle2),
            new PropertyMetadata(new Point(100, 0), OnStartPointChanged));
        private static void OnStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle2).OnChangedStartPoint();
        }
        /// <summary>
        /// Runs whenever Radius or StartAngle moves the outer start point, so the arrows follow
        /// both.
        /// </summary>
        private void OnChangedStartPoint()
        {
            NotifyPropertyChanged("StartArrowPoint"); //起始箭头更新位置
            this.ChangeRadiusArrowAngle();  //半径变化箭头更新角度

        }

        /// <summary>
        /// Uses the same sweep as Relocation_Rec2 and stores two thirds of it plus StartAngle and a
        /// 90-degree offset. RadiusArrowPoint and MinRadiusArrowPoint subtract those offsets again.
        /// </summary>
        private void ChangeRadiusArrowAngle()
        {
            Vector v1 = new Vector(this.StartPoint.X - this.Radius, this.StartPoint.Y - this.Radius);
            Vector v2 = new Vector(this.EndPoint.X - this.Radius, this.EndPoint.Y - this.Radius);
            double del = (ClockWise == SweepDirection.Clockwise) ? Vector.AngleBetween(v1, v2) : Vector.AngleBetween(v2, v1);
            if (del < 0)
            {
                del += 360;
            }
            if (this.StartAngle == this.EndAngle)
            {
                del = 360;
            }
            // Example: counterclockwise with StartAngle 0 and sweep 90 gives 0 - 60 - 90 = -150.
            this.RadiusArrowAngle = (ClockWise == SweepDirection.Clockwise) ?
                del * 2 / 3 + StartAngle + 90 : StartAngle - del * 2 / 3 - 90;
        }

        /// <summary>
        /// 圆内角结束的坐标点属性，用于arc绘图图的第二个坐标点属性
        /// </summary>
        public Point EndPoint
        {
            get { return (Point)GetValue(EndPointProperty); }
            set { SetValue(EndPointProperty, value); }
        }
        public static readonly DependencyProperty EndPointProperty =
            DependencyProperty.Register("EndPoint", typeof(Point), typeof(DorderixCoverCircle2),
            new PropertyMetadata(new Point(100, 0), OnEndPointChanged));
        private static void OnEndPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle2).OnChangedEndPoint();
        }
        /// <summary>
        /// Counterpart of OnChangedStartPoint for the end side.
        /// </summary>
        private void OnChangedEndPoint()
        {
            NotifyPropertyChanged("EndArrowPoint"); //结束箭头更新位置
            this.ChangeRadiusArrowAngle();  //半径变化箭头更新角度
        }

        /// <summary>
        /// 圆内角起始角属性
        /// </summary>
        public double StartAngle
        {
            // Degrees measured clockwise on screen from the +X axis around the center. The rec1,
            // startAngle and endAngle drags set it from Math.Atan2, in (-180, 180].
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }
        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(DorderixCoverCircle2),
            new PropertyMetadata(0d, OnStartAngleChanged));
        /// <summary>
        /// Any angle change marks the parameters as changed, so mouse up raises OnTheSizeChange.
        /// </summary>
        private static void OnStartAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle2).IsParamChanged = true;
            (d as DorderixCoverCircle2).OnChangStartAngle();
        }

        /// <summary>
        /// StartPoint and MinStartPoint are updated before Relocation_Rec12, because that method
        /// reads them.
        /// </summary>
        private void OnChangStartAngle()
        {
            // Equal angles mean a full ring, so PathFillColor2 is shown only in that case.
            if (this.StartAngle == this.EndAngle)
            {
                this.PathFillColor2.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.PathFillColor2.Visibility = System.Windows.Visibility.Hidden;
            }

            //更新相对于圆心的坐标点
            tlt.CenterX = this.Radius;
            tlt.CenterY = this.Radius;
            tlt.Angle = StartAngle;
            StartPoint = tlt.Transform(new Point(2 * this.Radius, this.Radius));
            MinStartPoint = tlt.Transform(new Point(this.MinRadius + this.Radius, this.Radius));

            // The startAngle handle sits on the outer circle. With Width equal to 2 * Radius this
            // is the same point as StartPoint, computed about the control's middle.
            tlt.CenterX = this.Width / 2;
            tlt.CenterY = this.Height / 2;
            Point p = tlt.Transform(new Point(this.Width, this.Height * 0.5));

            startAngle.X = p.X;
            startAngle.Y = p.Y;

            //改变了起始角度，修改moveRec1，moveRec2的相对位置
            Relocation_moveRec();
            ChangeLargeArc();
            Relocation_Rec12();
        }

        /// <summary>
        /// 根据角度变化，修改rec1,rec2相对于一条直径线是对称的位置属性
        /// </summary>
        private void Relocation_Rec12()
        {
            // Same half-sweep rotation as Relocation_Rec2, applied to both radii: rec1 lands at
            // the middle of the outer arc and rec2 at the middle of the inner arc. The startAngle
            // and endAngle drags rely on rec1 being there.
            Vector v1 = new Vector(this.StartPoint.X - this.Radius, this.StartPoint.Y - this.Radius);
            Vector v2 = new Vector(this.EndPoint.X - this.Radius, this.EndPoint.Y - this.Radius);
            double del = (ClockWise == SweepDirection.Clockwise) ? Vector.AngleBetween(v1, v2) : Vector.AngleBetween(v2, v1);
            if (del < 0)
            {
                del += 360;
            }
            if (this.StartAngle == this.EndAngle)
            {
                del = 360;
            }

            RotateTransform tlt2 = new RotateTransform();
            tlt2.CenterX = Radius;
            tlt2.CenterY = Radius;
            tlt2.Angle = (ClockWise == SweepDirection.Clockwise) ? (del) / 2 : (-del) / 2;
            Point p = tlt2.Transform(StartPoint);
            rec1.X = p.X;
            rec1.Y = p.Y;
            p = tlt2.Transform(MinStartPoint);
            rec2.X = p.X;
            rec2.Y = p.Y;
        }

        /// <summary>
        /// 圆内角结束角属性
        /// </summary>
        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }
        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register("EndAngle", typeof(double), typeof(DorderixCoverCircle2),
            new PropertyMetadata(0d, OnEndAngleChanged));
        private static void OnEndAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle2).IsParamChanged = true;
            (d as DorderixCoverCircle2).OnChangEndAngle();
        }
        /// <summary>
        /// Mirror of OnChangStartAngle for EndAngle, EndPoint, MinEndPoint and the endAngle handle.
        /// </summary>
        private void OnChangEndAngle()
        {
            if (this.StartAngle == this.EndAngle)
            {
                this.PathFillColor2.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.PathFillColor2.Visibility = System.Windows.Visibility.Hidden;
            }

            //更新相对于圆心的坐标点
            tlt.CenterX = this.Radius;
            tlt.CenterY = this.Radius;
            tlt.Angle = EndAngle;
            EndPoint = tlt.Transform(new Point(2 * this.Radius, this.Radius));
            MinEndPoint = tlt.Transform(new Point(this.MinRadius + this.Radius, this.Radius));
            tlt.CenterX = this.Width / 2;
            tlt.CenterY = this.Height / 2;
            Point p = tlt.Transform(new Point(this.Width, this.Height * 0.5));

            endAngle.X = p.X;
            endAngle.Y = p.Y;

            //改变了结束角度，修改moveRec1，moveRec2的相对位置
            Relocation_moveRec();
            ChangeLargeArc();
            Relocation_Rec12();
        }

        /// <summary>
        /// Decides whether the sweep from StartAngle to EndAngle reaches 180 degrees. endDeltaAngle
        /// is minus EndAngle brought into [0, 360) and startDeltaAngle is StartAngle in [0, 360),
        /// so their sum mod 360 is the clockwise turn from EndAngle back to StartAngle.
        /// </summary>
        private void ChangeLargeArc()
        {
            double endDeltaAngle = (EndAngle <= 0) ? (-EndAngle) : (360 - EndAngle);

            double startDeltaAngle = (StartAngle < 0) ? (360 + StartAngle) : StartAngle;

            // A return turn of at most 180 means a forward sweep of at least 180, which is a large
            // arc. Example: StartAngle 0 with EndAngle 90 gives 270, a small arc; EndAngle -90
            // gives 90, a large arc; equal angles give 0 and count as large.
            bool isLargeArc = ((startDeltaAngle + endDeltaAngle) % 360 <= 180);

            if (ClockWise == SweepDirection.Counterclockwise)
            {
                isLargeArc = !isLargeArc;
            }
            this.IsLargeArc = isLargeArc;
        }

        /// <summary>
        /// 获取战术给界面的中心点
        /// </summary>
        public Point TCenterPoint
        {
            get { return (Point)GetValue(TCenterPointProperty); }
            set { SetValue(TCenterPointProperty, value); }
        }
        public static readonly DependencyProperty TCenterPointProperty =
            DependencyProperty.Register("TCenterPoint", typeof(Point), typeof(DorderixCoverCircle2), new PropertyMetadata(new Point(0, 0), OnTCenterPointChanged));
        private static void OnTCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle2).IsParamChanged = true;
            // Image-unit center to view units: add 0.5, then multiply by owner.Radio.
            // OnChangCenterPoint does the reverse. Example: (10,20) with Radio 2 gives CenterPoint
            // (21,41), and 21 / 2 - 0.5 gives back 10.
            Point val = (Point)e.NewValue;
            double radio = (d as DorderixCoverCircle2).owner.Radio;
            val.X = (val.X + 0.5) * radio;
            val.Y = (val.Y + 0.5) * radio;
            (d as DorderixCoverCircle2).CenterPoint = val;
        }


        /// <summary>
        /// 圆中心点，供外界调用的UI界面属性
        /// 内部控制圆中心点驱动该UI界面属性
        /// </summary>
        public Point CenterPoint
        {
            // Center in the coordinates of the Canvas this control is placed on, the same space
            // the drag handlers compute in.
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }
        public static readonly DependencyProperty CenterPointProperty =
            DependencyProperty.Register("CenterPoint", typeof(Point), typeof(DorderixCoverCircle2),
            new PropertyMetadata(new Point(0, 0), OnCenterPointChanged));
        private static void OnCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle2).OnChangCenterPoint();
        }
        /// <summary>
        /// Writes the image-unit center back, then places the top-left corner Radius up and to the
        /// left of the center. Infinite results are not written.
        /// </summary>
        private void OnChangCenterPoint()
        {
            //影像设置属性
            double radio = owner.Radio;
            TCenterPoint = new Point(this.CenterPoint.X / radio - 0.5, this.CenterPoint.Y / radio - 0.5);

            double tmp;
            tmp = this.CenterPoint.X - this.Radius;
            if (!double.IsInfinity(tmp))
            {
                this.SetValue(Canvas.LeftProperty, tmp);//设置该圆坐标以圆中点为基准
            }
            tmp = this.CenterPoint.Y - this.Radius;
            if (!double.IsInfinity(tmp))
            {
                this.SetValue(Canvas.TopProperty, tmp);//设置该圆坐标以圆中点为基准
            }
        }

        /// <summary>
        /// 获取战术给界面的半径
        /// </summary>
        public double TRadius
        {
            get { return (double)GetValue(TRadiusProperty); }
            set { SetValue(TRadiusProperty, value); }
        }

        /// <summary>
        /// Outer radius in image units. It stays in step with Radius through owner.Radio by the
        /// same round trip as TMinRadius, and owner must be set before it is assigned.
        /// </summary>
        public static readonly DependencyProperty TRadiusProperty =
            DependencyProperty.Register("TRadius", typeof(double), typeof(DorderixCoverCircle2), new PropertyMetadata(-1.0, OnTRadiusChanged));
        private static void OnTRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle2).IsParamChanged = true;
            (d as DorderixCoverCircle2).Radius = (double)e.NewValue * (d as DorderixCoverCircle2).owner.Radio;
        }
        /// <summary>
        /// Outer radius in view units; the control is a square with side 2 * Radius.
        /// </summary>
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(DorderixCoverCircle2),
            new PropertyMetadata(-1.0, OnRadiusChanged));
        private static void OnRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle2).OnChangRadius((double)e.OldValue);
        }
        /// <summary>
        /// Recomputes everything that depends on the outer radius. Only the inner points, handle
        /// positions and arrows change; the angles and the center stay the same.
        /// </summary>
        private void OnChangRadius(double oldRadius)
        {
            //更改图像视图的界面参数值
            TRadius = Radius / owner.Radio;
            //更改自身的大小属性
            this.Width = 2 * this.Radius;
            this.Height = 2 * this.Radius;
            //相对左上角的绝对坐标 
            MyCenterPoint = new Point(Radius, Radius);
            //以下均是以圆中心为相对坐标的变化

            tlt.CenterX = this.Radius;
            tlt.CenterY = this.Radius;

            tlt.Angle = StartAngle;
            // The outer points are rebuilt for the new radius with the unchanged angles.
            StartPoint = tlt.Transform(new Point(2 * this.Radius, this.Radius));
            tlt.Angle = EndAngle;
            EndPoint = tlt.Transform(new Point(2 * this.Radius, this.Radius));

            MaxSize = new Size(this.Radius, this.Radius);

            // The top-left corner depends on the radius when the center stays put. Example:
            // CenterPoint (300,200) with Radius 50 gives Left 250 and Top 150.
            double tmp;
            tmp = this.CenterPoint.X - this.Radius;
            if (!double.IsInfinity(tmp))
            {
                this.SetValue(Canvas.LeftProperty, tmp);//设置该圆坐标以圆中点为基准
            }
            tmp = this.CenterPoint.Y - this.Radius;
            if (!double.IsInfinity(tmp))
            {
                this.SetValue(Canvas.TopProperty, tmp);//设置该圆坐标以圆中点为基准
            }

            // Inner points move too, because their rotation center (Radius, Radius) has shifted.
            tlt.Angle = StartAngle;
            MinStartPoint = tlt.Transform(new Point(this.MinRadius + this.Radius, this.Radius));
            tlt.Angle = EndAngle;
            MinEndPoint = tlt.Transform(new Point(this.MinRadius + this.Radius, this.Radius));


            // Handle placement about the control's middle, as in OnChangStartAngle and
            // OnChangEndAngle.
            tlt.Angle = EndAngle;
            tlt.CenterX = this.Width / 2;
            tlt.CenterY = this.Height / 2;
            Point p = tlt.Transform(new Point(this.Width, this.Height * 0.5));

            endAngle.X = p.X;
            endAngle.Y = p.Y;

            tlt.Angle = StartAngle;
            p = tlt.Transform(new Point(this.Width, this.Height * 0.5));

            startAngle.X = p.X;
            startAngle.Y = p.Y;

            //改变了圆的大小，修改moveRec1，moveRec2,rec1,rec2的相对位置
            Relocation_moveRec();
            Relocation_Rec12();
            this.NotifyPropertyChanged("MinRadiusArrowPoint");
            this.NotifyPropertyChanged("RadiusArrowPoint");
        }
        /// <summary>
        /// 根据角度变化、内外半径变化，修改moveRec1,moveRec2相对于一条直径线是对称的位置属性
        /// </summary>
        private void Relocation_moveRec()
        {
            // Places moveRec1 on the start edge and moveRec2 on the end edge. Each sits halfway
            // between the two radii and is shifted sideways by half its height so that it lies
            // along its edge on the sector's side.
            RotateTransform tlt2 = new RotateTransform();
            tlt2.CenterX = this.Width / 2;
            tlt2.CenterY = this.Height / 2;
            tlt2.Angle = StartAngle;
            // minRadius and distance keep the midpoint correct when the inner radius exceeds the
            // outer one. Example: Radius 100 and MinRadius 40 give minRadius 40 and distance 60,
            // so both handles sit 70 from the center.
            double distance = Math.Abs(this.Radius - this.MinRadius);
            double minRadius = (this.Radius < this.MinRadius) ? this.Radius : this.MinRadius;
            double del = (ClockWise == SweepDirection.Clockwise) ? 1 : -1; //确定上下位置是否颠倒
            // When the direction changes, the two handles' VerticalAlignment values are swapped
            // along with the sign of the sideways shift.
            if (del < 0)
            {
                if (this.moveRec1.VerticalAlignment == System.Windows.VerticalAlignment.Top)
                {
                    moveRec1.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                    moveRec2.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                }
            }
            else
            {
                if (this.moveRec1.VerticalAlignment == System.Windows.VerticalAlignment.Bottom)
                {
                    moveRec1.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    moveRec2.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                }
            }

            Point p = tlt2.Transform(new Point(minRadius + this.Width / 2 + distance / 2, this.Height * 0.5 + (del) * moveRec1.Height / 2));
            this.moveRec1.X = p.X;
            this.moveRec1.Y = p.Y;
            this.moveRec1.Angle = StartAngle;
            tlt2.Angle = EndAngle;
            p = tlt2.Transform(new Point(minRadius + this.Width / 2 + distance / 2, this.Height * 0.5 - (del) * moveRec2.Height / 2));
            this.moveRec2.X = p.X;
            this.moveRec2.Y = p.Y;
            this.moveRec2.Angle = EndAngle;

        }


        #region 绘制圆
        public static void OnDrawROISubstitute_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Does nothing unless a drawing is in progress on a view that has an image source.
            if (Owner == null)
            {
                return;
            }
            if (Owner.SourceImage.Source == null)
            {
                return;
            }
            if (IsMoved == false)
                IsMoved = true;
            Point p = e.GetPosition(Owner.SourceImage);
            // Clamps the cursor to the image: X by Width and Y by ActualHeight.
            if (p.X < 0) p.X = 0;
            if (p.Y < 0) p.Y = 0;
            if (p.X > Owner.SourceImage.Width) p.X = Owner.SourceImage.Width;
            if (p.Y > Owner.SourceImage.ActualHeight) p.Y = Owner.SourceImage.ActualHeight;

            double minX = 0d;
            double minY = 0d;
            //描绘方向是左上右下，描绘完成后矩形区域的左上角是位置属性值
            if (p.X < MouseDownPoint.X)
            {
                minX = p.X;
            }
            else
            {
                minX = MouseDownPoint.X;
            }
            if (p.Y < MouseDownPoint.Y)
            {
                minY = p.Y;
            }
            else
            {
                minY = MouseDownPoint.Y;
            }

            // The circle stays centered on the press point, and its radius is the distance from
            // the press to the cursor. Example: press (10,10) and cursor (13,14) give r = 5.
            ellipseGeometry.Center = MouseDownPoint;
            double r = Math.Sqrt(Math.Pow(p.X - MouseDownPoint.X, 2) + Math.Pow(p.Y - MouseDownPoint.Y, 2));
            ellipseGeometry.RadiusX = r;
            ellipseGeometry.RadiusY = r;
        }
        /// <summary>
        /// Ends the drawing; only after movement does it add an ROI in image units. The center uses
        /// / Radio - 0.5, as OnChangCenterPoint does, the radius uses / Radio, and the inner radius
        /// is 0.
        /// </summary>
        public static void OnDrawROISubstitute_MouseUp(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (Owner == null)
            {
                return;
            }
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnScaleChange -= OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseUpChange -= OnDrawROISubstitute_MouseUp;
            Owner.OnDrawRoi_MouseMoveChange -= OnDrawROISubstitute_MouseMove;
            if (IsMoved == true)
            {
                // Reuses a parameter object that Owner supplies for this ROI type, or creates a
                // new one when none is given.
                DorderixCoverCircleRoiParameter2 roipara = Owner.DoGetExtendROIParam(RoiUIType.DorderixCoverCircleRoi2) as DorderixCoverCircleRoiParameter2;
                if (roipara == null)
                {
                    roipara = new DorderixCoverCircleRoiParameter2();
                }
                Point p = ellipseGeometry.Center;
                p.X = p.X / Owner.Radio - 0.5;
                p.Y = p.Y / Owner.Radio - 0.5;
                roipara.CenterPoint = p;
                roipara.Radius = ellipseGeometry.RadiusX / Owner.Radio;
                roipara.MinRadius = 0;
                Owner.RoiList.Add(roipara);
            }
            // Clearing the static fields makes later drawing events and DoFinishSubstitute return
            // early until InitSubstitute runs again.
            Owner = null;
            substitute = null;
            ellipseGeometry = null;
        }

        /// <summary>
        /// Cancels a drawing with the same teardown as mouse up but adds no ROI; it returns at once
        /// when no drawing is in progress.
        /// </summary>
        public static void DoFinishSubstitute()
        {
            if (Owner == null)
            {
                return;
            }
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
        /// Starts the circle tool on view at the press point. Mouse up or DoFinishSubstitute later
        /// removes these handlers and the outline.
        /// </summary>
        public static void InitSubstitute(DorderixImageView view,System.Windows.Point mouseDownPoint)
        {
            Owner = view;
            Owner.OnScaleChange += OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseMoveChange += OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_MouseUpChange += OnDrawROISubstitute_MouseUp;
            MouseDownPoint = mouseDownPoint;
            substitute = new Path();
            ellipseGeometry = new EllipseGeometry();
            substitute.Data = ellipseGeometry;
            substitute.Stroke = SubstituteBrush;
            // The stroke is the reciprocal of the current zoom, so it draws one screen pixel wide
            // from the start, before any scale change arrives.
            substitute.StrokeThickness = 1 / (Owner.sfr.ScaleX * Owner.ViewScale);
            IsMoved = false;
            Owner.AddROIChild(substitute);
        }
        #endregion
        /// <summary>
        /// Begins a drag on the pressed element. Its Name selects the branch in zparent_MouseMove,
        /// and Distance fixes the ring width for drags that reshape the arc. With capture, move
        /// events still bubble from this control to the parent handler that drives the drag.
        /// </summary>
        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
            IsParamChanged = false;
            this.isDragging = true;
            this.curType = rectangleArea.Name;
            this.curControl = rectangleArea as IArea;
            Distance = Radius - MinRadius;
            this.CaptureMouse();
        }

        private const UInt32 Cursor_width = 20;
        private const UInt32 Cursor_height = 20;
        /// <summary>
        /// Hooks MouseMove on the grandparent in the visual tree, once, since parent stays set
        /// afterwards; drags are driven from that handler, and Dispose removes it.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            //修改最大最小范围属性

            this.NotifyPropertyChanged("IsRadiusLimit");

            if (parent == null)
            {
                parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                parent.MouseMove += new MouseEventHandler(zparent_MouseMove);
            }
        }

        /// <summary>
        /// On hover over a handle, builds a cursor from image rotated toward the handle's
        /// direction. The angle used is cached in Tag, so a new cursor is made only when it
        /// differs, and the old cursor is disposed first.
        /// </summary>
        private void Child_MouseMove(object sender, MouseEventArgs e)
        {
            switch ((sender as FrameworkElement).Name)
            {
                case "moveRec1":
                    if (this.moveRec1.Tag==null||(double)this.moveRec1.Tag != this.StartAngle)
                    {
                        this.moveRec1.Tag = this.StartAngle;
                        // Rotation by StartAngle + 90 degrees, truncated to int; moveRec2 uses
                        // EndAngle + 90 the same way.
                        System.Drawing.Bitmap bmp = GetRotateImage(image,(int)this.StartAngle+90);
                        if (this.moveRec1.Cursor != null) this.moveRec1.Cursor.Dispose();
                        this.moveRec1.Cursor = BitmapCursor.CreateBmpCursor(bmp);
                    }
                    break;
                case "moveRec2":
                    if (this.moveRec2.Tag == null || (double)this.moveRec2.Tag != this.EndAngle)
                    {
                        this.moveRec2.Tag = this.EndAngle;
                        System.Drawing.Bitmap bmp = GetRotateImage(image, (int)this.EndAngle + 90);
                        if (this.moveRec2.Cursor != null) this.moveRec2.Cursor.Dispose();
                        this.moveRec2.Cursor = BitmapCursor.CreateBmpCursor(bmp);
                    }
                    break;
                case "rec1":
                    if (this.rec1.Tag==null||(double)this.rec1.Tag != this.EndAngle)
                    {
                        this.rec1.Tag = this.EndAngle;
                        // rec1 and rec2 rotate by the mean of the two angles.
                        System.Drawing.Bitmap bmp = GetRotateImage(image, (int)(this.StartAngle + this.EndAngle) / 2);
                        if (this.rec1.Cursor != null) this.rec1.Cursor.Dispose();
                        this.rec1.Cursor = BitmapCursor.CreateBmpCursor(bmp);
                    }
                    break;
                case "rec2":
                    if (this.rec2.Tag == null || (double)this.rec2.Tag != this.EndAngle)
                    {
                        this.rec2.Tag = this.EndAngle;
                        System.Drawing.Bitmap bmp = GetRotateImage(image, (int)(this.StartAngle + this.EndAngle) / 2);
                        if (this.rec2.Cursor != null) this.rec2.Cursor.Dispose();
                        this.rec2.Cursor = BitmapCursor.CreateBmpCursor(bmp);
                    }
                    break;
                default:
                    break;
            }
        }

        #region 鼠标拖拉 坐标获取 鼠标事件触发函数

        //算区域与按钮中心的偏移量的大小

        void zparent_MouseMove(object sender, MouseEventArgs e)
        {
            // Runs only while dragging. The cursor, in parent coordinates, is applied according to
            // the element named in curType; each branch corrects it by the grab offset stored in
            // that element's CurPoint.
            double abcd = 0;
            double abcd2 = 0;

            if (this.isDragging)
            {
                var mousePosition = e.GetPosition(parent);
                switch (curType)
                {
                    case "userControl":
                        {
                            // Moves the whole shape: subtracting the grab point and adding half
                            // the size keeps the grabbed spot under the cursor. Example: grabbed
                            // at (30,40) in a 200x200 control with the cursor at (500,300) gives
                            // center (570,360), so Left becomes 470.
                            abcd = mousePosition.Y - this.CurPoint.Y + this.Height / 2;
                            abcd2 = mousePosition.X - this.CurPoint.X + this.Width / 2;
                            this.CenterPoint = new Point(abcd2, abcd);

                            break;
                        }

                    case "rec1": //for rec1 改变 角度
                        {
                            // rec1 bends the arc through the cursor while both outer end points
                            // stay fixed. endAngleCent is where rec1's center would be under the
                            // cursor.
                            Point endAngleCent = mousePosition + new Vector(this.rec1.Width / 2 - this.rec1.CurPoint.X, this.rec1.Height / 2 - this.rec1.CurPoint.Y);
                            Point curCenter = new Point(this.rec1.X, this.rec1.Y);
                            Point startP = this.StartPoint;
                            Point endP = this.EndPoint;

                            // startP2 and endP2 are the local outer points shifted by Canvas Left
                            // and Top into parent coordinates, matching CenterPoint and the
                            // cursor.
                            Point tmp_Point = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                            Point startP2 = this.StartPoint + new Vector(tmp_Point.X, tmp_Point.Y);
                            Point endP2 = this.EndPoint + new Vector(tmp_Point.X, tmp_Point.Y);

                            Vector startPEndP = new Vector(endP2.X - startP2.X, endP2.Y - startP2.Y); //分段露出来起始点 和 结束点的 连线 方向向量
                            Vector startPToCursor = new Vector(startP2.X - endAngleCent.X, startP2.Y - endAngleCent.Y);
                            Vector endPToCursor = new Vector(endP2.X - endAngleCent.X, endP2.Y - endAngleCent.Y);

                            double dis = 0;
                            double radius = 0;
                            Vector startPEndPn;
                            // Equal end points mean a full ring. The cursor-to-point distance then
                            // acts as the diameter: radius comes out as dis / 2, and the normal
                            // points from the end point toward the cursor.
                            if (startPEndP.Length == 0)
                            {
                                dis = startPToCursor.Length; //此处为 光标 和 直线中点 的距离

                                // A cursor exactly on the point gives no radius, so the move is
                                // ignored.
                                if (dis == 0)
                                {
                                    return;
                                }
                                radius = (dis * dis + Math.Pow(startPEndP.Length / 2, 2)) / (2 * dis); //变换后的 读半径  

                                startPEndPn = -startPToCursor;  //此时的向量

                                startPEndP = new Vector(startPEndPn.Y, -startPEndPn.X); //刚好垂直

                                // The perpendicular used as the chord direction is turned
                                // according to ClockWise.
                                if (Vector.CrossProduct(startPEndP, startPEndPn) > 0 == (ClockWise == SweepDirection.Clockwise))
                                {
                                    startPEndP = -startPEndP;
                                }

                            }
                            else
                            {
                                // Otherwise dis is the cursor's distance from the chord line
                                // (cross product over chord length) and serves as the arc height.
                                // A chord c and height h give radius (h² + (c/2)²) / (2h).
                                // Example: chord 100 with height 50 gives 50, a half circle;
                                // height 10 gives 130.
                                dis = Math.Abs(Vector.CrossProduct(startPToCursor, endPToCursor) / startPEndP.Length);
                                // A cursor on the chord line would divide by zero, so the move is
                                // ignored.
                                if (dis == 0)
                                {
                                    return;
                                }
                                radius = (dis * dis + Math.Pow(startPEndP.Length / 2, 2)) / (2 * dis); //变换后的 读半径  

                                // The chord normal's side is chosen by the sign of its cross
                                // product with the chord, opposite for the two directions.
                                startPEndPn = new Vector(startPEndP.Y, -startPEndP.X); //刚好垂直
                                if (ClockWise == SweepDirection.Clockwise)
                                {
                                    if (Vector.CrossProduct(startPEndPn, startPEndP) < 0)
                                    {
                                        startPEndPn = -startPEndPn;
                                    }

                                }
                                else
                                {
                                    if (Vector.CrossProduct(startPEndPn, startPEndP) > 0)
                                    {
                                        startPEndPn = -startPEndPn;
                                    }
                                }
                            }
                            // v points from the cursor toward the chord. When the cursor lies on
                            // the side the direction does not expect, the normal flips and either
                            // ClockWise reverses or, under IsRadiusLimit, the end points swap.
                            Vector v = (startPToCursor + endPToCursor);
                            v.Normalize();
                            if (!(Vector.CrossProduct(v, startPEndP) < 0 == (ClockWise == SweepDirection.Clockwise)))
                            {
                                startPEndPn = -startPEndPn;

                                if (!IsRadiusLimit)
                                {
                                    ClockWise = DeClockWise;
                                }
                                else
                                {
                                    Point val = startP2;
                                    startP2 = endP2;
                                    endP2 = val;
                                }
                            }

                            startPEndPn.Normalize();


                            // Radius cap converted to view units; a move that would reach it is
                            // dropped and the shape stays as it was.
                            double MAX_Radius = MaxRadius * owner.Radio;
                            if (radius >= MAX_Radius || (radius - Distance) >= MAX_Radius)
                            {
                                return;
                            }

                            // The apex is the chord midpoint moved dis along the normal. The
                            // center lies radius back from the apex, so the circle passes through
                            // the apex and both end points.
                            Vector startPEndPn2 = startPEndPn * dis; //!!此时在宽泛的条件下 光标 位于中点 与 新圆心 连线的反方向上
                            Point startPEndPointACenter = new Point((endP2.X + startP2.X) / 2, (endP2.Y + startP2.Y) / 2) + startPEndPn2;

                            // CenterPoint is set before Radius; OnChangRadius then places the
                            // control again for the new size.
                            CenterPoint = startPEndPointACenter + -startPEndPn * radius;
                            this.Radius = radius;
                            // Keeps the ring width from drag start; the inner radius bottoms out
                            // at 0 when the outer radius is smaller than that width.
                            double distance = this.Radius - this.Distance;
                            this.MinRadius = (distance > 0) ? distance : 0;
                            // The new angles are the directions of the unchanged end points seen
                            // from the new center.
                            double startAngle_T = Math.Atan2(startP2.Y - this.CenterPoint.Y, startP2.X - this.CenterPoint.X) * 180.0 / Math.PI;
                            double endAngle_T = Math.Atan2(endP2.Y - this.CenterPoint.Y, endP2.X - this.CenterPoint.X) * 180.0 / Math.PI;
                            this.StartAngle = startAngle_T;
                            this.EndAngle = endAngle_T;
                        }
                        break;
                    case "rec2": //改变 内圈 大小
                        {
                            // The inner radius becomes the distance from the center to where
                            // rec2's center would be under the cursor.
                            abcd = mousePosition.Y - rec2.CurPoint.Y + rec2.Height / 2;
                            abcd2 = mousePosition.X - rec2.CurPoint.X + rec2.Width / 2;

                            double MinDistance = Math.Sqrt(Math.Pow(abcd2 - this.CenterPoint.X, 2) + Math.Pow(abcd - this.CenterPoint.Y, 2));

                            // Unlimited, the inner radius may exceed the outer one, and values
                            // under 5 screen pixels (5 * Scale) snap to 0. Limited, it is clamped
                            // to Radius.
                            if (!IsRadiusLimit)
                            {
                                //处理靠近零过程中的敏感性
                                if (MinDistance < 5 * Scale)
                                {
                                    MinDistance = 0;
                                }
                                this.MinRadius = MinDistance;
                            }
                            else
                            {
                                if (MinDistance > this.Radius)
                                {
                                    MinDistance = this.Radius;
                                }
                                this.MinRadius = MinDistance;
                            }
                            break;
                        }
                    case "endAngle": //for endAngle 改变 角度
                        {
                            // The endAngle handle moves the end point to the cursor while the
                            // start point stays fixed and the arc keeps its current height.
                            Point endAngleCent = new Point(rec1.X, rec1.Y);
                            Point startP = this.StartPoint;
                            Point endP = this.EndPoint;

                            Point center = new Point((startP.X + endP.X) / 2, (startP.Y + endP.Y) / 2);
                            // chordlength is the distance from the chord midpoint to rec1, which
                            // Relocation_Rec12 keeps at the middle of the outer arc, so it is the
                            // arc height. A zero height cannot give a radius.
                            double chordlength = new Vector(center.X - endAngleCent.X, center.Y - endAngleCent.Y).Length;
                            if (chordlength == 0)
                            {
                                return;
                            }

                            Point tmp_Point = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                            Point startP2 = StartPoint + new Vector(tmp_Point.X, tmp_Point.Y);
                            Point endP2 = EndPoint + new Vector(tmp_Point.X, tmp_Point.Y);

                            Point aa = new Point(mousePosition.X + endAngle.Width / 2 - endAngle.CurPoint.X, mousePosition.Y + endAngle.Height / 2 - endAngle.CurPoint.Y);//光标转换位置

                            Vector v1 = new Vector(aa.X - startP2.X, aa.Y - startP2.Y);
                            // Same radius formula, using that height and the new chord from the
                            // start point to the cursor. Example: height 20 and chord 120 give
                            // (400 + 3600) / 40 = 100.
                            double radius = (chordlength * chordlength + Math.Pow(v1.Length / 2, 2)) / (2 * chordlength);


                            double MAX_Radius = MaxRadius * owner.Radio;
                            if (radius >= MAX_Radius || (radius - Distance) >= MAX_Radius)
                            {
                                return;
                            }

                            Vector v2;
                            // A cursor on the start point leaves no chord. The normal is then
                            // taken from the start point toward the current center, and v1 is
                            // replaced by a vector perpendicular to it.
                            if (v1.Length == 0)
                            {
                                Vector vdelStartAngle = new Vector(startP2.X - CenterPoint.X, startP2.Y - CenterPoint.Y);
                                v2 = -vdelStartAngle;
                                v1 = new Vector(v2.Y, -v2.X);

                                if (Vector.CrossProduct(v1, v2) > 0 == (ClockWise == SweepDirection.Clockwise))
                                {
                                    v1 = -v1;
                                }

                            }
                            else
                            {
                                v2 = new Vector(v1.Y, -v1.X); //掉个头，反方向
                            }

                            // The normal is flipped to the side that matches ClockWise, and the
                            // center is placed radius back from the apex as in the rec1 case.
                            if (Vector.CrossProduct(v2, v1) < 0 == (ClockWise == SweepDirection.Clockwise))
                            {
                                v2 = -v2;
                            }
                            v2.Normalize();
                            Vector v3 = v2 * (chordlength);

                            Point centerp = new Point((aa.X + startP2.X) / 2, (aa.Y + startP2.Y) / 2) + v3;
                            CenterPoint = centerp + -v2 * radius;
                            this.Radius = radius;

                            double distance = this.Radius - this.Distance;
                            this.MinRadius = (distance > 0) ? distance : 0;


                            StartAngle = Math.Atan2(startP2.Y - this.CenterPoint.Y, startP2.X - this.CenterPoint.X) * 180.0 / Math.PI;
                            EndAngle = Math.Atan2(aa.Y - this.CenterPoint.Y, aa.X - this.CenterPoint.X) * 180.0 / Math.PI;
                            // The dragged end angle is the one that snaps.
                            DealAngleAfter(true); //处理最后结束处的敏感
                        }
                        break;
                    case "startAngle": //for startAngle 改变 角度
                        {
                            // Mirror of the endAngle case: the end point stays fixed and the
                            // cursor becomes the new start point. The cross-product tests have the
                            // opposite sign because the fixed point is now the end of the arc.
                            Point endAngleCent = new Point(rec1.X, rec1.Y);
                            Point startP = this.StartPoint;
                            Point endP = this.EndPoint;

                            Point center = new Point((startP.X + endP.X) / 2, (startP.Y + endP.Y) / 2);
                            double chordlength = new Vector(center.X - endAngleCent.X, center.Y - endAngleCent.Y).Length;
                            if (chordlength == 0)
                            {
                                return;
                            }

                            Point tmp_Point = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                            Point startP2 = StartPoint + new Vector(tmp_Point.X, tmp_Point.Y);
                            Point endP2 = EndPoint + new Vector(tmp_Point.X, tmp_Point.Y);

                            Point aa = new Point(mousePosition.X + startAngle.Width / 2 - startAngle.CurPoint.X, mousePosition.Y + startAngle.Height / 2 - startAngle.CurPoint.Y);//光标转换位置
                            Vector v1 = new Vector(aa.X - endP2.X, aa.Y - endP2.Y);
                            double radius = (chordlength * chordlength + Math.Pow(v1.Length / 2, 2)) / (2 * chordlength);


                            double MAX_Radius = MaxRadius * owner.Radio;
                            if (radius >= MAX_Radius || (radius - Distance) >= MAX_Radius)
                            {
                                return;
                            }



                            Vector v2;
                            if (v1.Length == 0)
                            {
                                Vector vdelStartAngle = new Vector(startP2.X - CenterPoint.X, startP2.Y - CenterPoint.Y);
                                v2 = -vdelStartAngle;
                                v1 = new Vector(v2.Y, -v2.X);

                                if (Vector.CrossProduct(v1, v2) < 0 == (ClockWise == SweepDirection.Clockwise))
                                {
                                    v1 = -v1;
                                }



                            }
                            else
                            {
                                v2 = new Vector(v1.Y, -v1.X); //掉个头，反方向
                            }

                            if (Vector.CrossProduct(v2, v1) > 0 == (ClockWise == SweepDirection.Clockwise))
                            {
                                v2 = -v2;
                            }



                            //此时圆心 和 光标 位于一条直线 并且想法方向
                            v2.Normalize();

                            Vector v3 = v2 * (chordlength);

                            Point centerp = new Point((aa.X + endP2.X) / 2, (aa.Y + endP2.Y) / 2) + v3;
                            CenterPoint = centerp + -v2 * radius;
                            this.Radius = radius;

                            double distance = this.Radius - this.Distance;
                            this.MinRadius = (distance > 0) ? distance : 0;


                            StartAngle = Math.Atan2(aa.Y - this.CenterPoint.Y, aa.X - this.CenterPoint.X) * 180.0 / Math.PI;
                            EndAngle = Math.Atan2(endP2.Y - this.CenterPoint.Y, endP2.X - this.CenterPoint.X) * 180.0 / Math.PI;
                            DealAngleAfter(false); //处理最后开始处的敏感

                        }
                        break;
                    case "moveRec1": //for startAngle
                        {
                            // moveRec1 turns the start edge about the current center without
                            // changing either radius.
                            double minRadius = (this.Radius < this.MinRadius) ? this.Radius : this.MinRadius;

                            //鼠标坐标获得的角度坐标与光标角度为同方向
                            double mouseAngle = Math.Atan2(mousePosition.Y - this.CenterPoint.Y, mousePosition.X - this.CenterPoint.X) * 180.0 / Math.PI;
                            double deltaRadius = 0;
                            // The handle is centered halfway between the radii, at minRadius +
                            // maxDeltaDistance. deltaRadius is the angle, seen from the center, of
                            // the grab point: CurPoint.Y across and minRadius + maxDeltaDistance -
                            // Width / 2 + CurPoint.X out. Taking it off the cursor angle keeps the
                            // handle from jumping. Example: midway 70, Width 20 and CurPoint
                            // (10,10) give about 8.13 degrees, so a cursor at 45 degrees sets
                            // StartAngle near 36.87.
                            double maxDeltaDistance = Math.Abs(this.Radius - this.MinRadius) / 2;

                            // Counterclockwise, the handle sits on the other side of its edge, so
                            // the distance across is Height - CurPoint.Y and the offset is added
                            // instead.
                            if (ClockWise == SweepDirection.Clockwise)
                            {

                                //反方向endAngle位置坐标与cursor位置之间的夹角,为区分两个坐标的情况
                                deltaRadius = Math.Atan2(moveRec1.CurPoint.Y, minRadius + maxDeltaDistance - this.moveRec1.Width / 2 + moveRec1.CurPoint.X) * 180.0 / Math.PI;
                                //区分两个boy坐标，修正角度取值
                                this.StartAngle = mouseAngle - deltaRadius;
                            }
                            else
                            {

                                //反方向endAngle位置坐标与cursor位置之间的夹角,为区分两个坐标的情况
                                deltaRadius = Math.Atan2(moveRec1.Height - moveRec1.CurPoint.Y, minRadius + maxDeltaDistance - this.moveRec1.Width / 2 + moveRec1.CurPoint.X) * 180.0 / Math.PI;
                                //区分两个boy坐标，修正角度取值
                                this.StartAngle = mouseAngle + deltaRadius;
                            }

                            DealAngleAfter(false); //处理最后开始处的敏感

                            break;
                        }
                    case "moveRec2":
                        {
                            // Mirror of moveRec1 for EndAngle. The CurPoint.Y and Height -
                            // CurPoint.Y choices and the signs are swapped, because moveRec2 lies
                            // on the opposite side of its edge.
                            double minRadius = (this.Radius < this.MinRadius) ? this.Radius : this.MinRadius;

                            //鼠标坐标获得的角度坐标与光标角度为同方向
                            double mouseAngle = Math.Atan2(mousePosition.Y - this.CenterPoint.Y, mousePosition.X - this.CenterPoint.X) * 180.0 / Math.PI;
                            double deltaRadius = 0;
                            double maxDeltaDistance = Math.Abs(this.Radius - this.MinRadius) / 2;

                            if (ClockWise == SweepDirection.Clockwise)
                            {

                                //反方向endAngle位置坐标与cursor位置之间的夹角,为区分两个坐标的情况
                                deltaRadius = Math.Atan2(moveRec2.Height - moveRec2.CurPoint.Y, minRadius + maxDeltaDistance - this.moveRec2.Width / 2 + moveRec2.CurPoint.X) * 180.0 / Math.PI;
                                //区分两个boy坐标，修正角度取值
                                this.EndAngle = mouseAngle + deltaRadius;
                            }
                            else
                            {
                                //反方向endAngle位置坐标与cursor位置之间的夹角,为区分两个坐标的情况
                                deltaRadius = Math.Atan2(moveRec2.CurPoint.Y, minRadius + maxDeltaDistance - this.moveRec2.Width / 2 + moveRec2.CurPoint.X) * 180.0 / Math.PI;
                                //区分两个boy坐标，修正角度取值
                                this.EndAngle = mouseAngle - deltaRadius;
                            }

                            DealAngleAfter(true); //处理最后结束处的敏感

                            break;
                        }

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Snaps the dragged angle onto the other one. 180 and -180 are the same direction but
        /// compare unequal, so both being ±180 counts as a match. Otherwise a gap under 2 * Scale
        /// degrees snaps, which turns the sector into a full ring. IsEnd says which angle was
        /// dragged and therefore moves.
        /// </summary>
        private void DealAngleAfter(bool IsEnd)
        {
            if (Math.Abs(StartAngle) == 180 && Math.Abs(EndAngle) == 180)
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



        //显示禁用箭头
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Handles show while the cursor is over the control; at opacity 0 they still take part
            // in hit testing.
            rec1.Opacity = 1;
            rec2.Opacity = 1;
            startAngle.Opacity = 1;
            endAngle.Opacity = 1;
            moveRec1.Opacity = 1;
            moveRec2.Opacity = 1;
        }

        //隐藏禁用箭头
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            rec1.Opacity = 0;
            rec2.Opacity = 0;
            startAngle.Opacity = 0;
            endAngle.Opacity = 0;
            moveRec1.Opacity = 0;
            moveRec2.Opacity = 0;
        }

        public void DoCallBack()
        {
            // Passes DataContext to the subscriber, if there is one.
            if (OnTheSizeChange != null)
            {
                OnTheSizeChange(this.DataContext);//实际上Data应该是传入UIElement创建时的DataContext
            }
        }

        #region 鼠标抬起 鼠标事件触发函数
        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {

            // Ends a drag started by Doth. It clears the handle's pressed state, raises
            // OnTheSizeChange only when a change callback during the drag set IsParamChanged, and
            // releases the capture.
            if (this.isDragging)
            {
                if (this.curControl != null)
                {
                    this.curControl.IsPressed = false;
                }
                this.isDragging = false;
                if (IsParamChanged == true)
                {
                    DoCallBack();
                }
               
                this.ReleaseMouseCapture();

            }
        }

        #endregion


        //用于和移动父控件事件相协调
        public Point CurPoint { get; set; }
        #region 鼠标按下 鼠标事件触发函数
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DoDragROI sees the press first; a true result stops all handling here.
            if (this.DoDragROI(e)) return;
            //注意消息传递将选中信号传递到background控件为止,因此只需要在任一个控件中增加选中事件，都会导致整个区域被选中
            ROIContainer container;
            // Selection goes to the containing ROIContainer when ownerCanvas is one, otherwise to
            // owner.
            if (ownerCanvas != null && (container = ownerCanvas as ROIContainer) != null)
            {
                container.SelectionService.RoiSelected(this.DataContext);
            }
                
            else
            {
                owner.SelectionService.RoiSelected(this.DataContext);
            }

            this.Focus();

            // A press during a drag does not restart it. Otherwise the press point inside this
            // control becomes CurPoint, and the drag starts on the control itself, whose Name
            // zparent_MouseMove matches.
            if (this.isDragging == false)
            {
                //获得鼠标坐标
                this.CurPoint = e.GetPosition(this);
                Doth(this as FrameworkElement, e);
                owner.DoRoiClick(this as Object, e);
            }
        }

        #endregion
        #endregion
    }
}
