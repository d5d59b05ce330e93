/*
 * Lets the user draw a circular ROI by dragging out from a center point, and later move or resize
 * it. The static Draw path creates a shared CircleROISubstitute and hooks the parent's mouse
 * events. Moving the mouse sets the radius, and releasing the button converts the circle from
 * control pixels into image pixels in a new drawRoiType instance passed to CompleteDraw. Each
 * placed instance takes presses on its "move" and "SizeRect" template parts to change
 * CircleCenterPoint or CircleRadius in image pixels. Any change of center, radius or
 * ControlToImageRadio recomputes ContainerWidth, ContainerHeight and ContainerPosition in control
 * pixels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using VMControls.RenderInterface;
using Apps.UIHelper.Extern;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// 可测圆形ROI
    /// </summary>
    [ROIDisplayForInterfaceType(typeof(ICircleMesROI))]
    public class CircleMesROI : ROIControlBase
    {
        /// <summary>
        /// Static, so it is shared by every instance and by the static draw handlers; it holds the
        /// circle being drawn from Draw until completion, and a second Draw replaces it.
        /// </summary>
        private static CircleROISubstitute ROISubstitute;

        static CircleMesROI()
        {
            // Makes WPF look up the style keyed by this type, whose template has to supply the
            // "move" and "SizeRect" parts that OnApplyTemplate looks up.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CircleMesROI), new FrameworkPropertyMetadata(typeof(CircleMesROI)));
        }

        ~CircleMesROI()
        {
        }

        /// <summary>
        /// The substitute is created after BaseBeforeDraw and handed to BaseAfterDraw before the
        /// mouse handlers are attached; its center is the shared mouseOffset.
        /// </summary>
        public static void Draw(FrameworkElement parent, Type roiDataType)
        {
            BaseBeforeDraw(parent, roiDataType);
            ROISubstitute = new CircleROISubstitute();
            ROISubstitute.CenterPoint = mouseOffset;
            BaseAfterDraw(ROISubstitute, parent);
            parent.MouseMove += Parent_MouseMove;
            parent.MouseLeftButtonUp += Parent_MouseLeftButtonUp;
        }

        private static void Parent_MouseMove(object sender, MouseEventArgs e)
        {
            if (null == ROISubstitute)
            { return; }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!IsMoved)
                { IsMoved = true; }
            }
            Point pMove = e.GetPosition(sender as IInputElement);
            // The radius is the distance from the center to the cursor in control pixels, e.g.
            // center (60,40) and cursor (63,44) give 5; it follows the cursor even when no button
            // is held, while IsMoved is only set during a pressed move.
            double paramR = (pMove - mouseOffset).Length;//起点与光标路径
            ROISubstitute.Radius = paramR;
        }

        private static void Parent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (null == ROISubstitute)
            { return; }

            // A release with a positive radius counts as a drag even if no pressed move was seen;
            // with a zero radius nothing is completed and the handlers stay attached.
            if (!IsMoved && ROISubstitute.Radius > 0)
            { IsMoved = true; }

            if (IsMoved)
            {
                Point pCenter = ROISubstitute.CenterPoint;
                double r = ROISubstitute.Radius;
                double radioPerPixel = ROISubstitute.ControlToImageRadio;
                // drawRoiType must implement ICircleMesROI, because the result of this cast is
                // used without a null check.
                ICircleMesROI roiData = System.Activator.CreateInstance(drawRoiType) as ICircleMesROI;
                //需要将临时ROI中的数据，转换到标准的ROI数据下，以进行在窗口缩放的情况下弥补滚动条定位误差
                //注：图像120*120，控件120*120，roi数据增加0.5时,误差<0.5
                //注：图像120*120，控件240*240，roi数据增加1时，图像上的位置将在实际的3/4或5/4处
                //注：图像120*120，控件60*60，roi数据增加0.25时,图像上的位置将在实际的2/4或3/4处
                roiData.CenterPoint = new Point(pCenter.X / radioPerPixel - 0.5, pCenter.Y / radioPerPixel - 0.5);
                // Worked case with ControlToImageRadio 2: control center (60,40) and radius 30
                // become image center (29.5,19.5) and radius 15.
                roiData.Radius = r / radioPerPixel;
                CompleteDraw(roiData);
                FrameworkElement element = sender as FrameworkElement;
                // sender is the parent the handlers were attached to in Draw, so these removals
                // undo exactly that subscription.
                element.MouseMove -= Parent_MouseMove;
                element.MouseLeftButtonUp -= Parent_MouseLeftButtonUp;
                BaseFinishDraw(ROISubstitute, element, null);
            }
        }
        #region 定义依赖属性
        public static readonly DependencyProperty ContainerWidthProperty = DependencyProperty.Register(
            "ContainerWidth",
            typeof(double),
            typeof(CircleMesROI),
            new PropertyMetadata(0.0));

        public double ContainerWidth
        {
            get => (double)GetValue(ContainerWidthProperty);
            set => SetValue(ContainerWidthProperty, value);
        }

        public static readonly DependencyProperty ContainerHeightProperty = DependencyProperty.Register(
            "ContainerHeight",
            typeof(double),
            typeof(CircleMesROI),
            new PropertyMetadata(0.0));

        public double ContainerHeight
        {
            get => (double)GetValue(ContainerHeightProperty);
            set => SetValue(ContainerHeightProperty, value);
        }

        /// <summary>
        /// 圆形感兴趣区域的半径(图像像素单位)
        /// </summary>
        public double CircleRadius
        {
            get => (double)GetValue(CircleRadiusProperty);
            set => SetValue(CircleRadiusProperty, value);
        }

        /// <summary>
        /// Radius in image pixels; both the container size and its top-left position depend on it.
        /// </summary>
        public static readonly DependencyProperty CircleRadiusProperty = DependencyProperty.Register(
            "CircleRadius",
            typeof(double),
            typeof(CircleMesROI),
            new PropertyMetadata(0.0, OnCircleRadiusChanged));

        private static void OnCircleRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CircleMesROI target = d as CircleMesROI;
            // Size is recomputed before position, and the position also subtracts the new radius.
            target.ChangeContainerSize();
            target.ChangeContainerPosition();
        }

        /// <summary>
        /// 圆的中心点(X,Y;图像物理像素点)
        /// </summary>
        public Point CircleCenterPoint
        {
            get => (Point)GetValue(CircleCenterPointProperty);
            set => SetValue(CircleCenterPointProperty, value);
        }

        public static readonly DependencyProperty CircleCenterPointProperty = DependencyProperty.Register(
            "CircleCenterPoint",
            typeof(Point),
            typeof(CircleMesROI),
            new PropertyMetadata(new Point(), OnCircleCenterPointChanged));

        private static void OnCircleCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CircleMesROI target = d as CircleMesROI;
            // Moving the center only shifts the container, because its size does not depend on the
            // center.
            target.ChangeContainerPosition();
        }
        #endregion

        private Grid move;
        private Rectangle SizeRect;
        /// <summary>
        /// Last cursor position handled, measured against the ImageViewItemsPage ancestor, so
        /// deltas come from a frame that does not move with the ROI.
        /// </summary>
        private Point clickPoint;
        private ImageViewItemsPage parent;
        /// <summary>
        /// Working radius during a resize drag, seeded from CircleRadius on each press.
        /// </summary>
        private double curRadius;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            move = Template.FindName("move", this) as Grid;
            move.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            SizeRect = Template.FindName("SizeRect", this) as Rectangle;
            // Both parts share one press handler; Move_MouseMove tells them apart by element.Name.
            SizeRect.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            parent = Apps.UIHelper.Extern.UIHelper.GetParent<ImageViewItemsPage>(this);
        }

        private void Move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            clickPoint = e.GetPosition(parent);
            curRadius = CircleRadius;
            // Capture keeps moves coming to this element when the cursor leaves it. The move and
            // release handlers are added on each press and removed on release, and Handled stops
            // the press from routing further up.
            element.CaptureMouse();
            element.MouseMove += Move_MouseMove;
            element.MouseLeftButtonUp += Move_MouseLeftButtonUp;
            e.Handled = true;
        }

        private void Move_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            { return; }//如果未按下鼠标左键则直接返回

            FrameworkElement element = sender as FrameworkElement;
            Point curPoint = e.GetPosition(parent);
            // Delta converted to image pixels, e.g. a 10-pixel drag to the right at ratio 2 gives
            // (5,0).
            Vector movedLength = (curPoint - clickPoint) / ControlToImageRadio;
            bool flag = false;
            // True when the cursor is left of the center, compared in image units.
            if (curPoint.X / ControlToImageRadio < CircleCenterPoint.X)
            { flag = true; }
            switch (element.Name)
            {
                case "move":
                    CircleCenterPoint += movedLength;
                    // The reference point moves on with the cursor, so each event applies only the
                    // change since the previous one.
                    clickPoint = curPoint;
                    break;
                case "SizeRect":
                    if (curRadius <= 0)
                    { curRadius = 1; }
                    Vector direct = new Vector(curRadius, 0);
                    direct.Normalize();
                    if (flag)
                    { direct.Negate(); }
                    // Vector times Vector is a dot product, so only the horizontal part of the
                    // drag counts, signed toward the side the cursor is on. E.g. radius 20, cursor
                    // right of center, drag of (6,2) control pixels at ratio 2 gives 20 + 3 = 23.
                    curRadius += movedLength * direct;
                    // Keeps the radius non-negative when a drag carries it past the center.
                    curRadius = Math.Abs(curRadius);
                    CircleRadius = curRadius;
                    clickPoint = curPoint;
                    break;
                default:
                    break;
            }
        }

        private void Move_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            element.MouseMove -= Move_MouseMove;
            element.MouseLeftButtonUp -= Move_MouseLeftButtonUp;
            element.ReleaseMouseCapture();
            // Fires once per drag, on release, rather than on every move.
            if (this.DataChangedCommand != null)
            {
                this.DataChangedCommand.Execute(this.DataContext);
            }
        }

        /// <summary>
        /// 捕获属性更改状态
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            switch (e.Property.Name)
            {
                // A zoom change keeps the image-pixel circle but changes its size and place on
                // screen.
                case "ControlToImageRadio":
                    ChangeContainerSize();
                    ChangeContainerPosition();
                    break;
                case "StrokeThickness":
                    break;
                default:
                    break;
            }
        }

        private void ChangeContainerSize()
        {
            // E.g. radius 15 at ratio 2 gives a 60 by 60 container.
            ContainerWidth = CircleRadius * ControlToImageRadio * 2;
            ContainerHeight = ContainerWidth;
        }

        private void ChangeContainerPosition()
        {
            // Inverse of the conversion made when drawing: center 29.5, radius 15, ratio 2 gives
            // (29.5 - 15 + 0.5) * 2 = 30, the control-pixel left edge 60 - 30. The +0.5 cancels
            // the -0.5 applied at completion.
            double x = (CircleCenterPoint.X - CircleRadius + 0.5) * ControlToImageRadio;
            double y = (CircleCenterPoint.Y - CircleRadius + 0.5) * ControlToImageRadio;
            ContainerPosition = new Point(x, y);
        }
    }
}
