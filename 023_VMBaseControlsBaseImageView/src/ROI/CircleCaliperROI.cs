/*
 * Shows a circular region of interest on an image view as a circle with a ring of evenly spaced
 * caliper boxes, and lets the user draw it and then edit it with the mouse. The static Draw method
 * hooks the parent's mouse events: moving sets a preview radius from the start point, and
 * releasing converts the preview to image units, fills a new ICircleCaliperROI with default
 * caliper settings and unhooks itself. On an instance, changes to the radius, centre, start angle
 * and caliper size properties each run some of ChangeContainerSize, ChangeContainerPosition and
 * DrawCaliper, which lay out a square container and redraw every box. Image values become control
 * pixels by multiplying by ControlToImageRadio, and mouse offsets go back by dividing by it.
 * DrawCaliper stores the centre of one handle box in RectCenterPoint, which the drag code,
 * SetCaliperSize and the cursor properties all read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using VMControls.RenderInterface;
using Drawing = System.Drawing;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// The template must supply the named parts move, sizeRect, caliperRect, left, top, right,
    /// bottom and drawCanvas, and DrawCaliper draws nothing until OnApplyTemplate has found them.
    /// </summary>
    [ROIDisplayForInterfaceType(typeof(ICircleCaliperROI))]
    public class CircleCaliperROI : ROIControlBase
    {
        static CircleCaliperROI()
        {
            // Makes WPF look up the default style, and so the template holding the named parts, by
            // this type rather than by the base type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CircleCaliperROI), new FrameworkPropertyMetadata(typeof(CircleCaliperROI)));
        }
        /// <summary>
        /// Disposes the three cached cursors; any of them is still null if its getter was never
        /// read.
        /// </summary>
        ~CircleCaliperROI()
        {
            _TopCursor?.Dispose();
            _LeftCursor?.Dispose();
            _RightTopCursor?.Dispose();
        }
        #region 游标尺与调整控件位置的绑定属性
        /// <summary>
        /// ROIControl宽度
        /// </summary>
        public double RectWidth
        {
            get
            {
                // Caliper box width in control pixels; CaliperWidth 5 at ControlToImageRadio 2
                // gives 10.
                return CaliperWidth * ControlToImageRadio;
            }
        }
        /// <summary>
        /// ROIControl高度
        /// </summary>
        public double RectHeight
        {
            get
            {
                return CaliperHeight * ControlToImageRadio;
            }
        }
        /// <summary>
        /// ROIControl左上角坐标
        /// </summary>
        public Point RectTopLeft
        {
            get
            {
                // Steps back half the box size from RectCenterPoint, the handle box centre
                // recorded by DrawCaliper.
                return new Point(RectCenterPoint.X - RectWidth / 2, RectCenterPoint.Y - RectHeight / 2);
            }
        }
        /// <summary>
        /// Angle the cached cursor was built for; starting at NaN forces a build on the first read,
        /// since NaN compares unequal to every angle.
        /// </summary>
        double LeftCursorAngle = double.NaN;
        Cursor _LeftCursor;
        /// <summary>
        /// ROIControl左顶点Cursor
        /// </summary>
        public Cursor LeftCursor
        {
            get
            {
                // Rebuilds only when the caliper angle differs from the cached one, disposing the
                // old cursor first; the bitmap rotation uses the angle truncated to whole degrees.
                if (LeftCursorAngle != CaliperRotateAngle)
                {
                    LeftCursorAngle = CaliperRotateAngle;
                    _LeftCursor?.Dispose();
                    Drawing.Bitmap bitmapLeft = ROIControlFrame.GetRotateImage(RectROI.GetBiArrowImage(), (int)CaliperRotateAngle);
                    _LeftCursor = BitmapCursor.CreateBmpCursor(bitmapLeft) as Cursor;
                }
                return _LeftCursor;
            }
        }
        double TopCursorAngle = double.NaN;
        Cursor _TopCursor;
        /// <summary>
        /// ROIControl上顶点Cursor
        /// </summary>
        public Cursor TopCursor
        {
            get
            {
                if (TopCursorAngle != CaliperRotateAngle)
                {
                    TopCursorAngle = CaliperRotateAngle;
                    _TopCursor?.Dispose();
                    // Same caching as LeftCursor, with the arrow turned 90 degrees beyond the left
                    // cursor's angle.
                    Drawing.Bitmap bitmapTop = ROIControlFrame.GetRotateImage(RectROI.GetBiArrowImage(), (int)CaliperRotateAngle + 90);
                    _TopCursor = BitmapCursor.CreateBmpCursor(bitmapTop) as Cursor;
                }
                return _TopCursor;
            }
        }
        double RightTopCursorAngle = double.NaN;
        Cursor _RightTopCursor;
        /// <summary>
        /// ROIControl右上顶点Cursor
        /// </summary>
        public Cursor RightTopCursor
        {
            get
            {
                if (RightTopCursorAngle != CaliperRotateAngle)
                {
                    RightTopCursorAngle = CaliperRotateAngle;
                    _RightTopCursor?.Dispose();
                    // Same caching, with the arrow turned 45 degrees back from the left cursor's
                    // angle.
                    Drawing.Bitmap bitmapRgihtTop = ROIControlFrame.GetRotateImage(RectROI.GetBiArrowImage(), (int)CaliperRotateAngle - 45);
                    _RightTopCursor = BitmapCursor.CreateBmpCursor(bitmapRgihtTop) as Cursor;
                }
                return _RightTopCursor;
            }
        }
        #endregion

        #region ROI属性
        /// <summary>
        /// 绘制整体相关 
        /// </summary>
        private static CircleCaliperROISubstitute ROISubstitute;

        /// <summary>
        /// 开始绘制圆形卡尺
        /// </summary>
        /// <param name="parent">绘制所在的容器</param>
        /// <param name="roiDataType">ROI数据类型</param>
        public static void Draw(FrameworkElement parent, Type roiDataType)
        {
            BaseBeforeDraw(parent, roiDataType);
            // The substitute is static, so only one circle can be drawn at a time, and both parent
            // handlers work on it.
            ROISubstitute = new CircleCaliperROISubstitute();
            // The preview starts at mouseOffset; Parent_MouseMove measures its radius from the
            // same point.
            ROISubstitute.CenterPoint = mouseOffset;
            BaseAfterDraw(ROISubstitute, parent);
            // Handlers go on the parent because no ROI control exists yet;
            // Parent_MouseLeftButtonUp removes them once an ROI is created.
            parent.MouseMove += Parent_MouseMove;
            parent.MouseLeftButtonUp += Parent_MouseLeftButtonUp;
        }

        private static void Parent_MouseMove(object sender, MouseEventArgs e)
        {
            // Ignores events that arrive when no drawing has started.
            if (ROISubstitute == null)
                return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!IsMoved)
                {
                    IsMoved = true;
                }
            }
            // Radius is the distance from the start point to the cursor in the parent's
            // coordinates: start (100,100) and cursor (130,140) give 50.
            Point curPoint = e.GetPosition(sender as IInputElement);
            ROISubstitute.Radius = (curPoint - mouseOffset).Length;
        }

        private static void Parent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ROISubstitute == null)
                return;
            // A release with a positive radius counts as a finished drag even if no pressed move
            // was seen; with zero radius and no movement the method returns and no ROI is created.
            if (!IsMoved && ROISubstitute.Radius > 0d)
            {
                IsMoved = true;
            }
            if (!IsMoved)
                return;
            Point center = ROISubstitute.CenterPoint;
            double radius = ROISubstitute.Radius;
            double radio = ROISubstitute.ControlToImageRadio;
            ICircleCaliperROI roi = Activator.CreateInstance(drawRoiType) as ICircleCaliperROI;
            // Divides by ControlToImageRadio to get image coordinates, then shifts by half a
            // pixel, which ChangeContainerPosition adds back: (201,101) at ratio 2 becomes
            // (100,50).
            roi.CenterPoint = new Point(center.X / radio - 0.5, center.Y / radio - 0.5);
            roi.Radius = radius / radio;
            // Defaults for a new ROI: 30 boxes, each 5 image pixels wide and a third of the radius
            // in height, so radius 60 gives height 20.
            roi.CaliperNum = 30u;
            roi.CaliperHeight = roi.Radius / 3d;
            roi.CaliperWidth = 5d;
            CompleteDraw(roi);
            FrameworkElement element = sender as FrameworkElement;
            // The sender is the parent that Draw attached these handlers to.
            element.MouseMove -= Parent_MouseMove;
            element.MouseLeftButtonUp -= Parent_MouseLeftButtonUp;
            BaseFinishDraw(ROISubstitute, element, null);
        }

        /// <summary>
        /// 外框容器宽度
        /// </summary>
        public static readonly DependencyProperty ContainerWidthProperty =
            DependencyProperty.Register("ContainerWidth", typeof(double), typeof(CircleCaliperROI), new PropertyMetadata(0.0, null));

        /// <summary>
        /// Side of the square container in control pixels, set by ChangeContainerSize; DrawCaliper
        /// places boxes around its centre.
        /// </summary>
        public double ContainerWidth
        {
            get { return (double)GetValue(ContainerWidthProperty); }
            set { SetValue(ContainerWidthProperty, value); }
        }
        /// <summary>
        /// 外框容器高度
        /// </summary>
        public static readonly DependencyProperty ContainerHeightProperty =
            DependencyProperty.Register("ContainerHeight", typeof(double), typeof(CircleCaliperROI), new PropertyMetadata(0.0, null));

        public double ContainerHeight
        {
            get { return (double)GetValue(ContainerHeightProperty); }
            set { SetValue(ContainerHeightProperty, value); }
        }
        /// <summary>
        /// 圆半径
        /// </summary>
        public static readonly DependencyProperty CircleRadiusProperty =
            DependencyProperty.Register("CircleRadius", typeof(double), typeof(CircleCaliperROI),
                new PropertyMetadata(0d, new PropertyChangedCallback(OnCircleRadiusChanged)));

        public double CircleRadius
        {
            get { return (double)GetValue(CircleRadiusProperty); }
            set { SetValue(CircleRadiusProperty, value); }
        }
        /// <summary>
        /// A radius change resizes the container and also moves it, since its top-left corner
        /// depends on the radius, then redraws the boxes.
        /// </summary>
        static void OnCircleRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ROI = d as CircleCaliperROI;
            ROI.ChangeContainerSize();
            ROI.ChangeContainerPosition();
            ROI.DrawCaliper();
        }
        /// <summary>
        /// 起始角度
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(CircleCaliperROI),
                new PropertyMetadata(0d, new PropertyChangedCallback(OnStartAngleChanged)));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }
        /// <summary>
        /// The start angle only turns the ring of boxes, so the container stays as it is.
        /// </summary>
        static void OnStartAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ROI = d as CircleCaliperROI;
            ROI.DrawCaliper();
        }
        /// <summary>
        /// 圆中心点
        /// </summary>
        public static readonly DependencyProperty CircleCenterPointProperty =
            DependencyProperty.Register("CircleCenterPoint", typeof(Point), typeof(CircleCaliperROI),
                new PropertyMetadata(new Point(), new PropertyChangedCallback(OnCircleCenterPointChanged)));

        public Point CircleCenterPoint
        {
            get { return (Point)GetValue(CircleCenterPointProperty); }
            set { SetValue(CircleCenterPointProperty, value); }
        }
        /// <summary>
        /// Moving the centre only shifts the container; boxes are laid out relative to it, so no
        /// redraw is needed.
        /// </summary>
        static void OnCircleCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ROI = d as CircleCaliperROI;
            ROI.ChangeContainerPosition();
        }
        #endregion
        #region 游标尺调整区域相应方法
        private Grid move;
        private Rectangle sizeRect;
        private Rectangle caliperRect;
        private DrawingCanvas drawCanvas;
        /// <summary>
        /// Cursor position in parent coordinates at the last drag step; the move and radius cases
        /// update it so each step applies only the new offset.
        /// </summary>
        private Point clickPoint;
        private ImageViewItemsPage parent;
        private Rectangle left;//左上角框选
        private Rectangle top;//上边框框选
        private Rectangle right;//右上角框选
        private Rectangle bottom;//底边框框选
        /// <summary>
        /// Accumulated across sizeRect drag steps and written back to CircleRadius.
        /// </summary>
        private double curRadius;//保存当前的半径

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each named part is used without a null check, so the template must define all of
            // them.
            move = Template.FindName("move", this) as Grid;
            move.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            sizeRect = Template.FindName("sizeRect", this) as Rectangle;
            sizeRect.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            caliperRect = Template.FindName("caliperRect", this) as Rectangle;
            // The handle box gets the shared caliperRotate, which DrawCaliper changes in place
            // instead of replacing.
            caliperRect.RenderTransform = caliperRotate;
            caliperRect.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            drawCanvas = Template.FindName("drawCanvas", this) as DrawingCanvas;
            // Drag positions are measured against the enclosing ImageViewItemsPage, because this
            // control itself moves while its centre is dragged.
            parent = Apps.UIHelper.Extern.UIHelper.GetParent<ImageViewItemsPage>(this);
            left = Template.FindName("left", this) as Rectangle;
            left.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            top = Template.FindName("top", this) as Rectangle;
            top.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            right = Template.FindName("right", this) as Rectangle;
            right.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            bottom = Template.FindName("bottom", this) as Rectangle;
            bottom.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            // Draws once here because changes made while drawCanvas was still null drew nothing.
            DrawCaliper();
        }
        /// <summary>
        /// 鼠标左键按下鼠标按下的Rect
        /// </summary>
        /// <param name="sender">调节整体的Rect</param>
        /// <param name="e">鼠标按下</param>
        private void Move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement obj = sender as FrameworkElement;
            clickPoint = e.GetPosition(parent);
            // Radius snapshot that the sizeRect case then adjusts step by step.
            curRadius = CircleRadius;
            // Capture keeps move and release events coming to the pressed part even when the
            // cursor leaves it; the handlers exist only for this drag.
            obj.CaptureMouse();
            obj.MouseMove += Move_MouseMove;
            obj.MouseLeftButtonUp += Move_MouseLeftButtonUp;
            // Marking the press handled stops it from bubbling up to the parent.
            e.Handled = true;
        }
        /// <summary>
        /// 鼠标拖动,其中调整区域进行相应改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Move_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves without the left button do nothing; the handlers stay attached until release.
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            FrameworkElement obj = sender as FrameworkElement;
            Point curPoint = e.GetPosition(parent);                                           //当前鼠标位置
            // Offset since the last step in image units: a 10-pixel drag at ratio 2 gives 5.
            Vector offset = (curPoint - clickPoint) / ControlToImageRadio;
            bool IsLeft = false;
            // Compares in image units whether the cursor is left of the circle centre, which sets
            // the sign of the radius change.
            if (curPoint.X / ControlToImageRadio < CircleCenterPoint.X)
            {
                IsLeft = true;
            }
            // The pressed part's Name picks the edit, so the template's part names must match
            // these strings.
            switch (obj.Name)                                                //根据当前拖动的Rect触发事件
            {
                case "move":
                    CircleCenterPoint += offset;
                    clickPoint = curPoint;
                    break;
                case "sizeRect":
                    // A non-positive radius is raised to 1, because normalizing a zero vector
                    // gives no usable direction.
                    if (curRadius <= 0d)
                    {
                        curRadius = 1d;
                    }
                    // v is (1,0), or (-1,0) left of centre, so the dot product takes the
                    // horizontal offset, signed so that dragging away from the centre grows the
                    // radius: at ratio 2, a 10-pixel drag right on the right side adds 5.
                    Vector v = new Vector(curRadius, 0);
                    v.Normalize();
                    if (IsLeft)
                    {
                        v.Negate();
                    }
                    curRadius += offset * v;
                    // The absolute value keeps the radius positive when a drag crosses the centre.
                    curRadius = Math.Abs(curRadius);
                    CircleRadius = curRadius;
                    clickPoint = curPoint;
                    break;
                // Box size edits use the absolute cursor position rather than an offset, so
                // clickPoint is not updated here.
                case "caliperRect":
                    SetCaliperSize(curPoint, true, true);
                    break;
                // Top and bottom handles change only the radial height, left and right handles
                // only the width across the radius.
                case "top":
                case "bottom":
                    SetCaliperSize(curPoint, false, true);
                    break;
                case "left":
                case "right":
                    SetCaliperSize(curPoint, true, false);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 根据拖动位置设置卡尺大小
        /// </summary>
        /// <param name="curPoint">当前坐标</param>
        /// <param name="width">是否修改宽度</param>
        /// <param name="height">是否修改高度</param>
        private void SetCaliperSize(Point curPoint, bool width, bool height)
        {
            // Converts to this control's coordinates, in which RectCenterPoint and the container
            // centre are measured.
            curPoint = parent.TranslatePoint(curPoint, this);
            // v1 points from the circle centre to the handle box centre, along the box's radial
            // axis; v2 points from the box centre to the cursor.
            Vector v1 = new Vector(RectCenterPoint.X - ContainerWidth / 2, RectCenterPoint.Y - ContainerHeight / 2);
            Vector v2 = new Vector(curPoint.X - RectCenterPoint.X, curPoint.Y - RectCenterPoint.Y);
            // Vector.AngleBetween returns degrees; this angle splits the cursor distance into
            // parts across and along the radius.
            double radian = Math.Abs(Vector.AngleBetween(v1, v2)) * Math.PI / 180;
            double length = GetDistance(curPoint.X, curPoint.Y, RectCenterPoint.X, RectCenterPoint.Y);
            if (width)
            {
                // Each size is twice its part, since the box is centred on RectCenterPoint. With
                // the box straight above the centre and the cursor 10 right and 20 up from its
                // centre, the distance is about 22.36, so width is 20 and height 40 control pixels
                // before dividing by the ratio.
                CaliperWidth = 2 * length * Math.Abs(Math.Sin(radian)) / ControlToImageRadio;
            }
            if (height)
            {
                CaliperHeight = 2 * length * Math.Abs(Math.Cos(radian)) / ControlToImageRadio;
            }
        }
        /// <summary>
        /// Euclidean distance; the Abs calls don't change the result because the differences are
        /// squared.
        /// </summary>
        double GetDistance(double A_x, double A_y, double B_x, double B_y)
        {
            double x = Math.Abs(B_x - A_x);
            double y = Math.Abs(B_y - A_y);
            return Math.Sqrt(x * x + y * y);
        }
        /// <summary>
        /// 鼠标抬起事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Move_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Detaches the drag handlers and releases capture on the part that was pressed.
            FrameworkElement obj = sender as FrameworkElement;
            obj.MouseMove -= Move_MouseMove;
            obj.MouseLeftButtonUp -= Move_MouseLeftButtonUp;
            obj.ReleaseMouseCapture();

            // The data command runs once per finished drag, not on every move.
            DataChangedCommand?.Execute(this.DataContext);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.Property.Name)
            {
                // A ratio change rescales every control-pixel size and position, so container and
                // boxes are all recomputed; a stroke change only needs a redraw.
                case "ControlToImageRadio":
                    ChangeContainerSize();
                    ChangeContainerPosition();
                    DrawCaliper();
                    break;
                case "StrokeThickness":
                    DrawCaliper();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The container is a square whose side is the diameter in control pixels: radius 50 at
        /// ratio 2 gives 200.
        /// </summary>
        private void ChangeContainerSize()
        {
            //修改外框容器的宽高
            ContainerWidth = CircleRadius * ControlToImageRadio * 2;
            ContainerHeight = ContainerWidth;
        }
        /// <summary>
        /// Top-left in control pixels, with the half pixel that undoes the shift in
        /// Parent_MouseLeftButtonUp: centre (100,50) and radius 30 at ratio 2 give (141,41).
        /// </summary>
        private void ChangeContainerPosition()
        {
            //修改外框容器的位置
            double x = (CircleCenterPoint.X - CircleRadius + 0.5) * ControlToImageRadio;
            double y = (CircleCenterPoint.Y - CircleRadius + 0.5) * ControlToImageRadio;
            ContainerPosition = new Point(x, y);
        }
        /// <summary>
        /// 卡尺宽度
        /// </summary>
        public double CaliperHeight
        {
            // Size of each box along the radius in image pixels, since GetRotate turns each box so
            // its height runs from the centre outward.
            get { return (double)GetValue(CaliperHeightProperty); }
            set { SetValue(CaliperHeightProperty, value); }
        }

        /// <summary>
        /// No default is given, so the value starts at 0; every change redraws the ring.
        /// </summary>
        public static readonly DependencyProperty CaliperHeightProperty =
            DependencyProperty.Register("CaliperHeight", typeof(double), typeof(CircleCaliperROI),
                new PropertyMetadata(new PropertyChangedCallback(OnCaliperHeightChanged)));

        static void OnCaliperHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CircleCaliperROI).DrawCaliper();
        }
        /// <summary>
        /// 卡尺长度
        /// </summary>
        public double CaliperWidth
        {
            // Size of each box across the radius in image pixels; DrawCaliper caps it at
            // CaliperMaxLength.
            get { return (double)GetValue(CaliperWidthProperty); }
            set { SetValue(CaliperWidthProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CaliperWidth.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CaliperWidthProperty =
            DependencyProperty.Register("CaliperWidth", typeof(double), typeof(CircleCaliperROI),
                new PropertyMetadata(new PropertyChangedCallback(OnCaliperWidthChanged)));

        static void OnCaliperWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CircleCaliperROI).DrawCaliper();
        }
        /// <summary>
        /// 卡尺数量
        /// </summary>
        public uint CaliperNum
        {
            // Number of boxes spaced evenly around the circle; with 0 the drawing loop never runs,
            // so the canvas is only cleared.
            get { return (uint)GetValue(CaliperNumProperty); }
            set { SetValue(CaliperNumProperty, value); }
        }

        public static readonly DependencyProperty CaliperNumProperty =
            DependencyProperty.Register("CaliperNum", typeof(uint), typeof(CircleCaliperROI),
                new PropertyMetadata(new PropertyChangedCallback(OnCaliperNumChanged)));

        static void OnCaliperNumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CircleCaliperROI).DrawCaliper();
        }
        /// <summary>
        /// 根据卡尺的高度与半径做长度限制
        /// </summary>
        public bool IsLimitFlag
        {
            // When true, which is the default, DrawCaliper caps CaliperHeight at the circle's
            // diameter.
            get { return (bool)GetValue(IsLimitFlagProperty); }
            set { SetValue(IsLimitFlagProperty, value); }
        }

        public static readonly DependencyProperty IsLimitFlagProperty =
            DependencyProperty.Register("IsLimitFlag", typeof(bool), typeof(CircleCaliperROI),
                new PropertyMetadata(true));

        /// <summary>
        /// 最上方中心点坐标
        /// </summary>
        Point RectCenterPoint;
        /// <summary>
        /// 绘制的卡尺角度
        /// </summary>
        public double CaliperRotateAngle
        {
            // Handle box angle in degrees, set by DrawCaliper from GetRotate; the cursor getters
            // rebuild their bitmaps when it changes.
            get { return (double)GetValue(CaliperRotateAngleProperty); }
            set { SetValue(CaliperRotateAngleProperty, value); }
        }

        public static readonly DependencyProperty CaliperRotateAngleProperty =
            DependencyProperty.Register("CaliperRotateAngle", typeof(double), typeof(CircleCaliperROI),
             new PropertyMetadata());
        /// <summary>
        /// Shared with the template's handle box from OnApplyTemplate onward; DrawCaliper changes
        /// its centre and angle.
        /// </summary>
        RotateTransform caliperRotate = new RotateTransform();
        /// <summary>
        /// Boxes are drawn as outlines with a transparent fill.
        /// </summary>
        Brush brush = Brushes.Transparent;
        Pen pen = new Pen();
        /// <summary>
        /// Upper bound for CaliperWidth in image pixels.
        /// </summary>
        const int CaliperMaxLength = 500;

        private void DrawCaliper()
        {
            // Calls made before OnApplyTemplate finds the canvas do nothing.
            if (drawCanvas == null)
                return;
            // Each call rebuilds every box visual from scratch.
            drawCanvas.ClearVisuals();
            // A non-positive radius zeroes both sizes on the DataContext object rather than on
            // this control, hides the handle box and resets RectCenterPoint before notifying.
            if (CircleRadius <= 0)
            {
                (DataContext as ICircleCaliperROI).CaliperWidth = 0;
                (DataContext as ICircleCaliperROI).CaliperHeight = 0;
                RectCenterPoint = new Point(0, 0);
                caliperRect.Visibility = Visibility.Hidden;
                SetRect();
                return;
            }
            if (caliperRect.Visibility == Visibility.Hidden)
            {
                caliperRect.Visibility = Visibility.Visible;
            }
            int maxvalue = CaliperMaxLength;
            // An over-long width is written to the DataContext object, not this control, and this
            // pass ends without drawing.
            if (CaliperWidth > maxvalue)
            {
                (DataContext as ICircleCaliperROI).CaliperWidth = maxvalue;
                return;
            }       //卡尺长度最大为500
            if (IsLimitFlag)
            {
                // Height is capped at the diameter in image pixels, so radius 40 allows at most
                // 80; the cap again goes to the data object and ends this pass.
                double maxValue = 2 * CircleRadius;
                if (CaliperHeight > maxValue)
                {
                    (DataContext as ICircleCaliperROI).CaliperHeight = maxValue;
                    return;
                }
            }   //高度不能大于卡尺半径的两倍
            pen.Thickness = StrokeThickness;//画笔和画刷
            // The pen brush is read from the ROIBaseColor resource only the first time, while the
            // thickness is refreshed on every call.
            if (pen.Brush == null)
            {
                pen.Brush = (Brush)GetResource("ROIBaseColor");
            }
            // Boxes get equal slots: 30 boxes give 12 degrees each.
            double increment = 360d / CaliperNum;
            double handleIndex = Math.Ceiling(CaliperNum * 3u / 4d - StartAngle / increment);
            // Wraps the index into 1..CaliperNum, adding CaliperNum because % keeps the sign of a
            // negative value: with 30 boxes and StartAngle 300 the raw index ceil(22.5 - 25) = -2
            // becomes 28, whose angle 12*27 + 6 + 300 = 630 is again straight above.
            handleIndex = ((handleIndex - 1) % CaliperNum + CaliperNum) % CaliperNum + 1;
            for (int i = 1; i <= CaliperNum; i++)
            {
                // Each box sits in the middle of its slot, offset by StartAngle; with 12-degree
                // slots the first is at 6 degrees plus the start angle.
                double angle = increment * (i - 1) + increment / 2 + StartAngle;                            //需要换算的角度
                RotateTransform rt = new RotateTransform();
                rt.CenterX = ContainerWidth / 2;
                rt.CenterY = ContainerWidth / 2;
                rt.Angle = angle;
                // Rotates the container's rightmost point about its centre; WPF angles turn
                // clockwise on screen, so in a 200-pixel container angle 90 gives (100,200), the
                // bottom.
                Point po = rt.Transform(new Point(ContainerWidth, ContainerHeight / 2));                    //根据角度计算出矩形中心点的坐标
                // Box size in control pixels; the rectangle is drawn axis-aligned around po and
                // then rotated about its own centre.
                double containerWidth = CaliperWidth * ControlToImageRadio;                                 //根据CaliperWidth和CaliperHeight属性算出矩形的宽高
                double containerHeight = CaliperHeight * ControlToImageRadio;
                double top = po.Y - containerHeight / 2;                                                        //矩形的Y值
                double left = po.X - containerWidth / 2;                                                          //矩形的X值
                // GetRotate turns the box so its height runs along the radius.
                double rotateAng = GetRotate(po);                                                           //矩形旋转的角度
                RotateTransform rttt = new RotateTransform();
                rttt.CenterX = left + containerWidth / 2;
                rttt.CenterY = top + containerHeight / 2;
                rttt.Angle = rotateAng;
                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext dc = dv.RenderOpen())
                {
                    dc.DrawRectangle(brush, pen, new Rect(new Point(left, top), new Size(containerWidth, containerHeight)));
                }
                dv.Transform = rttt;
                // Exactly one box, whose index comes from this formula, is drawn with the template
                // rectangle so it carries the drag handles and a single RotateTransform. Every
                // other box becomes a plain visual. For example, with CaliperNum 30 and StartAngle
                // 0, increment is 12 and the index is ceil(22.5) = 23. Its centre angle is 12*22 +
                // 6 = 270, which puts it straight above the centre. The index is wrapped into
                // 1..CaliperNum, so some box always matches.
                if (i == handleIndex)     //第一个卡尺用矩形，目的是只用一个rotate
                {
                    // The handle box takes this angle, and RectCenterPoint takes this box's
                    // centre, for SetCaliperSize and the cursors.
                    CaliperRotateAngle = rotateAng;
                    // Position and rotation centre use caliperRect's rendered ActualWidth and
                    // ActualHeight, so how they line up depends on the template's sizing of it.
                    caliperRect.SetValue(Canvas.TopProperty, (object)top);
                    caliperRect.SetValue(Canvas.LeftProperty, (object)(left + containerWidth));
                    caliperRotate.CenterX = (caliperRect.ActualWidth - containerWidth) / 2;
                    caliperRotate.CenterY = (caliperRect.ActualHeight + containerHeight) / 2;
                    caliperRotate.Angle = CaliperRotateAngle;
                    RectCenterPoint = po;
                }
                else
                    drawCanvas.AddVisual(dv);
                // Called inside the loop, so the notifications are raised once per box.
                SetRect();
            }
        }

        /// <summary>
        /// Raises change notifications for the computed handle properties, which have no dependency
        /// properties of their own; the cursor getters then rebuild only if the angle changed.
        /// </summary>
        private void SetRect()
        {
            OnPropertyChanged("RectWidth");
            OnPropertyChanged("RectHeight");
            OnPropertyChanged("RectTopLeft");
            OnPropertyChanged("TopCursor");
            OnPropertyChanged("LeftCursor");
            OnPropertyChanged("RightTopCursor");
        }

        /// <summary>
        /// 计算角度
        /// </summary>
        /// <param name="p">当前点</param>
        /// <returns>角度值</returns>
        double GetRotate(Point p)
        {
            // Signed angle in degrees from straight up to the line from the container centre to p:
            // a point above gives 0, one to the right 90, one below 180.
            Vector v1 = new Vector(p.X - ContainerWidth / 2, p.Y - ContainerHeight / 2);
            Vector v2 = new Vector(0, -1);
            double angle = Vector.AngleBetween(v2, v1);
            return angle;
        }
        #endregion
    }
}
