/*
 * Provides an editable arc-shaped region of interest that lays a row of caliper rectangles along a
 * circular arc between two end points over an image. The geometry lives in dependency properties
 * held in image units: StartPoint, EndPoint, Radius and the caliper size. Each change calls
 * DrawCaliper, which converts the values to control units through ControlToImageRadio, finds the
 * circle centre and redraws the calipers onto a DrawingCanvas. Creation goes through the static
 * Draw, whose parent mouse handlers size a shared substitute shape and build the data object on
 * the next press. Editing goes through named template parts: a press snapshots the geometry, each
 * move reshapes it according to the part that was hit, and the release executes DataChangedCommand
 * once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using VMControls.RenderInterface;
using Apps.UIHelper.Extern;

namespace VMBaseControls.Base.ImageView.ROI
{
    [ROIDisplayForInterfaceType(typeof(ISectorCaliperROI))]
    public class SectorCaliperROI : ROIControlBase
    {
        #region 游标

        /// <summary>
        /// NaN never equals any angle, so the first read of each cursor property always builds its
        /// cursor. Afterwards these fields hold the CaliperRotateAngle that each cached cursor was
        /// built for.
        /// </summary>
        double LeftCursorAngle = double.NaN;
        double TopCursorAngle = double.NaN;
        double RightTopCursorAngle = double.NaN;

        /// <summary>
        /// Cursors built from the rotated double-arrow bitmap. Each one is replaced and disposed
        /// whenever the caliper angle changes, and the finalizer releases whatever is left.
        /// </summary>
        System.Windows.Input.Cursor _LeftCursor;
        System.Windows.Input.Cursor _TopCursor;
        System.Windows.Input.Cursor _RightTopCursor;
        /// <summary>
        /// The null-conditional calls cover cursors whose properties were never read, so they were
        /// never built.
        /// </summary>
        ~SectorCaliperROI()
        {
            _TopCursor?.Dispose();
            _LeftCursor?.Dispose();
            _RightTopCursor?.Dispose();
        }

        /// <summary>
        /// Gives the size of the middle caliper in control units, for the handle rectangle. For
        /// example, CaliperWidth 5 at a ratio of 2 gives 10.
        /// </summary>
        public double RectWidth
        {
            get
            {
                return CaliperWidth * ControlToImageRadio;
            }
        }

        public double RectHeight
        {
            get
            {
                return CaliperHeight * ControlToImageRadio;
            }

        }

        /// <summary>
        /// Gives the unrotated top-left corner of the middle caliper. It is derived from
        /// RectCenterPoint, which only DrawCaliper sets, so before the first draw the corner is
        /// measured from (0,0).
        /// </summary>
        public Point RectTopLeft
        {
            get
            {
                return new Point(RectCenterPoint.X - RectWidth / 2, RectCenterPoint.Y - RectHeight / 2);
            }
        }

        /// <summary>
        /// Rotates the arrow bitmap by the caliper angle truncated to whole degrees. TopCursor adds
        /// 90 and RightTopCursor subtracts 45, so the three cursors stay aligned with the
        /// rectangle's sides and corner as it turns.
        /// </summary>
        public Cursor LeftCursor
        {
            get
            {
                if (LeftCursorAngle != CaliperRotateAngle)
                {
                    LeftCursorAngle = CaliperRotateAngle;
                    _LeftCursor?.Dispose();
                    System.Drawing.Bitmap bmp = ROIControlFrame.GetRotateImage(RectROI.GetBiArrowImage(), (int)CaliperRotateAngle);
                    _LeftCursor = BitmapCursor.CreateBmpCursor(bmp);
                }
                return _LeftCursor;
            }
        }

        public Cursor TopCursor
        {
            get
            {
                if (TopCursorAngle != CaliperRotateAngle)
                {
                    TopCursorAngle = CaliperRotateAngle;
                    _TopCursor?.Dispose();
                    System.Drawing.Bitmap bmp = ROIControlFrame.GetRotateImage(RectROI.GetBiArrowImage(), (int)CaliperRotateAngle + 90);
                    _TopCursor = BitmapCursor.CreateBmpCursor(bmp);
                }
                return _TopCursor;
            }
        }

        public Cursor RightTopCursor
        {
            get
            {
                if (RightTopCursorAngle != CaliperRotateAngle)
                {
                    RightTopCursorAngle = CaliperRotateAngle;
                    _RightTopCursor?.Dispose();
                    System.Drawing.Bitmap bmp = ROIControlFrame.GetRotateImage(RectROI.GetBiArrowImage(), (int)CaliperRotateAngle - 45);
                    _RightTopCursor = BitmapCursor.CreateBmpCursor(bmp);
                }
                return _RightTopCursor;
            }
        }

        #endregion

        /// <summary>
        /// Makes the control take its template from a default style keyed by this type;
        /// OnApplyTemplate looks up its named parts in that template.
        /// </summary>
        static SectorCaliperROI()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SectorCaliperROI), new FrameworkPropertyMetadata(typeof(SectorCaliperROI)));
        }

        /// <summary>
        /// Starts interactive creation. The substitute begins with both ends at mouseOffset, so it
        /// has zero length and zero radius, and the parent's mouse handlers then grow it and finish
        /// it. ROISubstitute is static, so a second Draw call replaces the substitute of the first.
        /// </summary>
        public static void Draw(FrameworkElement parent, Type roiDataType)
        {
            BaseBeforeDraw(parent, roiDataType);
            
            ROISubstitute = new SectorCaliperROISubstitute();
            ROISubstitute.Start = mouseOffset;
            ROISubstitute.End = mouseOffset;
            
            BaseAfterDraw(ROISubstitute, parent);
            parent.MouseMove += Parent_MouseMove;
            parent.MouseDown += Parent_MouseDown;

        }

        private static void Parent_MouseMove(object sender, MouseEventArgs e)
        {
            if (ROISubstitute == null)
                return;

            if (!IsMoved)
            {
                IsMoved = true;
            }
            Point curMouse = e.GetPosition(sender as IInputElement);
            ROISubstitute.End = curMouse;
            // Halving and doubling cancel, so the radius is the full distance from mouseOffset to
            // the cursor and the chord equals the radius. For a small arc this makes the arc span
            // 60 degrees; for example, a 100 px drag gives a 100 px radius.
            double vvv = (curMouse - mouseOffset).Length / 2;
            double radius = vvv * 2;
            ROISubstitute.Radius = radius;


        }

        private static void Parent_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ROISubstitute == null)
                return;

            // A press completes the shape if the mouse has moved or the radius is positive. A
            // press with no movement and a zero radius is ignored, and creation continues.
            if (!IsMoved && ROISubstitute.Radius > 0)
            {
                IsMoved = true;
            }
            if (IsMoved)
            {
                var start = ROISubstitute.Start;
                var end = ROISubstitute.End;
                var rad = ROISubstitute.Radius;
                var r = ROISubstitute.ControlToImageRadio;

              
                // drawRoiType must implement ISectorCaliperROI. The created object is the data
                // model that CompleteDraw receives.
                ISectorCaliperROI roi = Activator.CreateInstance(drawRoiType) as ISectorCaliperROI;
                

                // Control coordinates are divided by the display ratio and shifted by half a
                // pixel. Both ends get the same shift, so the chord length in image units stays
                // equal to rad / r and the 60-degree span is kept.
                roi.StartPoint = new Point(start.X / r - 0.5, start.Y / r - 0.5);
                roi.EndPoint = new Point(end.X / r - 0.5, end.Y / r - 0.5);
                roi.Radius = rad / r;
                // Defaults are six calipers, each 5 units wide and a quarter of the radius tall,
                // which is well inside the 2 × Radius limit that DrawCaliper applies when
                // IsLimitFlag is set.
                roi.CaliperNum = 6;
                roi.CaliperHeight = roi.Radius / 4;
                roi.CaliperWidth = 5;


                CompleteDraw(roi);
                FrameworkElement par = sender as FrameworkElement;
                // Detaches the handlers from the same parent that Draw attached them to, so later
                // presses on it no longer create shapes.
                par.MouseMove -= Parent_MouseMove;
                par.MouseDown -= Parent_MouseDown;
                BaseFinishDraw(ROISubstitute, par);
            }
        }

        #region 依赖属性

        public double ContainerWidth
        {
            get
            {
                return (double)GetValue(ContainerWidthProperty);
            }
            set
            {
                SetValue(ContainerWidthProperty, value);
            }
        }
        public static readonly DependencyProperty ContainerWidthProperty =
            DependencyProperty.Register("ContainerWidth", typeof(double), typeof(SectorCaliperROI), new PropertyMetadata((double)0));



        public double ContainerHeight
        {
            get
            {
                return (double)GetValue(ContainerHeightProperty);
            }
            set
            {
                SetValue(ContainerHeightProperty, value);
            }
        }
        public static readonly DependencyProperty ContainerHeightProperty =
            DependencyProperty.Register("ContainerHeight", typeof(double), typeof(SectorCaliperROI), new PropertyMetadata((double)0));


        /// <summary>
        /// 真为大圆弧 假则为小圆弧
        /// </summary>
        public bool IsLargeArc
        {
            get
            {
                return (bool)GetValue(IsLargeArcProperty);
            }
            set
            {
                SetValue(IsLargeArcProperty, value);
            }
        }
        /// <summary>
        /// Defaults to false, so a new shape is the minor arc. Flipping the flag changes both the
        /// span, which becomes 360 minus the minor angle, and the side of the chord where
        /// GetCenterPoint places the centre.
        /// </summary>
        public static readonly DependencyProperty IsLargeArcProperty =
            DependencyProperty.Register("IsLargeArc", typeof(bool), typeof(SectorCaliperROI), new PropertyMetadata(false, new PropertyChangedCallback(OnIsLargeArcChanged)));

        private static void OnIsLargeArcChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SectorCaliperROI roi = d as SectorCaliperROI;
            roi.DrawCaliper();
        }

        /// <summary>
        /// 真为顺时针 假为逆时针
        /// </summary>
        public bool IsClockwise
        {
            get
            {
                return (bool)GetValue(IsClockwiseProperty);
            }
            set
            {
                SetValue(IsClockwiseProperty, value);
            }
        }
        /// <summary>
        /// Defaults to true. Changing the direction moves the centre to the other side of the
        /// chord, so Wise is re-notified and the calipers are redrawn.
        /// </summary>
        public static readonly DependencyProperty IsClockwiseProperty =
            DependencyProperty.Register("IsClockwise", typeof(bool), typeof(SectorCaliperROI), new PropertyMetadata(true, new PropertyChangedCallback(OnIsClockwiseChanged)));

        private static void OnIsClockwiseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SectorCaliperROI roi = d as SectorCaliperROI;
            roi.OnPropertyChanged("Wise");
            roi.DrawCaliper();
        }

        /// <summary>
        /// 扇弧的方向
        /// </summary>
        public SweepDirection Wise
        {
            get
            {
                return IsClockwise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
            }
        }

        /// <summary>
        /// 半径
        /// </summary>
        public double Radius
        {
            get
            {
                return (double)GetValue(RadiusProperty);
            }
            set
            {
                SetValue(RadiusProperty, value);
            }
        }
        /// <summary>
        /// Radius is in image units; the ArcSize notification passes the control-unit size on to
        /// the arc geometry.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(SectorCaliperROI), new PropertyMetadata((double)0d, new PropertyChangedCallback(OnCircleRadiusChanged)));


        private static void OnCircleRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SectorCaliperROI roi = d as SectorCaliperROI;
            roi.OnPropertyChanged("ArcSize");
            roi.DrawCaliper();
        }

        /// <summary>
        /// 弧的起始坐标
        /// </summary>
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
        /// <summary>
        /// The ends are stored in image units. The Start and End wrappers convert them through
        /// GetControlPoint, so each change notifies the wrapper before redrawing.
        /// </summary>
        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register("StartPoint", typeof(Point), typeof(SectorCaliperROI), new PropertyMetadata(new Point(0, 0), new PropertyChangedCallback(OnStartPointChanged)));

        private static void OnStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SectorCaliperROI).OnPropertyChanged("Start");
            (d as SectorCaliperROI).DrawCaliper();
        }

        /// <summary>
        /// 弧的结束坐标
        /// </summary>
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

        public static readonly DependencyProperty EndPointProperty =
            DependencyProperty.Register("EndPoint", typeof(Point), typeof(SectorCaliperROI), new PropertyMetadata(new Point(0, 0), new PropertyChangedCallback(OnEndPointChanged)));

        private static void OnEndPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SectorCaliperROI).OnPropertyChanged("End");
            (d as SectorCaliperROI).DrawCaliper();
        }

        /// <summary>
        /// 卡尺的高度
        /// </summary>
        public double CaliperHeight
        {
            get
            {
                return (double)GetValue(CaliperHeightProperty);
            }
            set
            {
                SetValue(CaliperHeightProperty, value);
            }
        }
        /// <summary>
        /// No default value is given, so the double default of 0 applies until the data object sets
        /// one.
        /// </summary>
        public static readonly DependencyProperty CaliperHeightProperty =
           DependencyProperty.Register("CaliperHeight", typeof(double), typeof(SectorCaliperROI), new PropertyMetadata(new PropertyChangedCallback(OnCaliperHeightChanged)));

        private static void OnCaliperHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SectorCaliperROI).DrawCaliper();
        }


        /// <summary>
        /// 卡尺的宽度
        /// </summary>
        public double CaliperWidth
        {
            get
            {
                return (double)GetValue(CaliperWidthProperty);
            }
            set
            {
                SetValue(CaliperWidthProperty, value);
            }
        }
        public static readonly DependencyProperty CaliperWidthProperty =
           DependencyProperty.Register("CaliperWidth", typeof(double), typeof(SectorCaliperROI), new PropertyMetadata(new PropertyChangedCallback(OnCaliperWidthChanged)));

        private static void OnCaliperWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SectorCaliperROI).DrawCaliper();
        }


        /// <summary>
        /// 卡尺的数量
        /// </summary>
        public uint CaliperNum
        {
            get
            {
                return (uint)GetValue(CaliperNumProperty);
            }
            set
            {
                SetValue(CaliperNumProperty, value);
            }
        }
        /// <summary>
        /// Every change rebuilds all calipers. With zero, the loop in DrawCaliper never runs, and
        /// neither a caliper nor the handle position is updated.
        /// </summary>
        public static readonly DependencyProperty CaliperNumProperty =
         DependencyProperty.Register("CaliperNum", typeof(uint), typeof(SectorCaliperROI), new PropertyMetadata(new PropertyChangedCallback(OnCaliperNumChanged)));

        private static void OnCaliperNumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SectorCaliperROI).DrawCaliper();
        }

        /// <summary>
        /// 卡尺的角度
        /// </summary>
        public double CaliperRotateAngle
        {
            get
            {
                return (double)GetValue(CaliperRotateAngleProperty);
            }
            set
            {
                SetValue(CaliperRotateAngleProperty, value);
            }
        }
        /// <summary>
        /// Has no change callback. DrawCaliper writes the middle caliper's rotation here, and the
        /// cursor properties compare their cached angles against it.
        /// </summary>
        public static readonly DependencyProperty CaliperRotateAngleProperty =
                   DependencyProperty.Register("CaliperRotateAngle", typeof(double), typeof(SectorCaliperROI));


        /// <summary>
        /// 高度约束
        /// </summary>
        public bool IsLimitFlag
        {
            get
            {
                return (bool)GetValue(IsLimitFlagProperty);
            }
            set
            {
                SetValue(IsLimitFlagProperty, value);
            }
        }
        /// <summary>
        /// When true, which is the default, DrawCaliper limits CaliperHeight to the diameter, 2 ×
        /// Radius.
        /// </summary>
        public static readonly DependencyProperty IsLimitFlagProperty =
            DependencyProperty.Register("IsLimitFlag", typeof(bool), typeof(SectorCaliperROI), new PropertyMetadata(true));




        #endregion

        #region 私有属性

        /// <summary>
        /// Shared by all instances: Draw creates it, and the static parent mouse handlers read and
        /// update it.
        /// </summary>
        private static SectorCaliperROISubstitute ROISubstitute;
        


        /// <summary>
        /// Control-unit versions of the end points, recomputed on each read so they follow the
        /// current display ratio.
        /// </summary>
        public Point Start
        {
            get
            {
                return GetControlPoint(StartPoint);
            }
        }

        public Point End
        {
            get
            {
                return GetControlPoint(EndPoint);
            }
        }
        /// <summary>
        /// DrawCircle re-notifies this property when the shape becomes a full circle.
        /// </summary>
        public Point CircleCenter
        {
            get
            {
                return GetCenterPoint();
            }
        }

        bool _IsCircle = false;

        /// <summary>
        /// Only DrawCircle sets this, and only a real change raises PropertyChanged.
        /// </summary>
        public bool IsCircle
        {
            get { return _IsCircle; }
            set
            {
                if (_IsCircle != value)
                {
                    _IsCircle = value;
                    OnPropertyChanged("IsCircle");
                }
            }
        }


        /// <summary>
        /// A single transform shared with the caliperRect handle. DrawCaliper updates it in place
        /// so the handle follows the middle caliper.
        /// </summary>
        RotateTransform caliperRotate = new RotateTransform();

        /// <summary>
        /// The transparent fill draws the calipers as outlines. The pen takes its colour once from
        /// the ROIBaseColor resource and its thickness on every draw.
        /// </summary>
        Brush brush = Brushes.Transparent;

        Pen pen = new Pen();

        Pen pen2 = new Pen() { Thickness = 0 };

        double CaliperMaxWidth = 0;

        /// <summary>
        /// Lets a two-property update suppress the first redraw, so the calipers are drawn once
        /// from a consistent pair of end points.
        /// </summary>
        private bool canDrawCaliper = true; //控制更新卡尺进行控制

        /// <summary>
        /// Control-unit centre of the middle caliper. DrawCaliper writes it, and SetCaliperSize
        /// uses it as the origin for resizing.
        /// </summary>
        private Point RectCenterPoint;
        #endregion

        #region 控件定义
        Rectangle left;
        Rectangle top;
        Rectangle right;
        Rectangle bottom;
        Ellipse startPoint;
        Ellipse endPoint;
        Canvas move;
        Rectangle caliperRect; //扇弧镂空的矩形
        Rectangle arcRect; //扇弧移动的矩形
        DrawingCanvas drawCanvas; //动态卡尺的画笔
        #endregion


        #region 控件实现


        /// <summary>
        /// Looks up each named template part and routes every handle's left press to
        /// Move_MouseLeftButtonDown; the pressed element's Name later selects the behaviour.
        /// parent, the enclosing ImageViewItemsPage, is the coordinate space for every drag
        /// position. The final DrawCaliper draws geometry that was set before the template existed,
        /// since earlier calls returned while drawCanvas was null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            //原点移动
            move = Template.FindName("move", this) as Canvas;
            move.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            //中间的矩形
            caliperRect = Template.FindName("caliperRect", this) as Rectangle;
            caliperRect.RenderTransform = caliperRotate;
            caliperRect.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            //起始点
            startPoint = Template.FindName("startPoint", this) as Ellipse;
            startPoint.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            //结束点
            endPoint = Template.FindName("endPoint", this) as Ellipse;
            endPoint.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            //圆弧移动点
            arcRect = Template.FindName("arcRect", this) as Rectangle;
            arcRect.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            drawCanvas = Template.FindName("drawCanvas", this) as DrawingCanvas;

            parent = UIHelper.GetParent<ImageViewItemsPage>(this);

            left = Template.FindName("left", this) as Rectangle;
            left.MouseLeftButtonDown += Move_MouseLeftButtonDown;


            top = Template.FindName("top", this) as Rectangle;
            top.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            right = Template.FindName("right", this) as Rectangle;
            right.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            bottom = Template.FindName("bottom", this) as Rectangle;
            bottom.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            DrawCaliper();
        }

        private Point clickPoint;
        private Point curStartPoint;
        private Point curEndPoint;
        private Vector startVector;
        private bool curWise;
        ImageViewItemsPage parent;

        /// <summary>
        /// Snapshots the state a drag is measured against: the press position, the image-unit end
        /// points, the vector from the chord midpoint to the press, and the current direction.
        /// Capturing the mouse on the pressed element keeps move events coming after the cursor
        /// leaves it. The move and release handlers are attached for this drag only.
        /// </summary>
        private void Move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            clickPoint = e.GetPosition(parent);
            curStartPoint = StartPoint;
            curEndPoint = EndPoint;
            Point chord = new Point((End.X + Start.X) / 2, (End.Y + Start.Y) / 2);
            startVector = new Vector(clickPoint.X - chord.X, clickPoint.Y - chord.Y);
            curWise = IsClockwise;
            fe.CaptureMouse();
            fe.MouseMove += Move_MouseMove;
            fe.MouseLeftButtonUp += Move_MouseLeftButtonUp;
            e.Handled = true;
        }

        private void Move_MouseMove(object sender, MouseEventArgs e)
        {
            // Ignores moves that arrive with the left button already released.
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            FrameworkElement fe = sender as FrameworkElement;
            Point curPoint = e.GetPosition(parent);
            switch (fe.Name)
            {
                // Translates the shape. The offset from the press point is converted to image
                // units and added to the snapshot ends, so the shape follows the cursor without
                // accumulating rounding. For example, a 20 px move at ratio 2 moves both ends by
                // 10.
                case "move":
                    {
                        double diffY = curPoint.Y - clickPoint.Y;
                        double diffx = curPoint.X - clickPoint.X;

                        diffY /= ControlToImageRadio;
                        diffx /= ControlToImageRadio;

                        double newStartX = curStartPoint.X + diffx;
                        double newStartY = curStartPoint.Y + diffY;

                        double newEndX = curEndPoint.X + diffx;
                        double newEndY = curEndPoint.Y + diffY;

                        // Suppresses the redraw for the first assignment so the calipers are not
                        // drawn with the new start and the old end; the EndPoint change then
                        // redraws once.
                        canDrawCaliper = false;
                        StartPoint = new Point(newStartX, newStartY);
                        canDrawCaliper = true;
                        EndPoint = new Point(newEndX, newEndY);
                    }
                    break;
                case "startPoint":
                    {
                        StartPoint = GetImagePoint(curPoint);


                    }
                    break;
                case "endPoint":
                    {
                        EndPoint = GetImagePoint(curPoint);
                    }
                    break;
                // The middle caliper resizes in both directions. The top and bottom edges change
                // only the height, which is the radial extent, and the left and right edges change
                // only the width.
                case "caliperRect":
                    {
                        SetCaliperSize(curPoint, true, true);
                    }
                    break;
                case "top":
                case "bottom":
                    {
                        SetCaliperSize(curPoint, false, true);
                    }
                    break;
                case "left":
                case "right":
                    {
                        SetCaliperSize(curPoint, true, false);
                    }
                    break;
                case "arcRect":
                    {
                        // Bends the arc. The cursor's distance from the chord midpoint is treated
                        // as the arc's height above the chord.
                        Point chord = new Point((End.X + Start.X) / 2, (End.Y + Start.Y) / 2);
                        Vector chord2End = new Vector(End.X - Start.X, End.Y - Start.Y);
                        Vector chord2Cur = new Vector(curPoint.X - chord.X, curPoint.Y - chord.Y);

                        double ccLength = chord2End.Length / 2;
                        double curLength = chord2Cur.Length;

                        if (curLength == 0)
                            return;

                        // A turn of more than 90 degrees from the press vector means the cursor
                        // has crossed to the other side of the chord, so the direction flips
                        // relative to the snapshot; moving back restores it.
                        double s = Math.Abs(Vector.AngleBetween(startVector, chord2Cur));

                        if (s > 90)
                        {
                            IsClockwise = !curWise;
                        }
                        else
                        {
                            IsClockwise = curWise;
                        }
                        //计算半径
                        double radius = (ccLength * ccLength + curLength * curLength) / (2 * curLength);

                        //临界点为直径，大圆弧线与小圆弧线互换
                        if (radius < curLength)
                        {
                            // The radius above is the circle through both ends with height h over
                            // half-chord c: R = (c² + h²) / 2h, so c 40 and h 20 give 50. When h
                            // exceeds R the arc goes beyond a semicircle, so the large arc is
                            // chosen; for example, h 80 gives R 50. When h equals R the arc is a
                            // semicircle and stays small.
                            if (!IsLargeArc)
                            {
                                IsLargeArc = true;
                            }
                        }
                        else
                        {
                            if (IsLargeArc)
                            {
                                IsLargeArc = false;
                            }
                        }

                        // Converts the radius to image units and caps it at 10000 before storing
                        // it.
                        radius /= ControlToImageRadio;

                        //半径约束10000
                        radius = radius > 10000 ? 10000 : radius;

                        Radius = radius;
                    }
                    break;




            }
        }
        /// <summary>
        /// Control-unit size of the arc; both axes are equal because the arc is circular.
        /// </summary>
        public Size ArcSize
        {
            get
            {
                return new Size(Radius * ControlToImageRadio, Radius * ControlToImageRadio);
            }
        }

        /// <summary>
        /// 设置卡尺比例
        /// </summary>
        /// <param name="curPoint"></param>
        private void SetCaliperSize(Point curPoint, bool width, bool height)
        {

            // v1 points from the circle centre to the middle caliper, which is along its height.
            // The cursor's offset from that caliper's centre is split into a part along v1 and a
            // part across it. Each part is doubled because the dragged edge sits half a side from
            // the centre, then divided by the ratio to give image units. For example, 10 px
            // straight outward at ratio 1 gives height 20 and width 0.
            Point center = GetCenterPoint();

            Vector v1 = new Vector(RectCenterPoint.X - center.X, RectCenterPoint.Y - center.Y);
            Vector v2 = new Vector(curPoint.X - RectCenterPoint.X, curPoint.Y - RectCenterPoint.Y);

            //计算夹脚弧度
            double angle = (Math.Abs(Vector.AngleBetween(v1, v2)) * Math.PI / 180);
            //计算斜边长度
            double slash = GetDistance(curPoint.X, curPoint.Y, RectCenterPoint.X, RectCenterPoint.Y);

            //计算宽和高
            if (width)
            {
                CaliperWidth = (2 * slash * Math.Abs(Math.Sin(angle))) / ControlToImageRadio;
            }
            if (height)
            {
                CaliperHeight = (2 * slash * Math.Abs(Math.Cos(angle))) / ControlToImageRadio;
            }

        }

        private static double GetDistance(double A_x, double A_y, double B_x, double B_y)
        {
            double chaX = Math.Abs(B_x - A_x);
            double chaY = Math.Abs(B_y - A_y);
            return Math.Sqrt(chaX * chaX + chaY * chaY);
        }

        /// <summary>
        /// Runs once per drag. It detaches this drag's handlers, releases the capture and executes
        /// DataChangedCommand with the DataContext, so listeners see only the final geometry.
        /// </summary>
        private void Move_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            fe.MouseMove -= Move_MouseMove;
            fe.MouseLeftButtonUp -= Move_MouseLeftButtonUp;
            fe.ReleaseMouseCapture();
            DataChangedCommand?.Execute(this.DataContext);
        }

        /// <summary>
        /// A new display ratio changes every control-unit value derived from the image-unit
        /// properties, so the wrappers are notified and the calipers redrawn. A thickness change
        /// only needs the redraw.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.Property.Name)
            {
                case "ControlToImageRadio":
                    OnPropertyChanged("ArcSize");
                    OnPropertyChanged("Start");
                    OnPropertyChanged("End");
                    DrawCaliper();
                    break;
                case "StrokeThickness":
                    DrawCaliper();
                    break;

            }

        }
        #endregion

        #region 控件绘制

       


        /// <summary>
        /// 绘制卡尺
        /// </summary>
        private void DrawCaliper()
        {
            // Returns before the template is applied and while a paired update has suppressed
            // drawing. The canvas is cleared only after this check.
            if (drawCanvas == null || canDrawCaliper == false)
                return;

            drawCanvas.ClearVisuals();

            //无法绘制时设置为最大值
            int caliperMaxWidth = 500;
            // Out-of-range values are not drawn. A width above 500, a height above the diameter
            // while limited, or a radius shorter than half the chord is corrected on the
            // DataContext object, and drawing stops with the canvas left empty. The radius
            // correction makes the chord a diameter, so ends 100 apart force a radius of at least
            // 50.
            if (CaliperWidth > caliperMaxWidth)
            {
                (DataContext as ISectorCaliperROI).CaliperWidth = caliperMaxWidth;
                return;
            }

            if (IsLimitFlag)
            {
                double MaxHeight = 2 * Radius;

                if (CaliperHeight > MaxHeight)
                {
                    (DataContext as ISectorCaliperROI).CaliperHeight = MaxHeight;
                    return;
                }
            }

            // Both end points and Radius are in image units here, so the comparison needs no
            // ratio.
            double cir2point = GetDistance(StartPoint.X, StartPoint.Y, EndPoint.X, EndPoint.Y) / 2;

            if (Radius < cir2point)
            {
                (DataContext as ISectorCaliperROI).Radius = cir2point;
                return;
            }

            //设置画笔
            pen.Thickness = StrokeThickness;
            if (pen.Brush == null)
                pen.Brush = (Brush)GetResource("ROIBaseColor");

            Point start = Start;
            Point center = GetCenterPoint();

            //计算旋转角度
            double nagle = GetAngleRange(center);

            //计算每个卡尺的范围角度
            double itemAngle = nagle / CaliperNum;

            // The span nagle is cut into CaliperNum equal slices. Rotating Start about the centre
            // by half the span in the drawing direction gives the arc midpoint, where arcRect is
            // placed. Positive RotateTransform angles turn clockwise on screen, which is why the
            // sign follows IsClockwise.
            RotateTransform r = new RotateTransform();
            r.CenterX = center.X;
            r.CenterY = center.Y;
            r.Angle = IsClockwise ? nagle / 2 : -nagle / 2;
            Point p1 = r.Transform(start);

            arcRect.SetValue(Canvas.LeftProperty, p1.X);
            arcRect.SetValue(Canvas.TopProperty, p1.Y);

            SetArcRectAngle(p1, center);

            // Each caliper sits at the middle of its slice. A 90-degree span with 6 calipers gives
            // 15-degree slices and positions at 7.5, 22.5 and so on up to 82.5 degrees from Start.
            // GetRotate turns each rectangle so its height runs along the radius.
            for (int i = 1; i < CaliperNum + 1; i++)
            {
                double angle = itemAngle * (i - 1) + itemAngle / 2;
                angle = IsClockwise ? angle : -angle;
                r.CenterX = center.X;
                r.CenterY = center.Y;
                r.Angle = angle;
                Point p = r.Transform(start);
                double width = CaliperWidth * ControlToImageRadio;
                double height = CaliperHeight * ControlToImageRadio;

                double top = p.Y - height / 2;
                double left = p.X - width / 2;


                double rotateAngle = GetRotate(p, center);

                RotateTransform rt = new RotateTransform();
                rt.CenterX = left + width / 2;
                rt.CenterY = top + height / 2;
                rt.Angle = rotateAngle;

                DrawingVisual visual = new DrawingVisual();
                using (DrawingContext context = visual.RenderOpen())
                {
                    context.DrawRectangle(brush, pen, new Rect(new Point(left, top), new Size(width, height)));
                }
                visual.Transform = rt;

                // Integer division picks the caliper just after the midpoint for even counts (4 of
                // 6) and the exact middle for odd counts (3 of 5). That caliper is not added to
                // the canvas; the caliperRect handle stands in for it, taking its angle, position
                // and centre.
                if (i == (CaliperNum / 2 + 1))
                {
                    CaliperRotateAngle = rotateAngle;
                    caliperRect.SetValue(Canvas.TopProperty, top);
                    caliperRect.SetValue(Canvas.LeftProperty, left + width);

                    // The pivot is computed from caliperRect's laid-out ActualWidth and
                    // ActualHeight, so it depends on the template element's current size.
                    caliperRotate.CenterX = (caliperRect.ActualWidth - width) / 2;
                    caliperRotate.CenterY = (caliperRect.ActualHeight + height) / 2;
                    caliperRotate.Angle = rotateAngle;
                    RectCenterPoint = p;
                }
                else
                {
                    drawCanvas.AddVisual(visual);
                }

            }
            // Notifies the handle geometry and cursor properties. Reading a cursor rebuilds it
            // only if the middle caliper's angle has changed.
            OnPropertyChanged("RectWidth");
            OnPropertyChanged("RectHeight");
            OnPropertyChanged("RectTopLeft");
            OnPropertyChanged("TopCursor");
            OnPropertyChanged("LeftCursor");
            OnPropertyChanged("RightTopCursor");

            DrawCircle();

        }

        /// <summary>
        /// 对圆弧光标进行旋转
        /// </summary>
        /// <param name="point">当前圆弧坐标点</param>
        /// <param name="circleCenter">圆心</param>
        private void SetArcRectAngle(Point point, Point circleCenter)
        {
            // The angle is measured from straight down to the radius through the arc midpoint. The
            // cursor arrow is turned 90 degrees further, and the handle itself is turned by the
            // angle about its own centre. A new cursor is created on every call.
            Vector v = new Vector(point.X - circleCenter.X, point.Y - circleCenter.Y);



            Vector horizon = new Vector(0, 1);

            double angle = Vector.AngleBetween(horizon, v);

            System.Drawing.Bitmap image = ROIControlFrame.GetRotateImage(RectROI.GetBiArrowImage(), (int)angle + 90);
            Cursor cur = BitmapCursor.CreateBmpCursor(image);
            arcRect.Cursor = cur;




            arcRect.RenderTransformOrigin = new Point(0.5, 0.5);
            arcRect.RenderTransform = new RotateTransform(angle);


        }

        /// <summary>
        /// 获取圆心与起始点、结束点连线的角度范围
        /// </summary>
        /// <param name="circleCenter"></param>
        /// <returns></returns>
        private double GetAngleRange(Point circleCenter)
        {
            // AngleBetween returns a signed angle within ±180 degrees, so the absolute value is
            // the minor span. The large arc takes the remainder; for example, 60 becomes 300.
            Vector v_start = new Vector(Start.X - circleCenter.X, Start.Y - circleCenter.Y);
            Vector v_end = new Vector(End.X - circleCenter.X, End.Y - circleCenter.Y);


            double angle = Math.Abs(Vector.AngleBetween(v_start, v_end));

            return IsLargeArc ? 360 - angle : angle;
        }

        /// <summary>
        /// 计算圆心坐标
        /// </summary>
        /// <returns></returns>
        private Point GetCenterPoint()
        {
            // Builds a normal to the chord that points along the chord turned by +90 degrees,
            // (-chord.Y, chord.X). Dividing by chord.X reverses that orientation when chord.X is
            // negative, and the negation restores it. A vertical chord uses (-1,0) or (1,0)
            // directly.
            Vector chord = new Vector(End.X - Start.X, End.Y - Start.Y);

            Vector perpendicular;

            if (chord.X != 0)
            {
                perpendicular = new Vector(-chord.Y / chord.X, 1);

                if (chord.X < 0)
                {
                    perpendicular.Negate();
                }
            }
            else
            {
                perpendicular = new Vector(-1, 0);

                if (chord.Y < 0)
                {
                    perpendicular.Negate();
                }
            }


            // Large clockwise arcs and small counterclockwise arcs put the centre on the other
            // side of the chord.
            if (IsLargeArc && IsClockwise) //大圆弧、顺时针方向，取反操作
            {
                perpendicular.Negate();
            }
            else if (!IsLargeArc && !IsClockwise)//小圆弧、逆时针方
            {
                perpendicular.Negate();
            }
            perpendicular.Normalize();
            // The centre lies on the normal at distance √(R² − c²) from the chord midpoint, with R
            // in control units. For example, ends (0,0) and (80,0) with R 50, small and clockwise,
            // give normal (0,1), distance 30 and centre (40,30). The absolute value keeps the root
            // real when R is below c. When the ends coincide, the centre is R away from them.
            double length1 = chord.Length / 2;
            double length2 = Radius * ControlToImageRadio;

            double length3 = Math.Sqrt(Math.Abs(length2 * length2 - length1 * length1));
            Point center = new Point((End.X + Start.X) / 2, (End.Y + Start.Y) / 2);

            return center + perpendicular * length3;
        }

        /// <summary>
        /// 获取卡尺矩形对圆形旋转角度
        /// </summary>
        /// <param name="p"></param>
        /// <param name="center"></param>
        /// <returns></returns>
        private double GetRotate(Point p, Point center)
        {
            // Returns the signed angle from straight up to the point's radius: 0 at the top of the
            // circle and 90 on the right. A rectangle rotated by this angle has its height along
            // the radius.
            Vector v1 = new Vector(p.X - center.X, p.Y - center.Y);
            Vector v2 = new Vector(0, -1);
            double angle = Vector.AngleBetween(v2, v1);
            return angle;
        }

        /// <summary>
        /// 绘制完整圆形
        /// </summary>
        private void DrawCircle()
        {
            // Flags a full circle only when the stored ends coincide and the large arc is
            // selected; CircleCenter is then re-notified for the circle display.
            if (StartPoint == EndPoint && IsLargeArc)
            {
                IsCircle = true;
                OnPropertyChanged("CircleCenter");
            }
            else
            {
                IsCircle = false;
            }
        }
        #endregion
    }
}
