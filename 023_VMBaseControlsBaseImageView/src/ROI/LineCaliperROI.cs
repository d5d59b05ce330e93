/*
 * Displays a line region of interest as an arrow with evenly spaced caliper rectangles along it,
 * and lets the user create one with the mouse and then move or resize it. Creation runs through
 * static handlers: Draw attaches MouseMove and MouseDown to the parent, a shared static substitute
 * follows the cursor, and the next press converts its control-space endpoints to image units and
 * passes a new data object to CompleteDraw. Editing runs through the template parts: a left press
 * captures the mouse and records the press point and current endpoints, each move is routed by the
 * pressed element's name, and release executes DataChangedCommand. Changes to the endpoints,
 * caliper size, count, scale or stroke thickness all end in DrawCaliper, which rebuilds the
 * visuals and raises change notifications for the derived geometry and cursor properties.
 */
using Apps.UIHelper.Extern;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using VMControls.RenderInterface;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Cursor = System.Windows.Input.Cursor;
using Size = System.Windows.Size;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// Bound to ILineCaliperROI data. StartPoint, EndPoint, CaliperWidth and CaliperHeight hold
    /// image-space values, which are multiplied by ControlToImageRadio for display; Start, End and
    /// the Rect properties expose the control-space results.
    /// </summary>
    [ROIDisplayForInterfaceType(typeof(ILineCaliperROI))]
    public class LineCaliperROI : ROIControlBase
    {
        /// <summary>
        /// 默认卡尺宽度
        /// </summary>
        public const double DefaultCaliperWidth = 5;
        /// <summary>
        /// Shared by all instances during interactive creation, so only one line can be drawn at a
        /// time; the static mouse handlers return early while it is null.
        /// </summary>
        static LineCaliperROISubstitute ROISubstitute;
        /// <summary>
        /// Holds the angle each cached cursor was built for. NaN compares unequal to every value,
        /// so the first read of each cursor property always builds its bitmap.
        /// </summary>
        double LeftCursorAngle = double.NaN;
        double TopCursorAngle = double.NaN;
        double RightTopCursorAngle = double.NaN;

        public static readonly DependencyProperty ContainerWidthProperty =
            DependencyProperty.Register("ContainerWidth", typeof(double), typeof(LineCaliperROI), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ContainerHeightProperty =
            DependencyProperty.Register("ContainerHeight", typeof(double), typeof(LineCaliperROI), new PropertyMetadata(0.0));
        /// <summary>
        /// Changing StartPoint or EndPoint raises a notification for the derived Start or End and
        /// then redraws.
        /// </summary>
        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register("StartPoint", typeof(Point), typeof(LineCaliperROI), new PropertyMetadata(new Point(0, 0), OnStartPointChanged));
        public static readonly DependencyProperty EndPointProperty =
            DependencyProperty.Register("EndPoint", typeof(Point), typeof(LineCaliperROI), new PropertyMetadata(new Point(0, 0), OnEndPointChanged));
        /// <summary>
        /// No default value is given, so CaliperHeight, CaliperWidth and CaliperNum start at zero;
        /// every change redraws the calipers.
        /// </summary>
        public static readonly DependencyProperty CaliperHeightProperty =
            DependencyProperty.Register("CaliperHeight", typeof(double), typeof(LineCaliperROI), new PropertyMetadata(OnCaliperHeightChanged));
        public static readonly DependencyProperty CaliperWidthProperty =
            DependencyProperty.Register("CaliperWidth", typeof(double), typeof(LineCaliperROI), new PropertyMetadata(OnCaliperWidthChanged));
        public static readonly DependencyProperty CaliperNumProperty =
            DependencyProperty.Register("CaliperNum", typeof(uint), typeof(LineCaliperROI), new PropertyMetadata(OnCaliperNumChanged));
        /// <summary>
        /// Has no change callback: DrawCaliper writes it from the endpoints on every redraw, and
        /// the cursor getters read it.
        /// </summary>
        public static readonly DependencyProperty CaliperRotateAngleProperty =
            DependencyProperty.Register("CaliperRotateAngle", typeof(double), typeof(LineCaliperROI));

        static LineCaliperROI()
        {
            // Makes the control look up its default style by its own type; the named parts read in
            // OnApplyTemplate come from that template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LineCaliperROI), new FrameworkPropertyMetadata(typeof(LineCaliperROI)));
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~LineCaliperROI()
        {
            // Releases the cursors built by the rotating-cursor getters; any of them may never
            // have been created.
            _TopCursor?.Dispose();
            _LeftCursor?.Dispose();
            _RightTopCursor?.Dispose();
        }
        /// <summary>
        /// 图形绘制前
        /// </summary>
        /// <param name="parent">绘制父容器</param>
        /// <param name="roiDataType">图形绘制后对应数据类型</param>
        public static void Draw(FrameworkElement parent, Type roiDataType)
        {
            BaseBeforeDraw(parent, roiDataType);
            // Start and end begin at the same point, so the substitute has zero length until the
            // first mouse move.
            ROISubstitute = new LineCaliperROISubstitute()
            {
                StartPoint = mouseOffset,
                EndPoint = mouseOffset
            };
            BaseAfterDraw(ROISubstitute, parent);
            // These handlers stay attached until the next press, which detaches both whether or
            // not a line was created.
            parent.MouseMove += Parent_MouseMove;
            parent.MouseDown += Parent_MouseDown;
        }

        private static void Parent_MouseMove(object sender, MouseEventArgs e)
        {
            if (ROISubstitute == null)
                return;
            // Records that the pointer moved; the next press creates data only if this flag is
            // set.
            if (!IsMoved)
                IsMoved = true;
            // The end follows the cursor in the parent's coordinates while the start stays fixed.
            var point = e.GetPosition(sender as IInputElement);
            ROISubstitute.EndPoint = point;
        }
        private static void Parent_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ROISubstitute == null)
                return;
            // A press without any earlier move ends drawing without creating data.
            if (IsMoved)
            {
                var StartPoint = ROISubstitute.StartPoint;
                var EndPoint = ROISubstitute.EndPoint;
                // Control-to-image scale. Control coordinates are divided by it and shifted by
                // half a unit: at scale 2, a control point at (41, 21) becomes (20, 10).
                var ender = ROISubstitute.ControlToImageRadio;
                var lineRoiData = (Activator.CreateInstance(drawRoiType)) as ILineCaliperROI;
                lineRoiData.StartPoint = new Point((StartPoint.X) / ender - 0.5, (StartPoint.Y) / ender - 0.5);
                lineRoiData.EndPoint = new Point((EndPoint.X) / ender - 0.5, (EndPoint.Y) / ender - 0.5);
                lineRoiData.CaliperNum = 6;
                lineRoiData.CaliperWidth = DefaultCaliperWidth;
                // Sets the height to the image-space spacing between caliper centers, which is the
                // control length divided by the scale and by CaliperNum + 1 (the 2s cancel). A
                // 140-pixel line at scale 2 with 6 calipers gives 140 / (7 * 2) = 10.
                lineRoiData.CaliperHeight =  2 * GetDistance(StartPoint.X, StartPoint.Y, EndPoint.X, EndPoint.Y) / ((lineRoiData.CaliperNum + 1) *2* ender);
                // The angle is computed from the control-space points, because uniform scaling
                // does not change it.
                lineRoiData.CaliperRotateAngle = GetRotate(StartPoint, EndPoint);
                CompleteDraw(lineRoiData);
            }
            // Both creation handlers are removed, and the base finishes drawing, whether or not
            // data was created.
            var parent = sender as FrameworkElement;
            parent.MouseMove -= Parent_MouseMove;
            parent.MouseDown -= Parent_MouseDown;
            BaseFinishDraw(ROISubstitute, parent, null);
        }

        /// <summary>
        /// Converts the start-to-end direction into a clockwise screen angle in degrees from the
        /// positive X axis. The absolute angle to the upward vector (0, -10) lies between 0 and 180
        /// and is mapped per quadrant. Rightward (1, 0) gives 90 - 90 = 0, downward (0, 1) gives
        /// 180 - 90 = 90, leftward (-1, 0) gives 270 - 90 = 180, and up-right (1, -1) gives 45 +
        /// 270 = 315. A zero-length line gets an angle of 0 to the upward vector and so yields -90.
        /// </summary>
        private static double GetRotate(Point StartPoint, Point EndPoint)
        {
            var a = new Vector(EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y);
            var b = new Vector(0, -10);
            var angle = Math.Abs(Vector.AngleBetween(a, b));
            if (EndPoint.X >= StartPoint.X && EndPoint.Y >= StartPoint.Y)
            {
                return angle - 90;
            }
            else if (EndPoint.X >= StartPoint.X && EndPoint.Y < StartPoint.Y)
            {
                return angle + 90 + 180;
            }
            else
            {
                return 90 + 180 - angle;
            }
        }

        #region TemplatePart
        /// <summary>
        /// Template parts looked up by name in OnApplyTemplate. They stay null until the template
        /// is applied, which DrawCaliper and ChangeArrow check through drawCanvas and line.
        /// </summary>
        Canvas move = null;
        Arrow line = null;
        Rectangle left = null;
        Rectangle top = null;
        Rectangle right = null;
        Rectangle bottom = null;
        Rectangle caliperRect = null;
        Ellipse startPoint = null;
        Ellipse endPoint = null;
        DrawingCanvas drawCanvas = null;
        /// <summary>
        /// The pointer position relative to the ImageViewItemsPage ancestor and the endpoint values
        /// are captured on press. Each move then computes its offset from the press instead of
        /// adding up per-event steps.
        /// </summary>
        Point clickPoint;
        Point curStartPoint;
        Point curEndPoint;
        ImageViewItemsPage parent;
        /// <summary>
        /// Control-space center of the middle caliper, set by DrawCaliper; it is the origin for
        /// resizing and for RectTopLeft.
        /// </summary>
        Point RectCenterPoint;
        /// <summary>
        /// Applied to caliperRect so the handle turns with the line.
        /// </summary>
        RotateTransform caliperRotate = new RotateTransform();
        /// <summary>
        /// Caliper outlines have a transparent fill. pen gets its brush and thickness in
        /// DrawCaliper, and pen2 has zero thickness for the band along the whole line.
        /// </summary>
        Brush brush = System.Windows.Media.Brushes.Transparent;
        Pen pen = new Pen();
        Pen pen2 = new Pen() { Thickness = 0 };
        #endregion

        #region Public
        /// <summary>
        /// 画布宽度
        /// </summary>
        public double ContainerWidth
        {
            get { return (double)GetValue(ContainerWidthProperty); }
            set { SetValue(ContainerWidthProperty, value); }
        }

        /// <summary>
        /// 画布高度
        /// </summary>
        public double ContainerHeight
        {
            get { return (double)GetValue(ContainerHeightProperty); }
            set { SetValue(ContainerHeightProperty, value); }
        }
        /// <summary>
        /// 线开始点
        /// </summary>
        public Point StartPoint
        {
            get { return (Point)GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }
        private static void OnStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as LineCaliperROI).OnPropertyChanged("Start");
            (d as LineCaliperROI).DrawCaliper();
        }

        /// <summary>
        /// 线结束点
        /// </summary>
        public Point EndPoint
        {
            get { return (Point)GetValue(EndPointProperty); }
            set { SetValue(EndPointProperty, value); }
        }
        private static void OnEndPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as LineCaliperROI).OnPropertyChanged("End");
            (d as LineCaliperROI).DrawCaliper();
        }
        /// <summary>
        /// 卡尺高度
        /// </summary>
        public double CaliperHeight
        {
            get { return (double)GetValue(CaliperHeightProperty); }
            set { SetValue(CaliperHeightProperty, value); }
        }
        private static void OnCaliperHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as LineCaliperROI).DrawCaliper();
        }
        /// <summary>
        /// 卡尺宽度
        /// </summary>
        public double CaliperWidth
        {
            get { return (double)GetValue(CaliperWidthProperty); }
            set { SetValue(CaliperWidthProperty, value); }
        }
        private static void OnCaliperWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as LineCaliperROI).DrawCaliper();
        }
        /// <summary>
        /// 卡尺数量
        /// </summary>
        public uint CaliperNum
        {
            get { return (uint)GetValue(CaliperNumProperty); }
            set { SetValue(CaliperNumProperty, value); }
        }
        private static void OnCaliperNumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as LineCaliperROI).DrawCaliper();
        }
        /// <summary>
        /// 卡尺角度
        /// </summary>
        public double CaliperRotateAngle
        {
            get { return (double)GetValue(CaliperRotateAngleProperty); }
            set { SetValue(CaliperRotateAngleProperty, value); }
        }
        /// <summary>
        /// 卡尺宽度
        /// </summary>
        public double RectWidth
        {
            get
            {
                // Caliper width converted from image units to control pixels; a width of 5 at
                // scale 2 gives 10.
                return CaliperWidth * ControlToImageRadio;
            }
        }

        /// <summary>
        /// 卡尺高度
        /// </summary>
        public double RectHeight
        {
            get
            {
                return CaliperHeight * ControlToImageRadio;
            }
        }

        /// <summary>
        /// 卡尺左上角点
        /// </summary>
        public Point RectTopLeft
        {
            get
            {
                // Top-left of an unrotated RectWidth by RectHeight box centered on the middle
                // caliper; the caliper rotation is not included in this point.
                return new Point(RectCenterPoint.X - RectWidth / 2, RectCenterPoint.Y - RectHeight / 2);
            }
        }

        Cursor _LeftCursor;
        public Cursor LeftCursor
        {
            get
            {
                // Rebuilds the cursor bitmap only when the angle has changed since the last build,
                // disposing the old cursor first. The angle is truncated to an integer for the
                // rotation, so 44.7 rotates by 44.
                if (LeftCursorAngle != CaliperRotateAngle)
                {
                    LeftCursorAngle = CaliperRotateAngle;
                    _LeftCursor?.Dispose();
                    var curBmp = ROIControlFrame.GetRotateImage(RectROI.GetBiArrowImage(), (int)CaliperRotateAngle);
                    _LeftCursor = BitmapCursor.CreateBmpCursor(curBmp);
                }
                return _LeftCursor;
            }
        }
        Cursor _TopCursor;
        public Cursor TopCursor
        {
            get
            {
                if (TopCursorAngle != CaliperRotateAngle)
                {
                    TopCursorAngle = CaliperRotateAngle;
                    _TopCursor?.Dispose();
                    // Uses the same arrow image rotated 90 degrees further than LeftCursor.
                    var curBmp = ROIControlFrame.GetRotateImage(RectROI.GetBiArrowImage(), (int)CaliperRotateAngle + 90);
                    _TopCursor = BitmapCursor.CreateBmpCursor(curBmp);
                }
                return _TopCursor;
            }
        }
        Cursor _RightTopCursor;
        public Cursor RightTopCursor
        {
            get
            {
                if (RightTopCursorAngle != CaliperRotateAngle)
                {
                    RightTopCursorAngle = CaliperRotateAngle;
                    _RightTopCursor?.Dispose();
                    // Uses the same arrow image rotated 45 degrees back from LeftCursor.
                    var curBmp = ROIControlFrame.GetRotateImage(RectROI.GetBiArrowImage(), (int)CaliperRotateAngle - 45);
                    _RightTopCursor = BitmapCursor.CreateBmpCursor(curBmp);
                }
                return _RightTopCursor;
            }
        }
        #endregion

        /// <summary>
        /// 模板创建后回调
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Every part shares one press handler; the part names found here are the names that
            // Move_MouseMove switches on.
            move = Template.FindName("move", this) as Canvas;
            move.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            line = Template.FindName("line", this) as Arrow;
            caliperRect = Template.FindName("caliperRect", this) as Rectangle;
            // caliperRect is placed through Canvas.Left and Canvas.Top in DrawCaliper and rotated
            // by this shared transform.
            caliperRect.RenderTransform = caliperRotate;
            caliperRect.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            startPoint = Template.FindName("startPoint", this) as Ellipse;
            startPoint.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            endPoint = Template.FindName("endPoint", this) as Ellipse;
            endPoint.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            drawCanvas = Template.FindName("drawCanvas", this) as DrawingCanvas;
            // Press and move positions are measured relative to this ancestor.
            parent = this.GetParent<ImageViewItemsPage>();
            left = Template.FindName("left", this) as Rectangle;
            left.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            top = Template.FindName("top", this) as Rectangle;
            top.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            right = Template.FindName("right", this) as Rectangle;
            right.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            bottom = Template.FindName("bottom", this) as Rectangle;
            bottom.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            // Draws once now that drawCanvas exists; earlier property changes did not draw because
            // it was null.
            DrawCaliper();
        }
        /// <summary>
        /// 移动按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var move = sender as FrameworkElement;
            clickPoint = e.GetPosition(parent);
            curStartPoint = StartPoint;
            curEndPoint = EndPoint;
            // Capturing keeps move and release events coming to this element even when the pointer
            // leaves it. The move and up handlers stay attached only for the length of the drag.
            move.CaptureMouse();
            move.MouseMove += Move_MouseMove;
            move.MouseLeftButtonUp += Move_MouseLeftButtonUp;
            // Marks the press as handled so it does not also reach elements further up the tree.
            e.Handled = true;
        }
        /// <summary>
        /// 移动中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Move_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves made without the left button held change nothing.
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            var move = sender as FrameworkElement;
            var curPoint = e.GetPosition(parent);
            // Dispatches on the template part's name. The line body moves both points, the end
            // handles move one point, the edges resize one caliper dimension, and the middle
            // caliper resizes both.
            switch (move.Name)
            {
                case "move":
                    // Offsets are converted from control pixels to image units and added to the
                    // endpoints saved on press. Dragging 20 pixels right at scale 2 moves both
                    // points 10 units right.
                    var ycur = (curPoint.Y - clickPoint.Y) / ControlToImageRadio;
                    var dcur = (curPoint.X - clickPoint.X) / ControlToImageRadio;
                    var tcurx = curStartPoint.X + dcur;
                    var tcury = curStartPoint.Y + ycur;
                    var tcurx2 = curEndPoint.X + dcur;
                    var tcury2 = curEndPoint.Y + ycur;
                    StartPoint = new Point(tcurx, tcury);
                    EndPoint = new Point(tcurx2, tcury2);
                    break;
                case "startPoint":
                    StartPoint = GetImagePoint(curPoint);
                    break;
                case "endPoint":
                    EndPoint = GetImagePoint(curPoint);
                    break;
                case "top":
                case "bottom":
                    SetCaliperSize(curPoint, false, true);
                    break;
                case "left":
                case "right":
                    SetCaliperSize(curPoint, true, false);
                    break;
                case "caliperRect":
                    SetCaliperSize(curPoint, true, true);
                    break;
            }
        }

        /// <summary>
        /// Derives the caliper size from the cursor's offset to the middle caliper's center, split
        /// into parts along and across the line direction. Each part is doubled, because the center
        /// is the middle of the rectangle, and divided by the scale. At scale 2, with the cursor 10
        /// pixels along and 6 across, dis is about 11.66, the width becomes 2 * 10 / 2 = 10 and the
        /// height 2 * 6 / 2 = 6.
        /// </summary>
        private void SetCaliperSize(Point curPoint, bool width, bool height)
        {
            var dir = new Vector(End.X - Start.X, End.Y - Start.Y);
            var rect = new Vector(curPoint.X - RectCenterPoint.X, curPoint.Y - RectCenterPoint.Y);
            // The sign of the angle is dropped and absolute cosine and sine are used, so the side
            // of the center the cursor is on does not matter.
            double angle = Vector.AngleBetween(dir, rect);
            var sita = Math.Abs(angle) * Math.PI / 180;
            double dis = GetDistance(curPoint.X, curPoint.Y, RectCenterPoint.X, RectCenterPoint.Y);
            if (width)
                CaliperWidth = 2 * dis * Math.Abs(Math.Cos(sita)) / ControlToImageRadio;
            if (height)
                CaliperHeight = 2 * dis * Math.Abs(Math.Sin(sita)) / ControlToImageRadio;
        }

        /// <summary>
        /// Euclidean distance between two points.
        /// </summary>
        private static double GetDistance(double A_x, double A_y, double B_x, double B_y)
        {
            var ac = Math.Abs(B_x - A_x);
            var cb = Math.Abs(B_y - A_y);
            return Math.Sqrt(ac * ac + cb * cb);
        }

        /// <summary>
        /// 移动释放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Move_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var move = sender as FrameworkElement;
            move.MouseMove -= Move_MouseMove;
            move.MouseLeftButtonUp -= Move_MouseLeftButtonUp;
            move.ReleaseMouseCapture();
            // Notifies the data side once per drag, on release, rather than on every move.
            DataChangedCommand?.Execute(DataContext);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.Property.Name)
            {
                // Start and End depend on the scale, so their bindings are refreshed before
                // redrawing.
                case "ControlToImageRadio":
                    OnPropertyChanged("Start");
                    OnPropertyChanged("End");
                    DrawCaliper();
                    break;
                // A new stroke thickness needs a new pen thickness and a resized arrow head.
                case "StrokeThickness":
                    DrawCaliper();
                    ChangeArrow();
                    break;
            }
        }
        private void ChangeArrow()
        {
            if (line == null)
                return;
            // Head height is twice HotStrokeThickness and head width is three times the height, so
            // a HotStrokeThickness of 2 gives 4 and 12.
            line.HeadHeight = HotStrokeThickness * 2;
            line.HeadWidth = line.HeadHeight * 3;
        }

        /// <summary>
        /// Rebuilds the caliper visuals from scratch: CaliperNum rectangles centered at equal steps
        /// between Start and End, each rotated about its own center by the line angle, plus one
        /// band covering the whole line. The middle caliper is not drawn; the caliperRect template
        /// part is placed there instead, and its center becomes RectCenterPoint.
        /// </summary>
        private void DrawCaliper()
        {
            if (drawCanvas == null)
                return;
            // Old visuals are cleared first, so every call redraws all calipers.
            drawCanvas.ClearVisuals();
            pen.Thickness = StrokeThickness;
            // The brush is read from resources only the first time and kept after that.
            if (pen.Brush == null)
                pen.Brush = (Brush)GetResource("ROIBaseColor");
            var pStart = Start;
            var pEnd = End;
            double paddingY = pEnd.Y - pStart.Y;
            double paddingX = pEnd.X - pStart.X;
            // Dividing by CaliperNum + 1 leaves a gap of one step at each end. On a 140-pixel
            // horizontal line with 6 calipers the step is 20 and the centers fall at 20, 40, ...,
            // 120. With CaliperNum 0 the loop below draws nothing.
            var smallX = paddingX / (CaliperNum + 1);
            var smallY = paddingY / (CaliperNum + 1);
            // The width limit is twice the step in image units, capped at 500; a 20-pixel step at
            // scale 2 allows a width of 20.
            var maxWidth = 2 * Math.Sqrt(smallX * smallX + smallY * smallY) / ControlToImageRadio;
            CaliperMaxWidth = maxWidth > 500 ? 500 : maxWidth;
            // An oversized width is written back to the data object and drawing stops here with
            // the canvas already cleared. The visuals return on the next DrawCaliper call, such as
            // when CaliperWidth changes.
            if (CaliperWidth > CaliperMaxWidth)
            {
                (this.DataContext as ILineCaliperROI).CaliperWidth = CaliperMaxWidth;
                return;
            }
            // The angle is stored first because each rotation below and the cursor getters read
            // it.
            CaliperRotateAngle = GetRotate(pStart, pEnd);
            var wCaliper = CaliperWidth * ControlToImageRadio;
            var hCaliper = CaliperHeight * ControlToImageRadio;
            for (int i = 1; i < CaliperNum + 1; i++)
            {
                var x = pStart.X + smallX * i;
                var y = pStart.Y + smallY * i;
                var top = y - hCaliper / 2;
                var left = x - wCaliper / 2;
                var rotate = new RotateTransform();
                rotate.CenterX = left + wCaliper / 2;
                rotate.CenterY = top + hCaliper / 2;
                rotate.Angle = CaliperRotateAngle;

                var drawingVisual = new DrawingVisual();
                using (DrawingContext dc = drawingVisual.RenderOpen())
                    dc.DrawRectangle(brush, pen, new Rect(new Point(left, top), new Size(wCaliper, hCaliper)));
                drawingVisual.Transform = rotate;
                // Picks the middle index, ceil(CaliperNum / 2), which is 3 for both 5 and 6
                // calipers.
                if (i == Math.Ceiling((double)CaliperNum / 2))
                {
                    caliperRect.SetValue(Canvas.TopProperty, top);
                    caliperRect.SetValue(Canvas.LeftProperty, left + wCaliper);
                    // The handle's rotation center is computed from its ActualWidth and
                    // ActualHeight, so it depends on the handle's last layout.
                    caliperRotate.CenterX = (caliperRect.ActualWidth - wCaliper) / 2;
                    caliperRotate.CenterY = (caliperRect.ActualHeight + hCaliper) / 2;
                    caliperRotate.Angle = CaliperRotateAngle;
                    // Saved for resizing and for RectTopLeft; it only changes when at least one
                    // caliper exists.
                    RectCenterPoint = new Point(x, y);
                }
                else
                    drawCanvas.AddVisual(drawingVisual);
            }
            // Adds an unstroked, transparent band as long as the line and as tall as a caliper,
            // centered on the line midpoint and rotated the same way.
            var dis = GetDistance(pStart.X, pStart.Y, pEnd.X, pEnd.Y);
            var centerX = (pStart.X + pEnd.X) / 2;
            var centerY = (pStart.Y + pEnd.Y) / 2;
            var topOn = centerY - hCaliper / 2;
            var leftOn = centerX - dis / 2;

            var rotateOn = new RotateTransform();//旋转
            rotateOn.CenterX = centerX;
            rotateOn.CenterY = centerY;
            rotateOn.Angle = CaliperRotateAngle;

            var drawingVisualOn = new DrawingVisual();
            using (DrawingContext dc = drawingVisualOn.RenderOpen())
                dc.DrawRectangle(brush, pen2, new Rect(new Point(leftOn, topOn), new Size(dis, hCaliper)));
            drawingVisualOn.Transform = rotateOn;
            drawCanvas.AddVisual(drawingVisualOn);

            // These derived properties have no dependency property of their own, so their bindings
            // are refreshed here; the cursor getters rebuild only if the angle changed.
            OnPropertyChanged("RectWidth");
            OnPropertyChanged("RectHeight");
            OnPropertyChanged("RectTopLeft");
            OnPropertyChanged("TopCursor");
            OnPropertyChanged("LeftCursor");
            OnPropertyChanged("RightTopCursor");
        }

        /// <summary>
        /// Recomputed on every redraw from the step between calipers.
        /// </summary>
        double CaliperMaxWidth = 0;
        public Point Start
        {
            get
            {
                // Control-space position of StartPoint from GetControlPoint; DrawCaliper and
                // resizing work in this space.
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
    }
}
