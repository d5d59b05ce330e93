/*
 * Lets the user draw a line ROI with press, move and press, then drag the whole line or either
 * end. Draw puts both ends of a shared LineROISubstitute at mouseOffset and hooks the parent's
 * MouseMove and MouseDown. Movement makes the end follow the cursor. The next press converts both
 * points into image pixels on a new drawRoiType instance, passes it to CompleteDraw and always
 * ends the drawing. Placed instances keep StartPoint and EndPoint in image pixels and expose Start
 * and End in control pixels. Changes to either point or to ControlToImageRadio raise notifications
 * for those two properties.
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
    /// 线性的感兴趣区域
    /// </summary>
    [ROIDisplayForInterfaceType(typeof(ILineROI))]
    public class LineROI : ROIControlBase
    {
        /// <summary>
        /// Shared by all instances and the static handlers; holds the line being drawn until the
        /// next press ends it.
        /// </summary>
        private static LineROISubstitute ROISubstitute;

        static LineROI()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LineROI), new FrameworkPropertyMetadata(typeof(LineROI)));
        }

        ~LineROI()
        {
        }

        public static void Draw(FrameworkElement parent, Type roiDataType)
        {
            BaseBeforeDraw(parent, roiDataType);
            ROISubstitute = new LineROISubstitute();
            ROISubstitute.StartPoint = mouseOffset;
            ROISubstitute.EndPoint = mouseOffset;
            BaseAfterDraw(ROISubstitute, parent);
            parent.MouseMove += Parent_MouseMove;
            // The line is ended by the next press, not by releasing the button, so the first press
            // only places the start.
            parent.MouseDown += Parent_MouseDown;
        }

        private static void Parent_MouseMove(object sender, MouseEventArgs e)
        {
            if (null == ROISubstitute)
            { return; }
            // Any movement, pressed or not, marks the line as moved.
            if (!IsMoved)
            { IsMoved = true; }
            Point pMove = e.GetPosition(sender as IInputElement);
            ROISubstitute.EndPoint = pMove;
        }

        private static void Parent_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (null == ROISubstitute)
            { return; }
            // Without movement since Draw, no data is created, but the handlers are still removed
            // and the drawing is finished, so the line is discarded.
            if (IsMoved)
            {
                Point pStart = ROISubstitute.StartPoint;
                Point pEnd = ROISubstitute.EndPoint;
                double radioPerPixel = ROISubstitute.ControlToImageRadio;
                ILineROI lineROIData = System.Activator.CreateInstance(drawRoiType) as ILineROI;
                //需要将临时ROI中的数据，转换到标准的ROI数据下，以进行在窗口缩放的情况下弥补滚动条定位误差
                //注：图像120*120，控件120*120，roi数据增加0.5时,误差<0.5
                //注：图像120*120，控件240*240，roi数据增加1时，图像上的位置将在实际的3/4或5/4处
                //注：图像120*120，控件60*60，roi数据增加0.25时,图像上的位置将在实际的2/4或3/4处
                lineROIData.StartPoint = new Point(pStart.X / radioPerPixel - 0.5, pStart.Y / radioPerPixel - 0.5);
                // Same conversion for both ends: at ratio 0.5, control point (30,20) becomes image
                // point (59.5,39.5).
                lineROIData.EndPoint = new Point(pEnd.X / radioPerPixel - 0.5, pEnd.Y / radioPerPixel - 0.5);
                CompleteDraw(lineROIData);
            }
            FrameworkElement element = sender as FrameworkElement;
            element.MouseMove -= Parent_MouseMove;
            element.MouseDown -= Parent_MouseDown;
            BaseFinishDraw(ROISubstitute, element, null);
        }
        #region 定义依赖属性
        /// <summary>
        /// 控件的宽度
        /// </summary>
        public double ContainerWidth
        {
            get => (double)GetValue(ContainerWidthProperty);
            set => SetValue(ContainerWidthProperty, value);
        }

        public static readonly DependencyProperty ContainerWidthProperty = DependencyProperty.Register(
            "ContainerWidth",
            typeof(double),
            typeof(LineROI),
            new PropertyMetadata(0.0));

        /// <summary>
        /// 控件的高度
        /// </summary>
        public double ContainerHeight
        {
            get => (double)GetValue(ContainerHeightProperty);
            set => SetValue(ContainerHeightProperty, value);
        }

        public static readonly DependencyProperty ContainerHeightProperty = DependencyProperty.Register(
            "ContainerHeight",
            typeof(double),
            typeof(LineROI),
            new PropertyMetadata(0.0));

        /// <summary>
        /// 起始点(X,Y;图像物理坐标点)
        /// </summary>
        public Point StartPoint
        {
            get => (Point)GetValue(StartPointProperty);
            set => SetValue(StartPointProperty, value);
        }

        public static readonly DependencyProperty StartPointProperty = DependencyProperty.Register(
            "StartPoint",
            typeof(Point),
            typeof(LineROI),
            new PropertyMetadata(new Point(0.0, 0.0), OnStartPointChanged));

        private static void OnStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((d as LineROI)).OnPropertyChanged("Start");
        }

        /// <summary>
        /// 终止点(X,Y;图像物理坐标点)
        /// </summary>
        public Point EndPoint
        {
            get => (Point)GetValue(EndPointProperty);
            set => SetValue(EndPointProperty, value);
        }

        public static readonly DependencyProperty EndPointProperty = DependencyProperty.Register(
            "EndPoint",
            typeof(Point),
            typeof(LineROI),
            new PropertyMetadata(new Point(0.0, 0.0), OnEndPointChanged));

        private static void OnEndPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as LineROI).OnPropertyChanged("End");
        }

        /// <summary>
        /// 起始点(X,Y;可视化控件点)
        /// </summary>
        public Point Start
        {
            // Read-only and recomputed from StartPoint on each read; its change notice comes from
            // the StartPoint and ControlToImageRadio handlers.
            get => GetControlPoint(StartPoint);
        }

        /// <summary>
        /// 终止点(X,Y;可视化控件点)
        /// </summary>
        public Point End
        {
            get => GetControlPoint(EndPoint);
        }
        #endregion

        private Canvas move;
        private Arrow line;
        private Ellipse startPoint;
        private Ellipse endPoint;
        private Point clickPoint;
        /// <summary>
        /// Snapshots taken at press; a whole-line drag is measured against these, not against the
        /// live values.
        /// </summary>
        private Point curStartPoint;
        private Point curEndPoint;
        private ImageViewItemsPage parent;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            move = Template.FindName("move", this) as Canvas;
            move.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            line = Template.FindName("line", this) as Arrow;
            startPoint = Template.FindName("startPoint", this) as Ellipse;
            // The body and both end handles share one press handler; Move_MouseMove picks the
            // action by element.Name.
            startPoint.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            endPoint = Template.FindName("endPoint", this) as Ellipse;
            endPoint.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            parent = Apps.UIHelper.Extern.UIHelper.GetParent<ImageViewItemsPage>(this);
        }

        private void Move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            clickPoint = e.GetPosition(parent);
            curStartPoint = StartPoint;
            curEndPoint = EndPoint;
            // Capture keeps moves arriving off the element. Handlers are added per press and
            // removed on release, and Handled stops the press from routing further up.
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
            switch (element.Name)
            {
                case "move":
                    // Offset from the original press, not from the last event, converted to image
                    // pixels and added to both snapshots. E.g. at ratio 2, press (100,100) and
                    // cursor (110,90) give (5,-5), so a start of (10,10) becomes (15,5).
                    double moveY = (curPoint.Y - clickPoint.Y) / ControlToImageRadio;
                    double moveX = (curPoint.X - clickPoint.X) / ControlToImageRadio;
                    double startX = curStartPoint.X + moveX;
                    double startY = curStartPoint.Y + moveY;
                    double endX = curEndPoint.X + moveX;
                    double endY = curEndPoint.Y + moveY;
                    StartPoint = new Point(startX, startY);
                    EndPoint = new Point(endX, endY);
                    break;
                case "startPoint":
                    // An end handle is set straight from the cursor position rather than from a
                    // delta.
                    StartPoint = GetImagePoint(curPoint);
                    break;
                case "endPoint":
                    EndPoint = GetImagePoint(curPoint);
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
            if (this.DataChangedCommand != null)
            {
                // Fires once per drag, on release.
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
                case "ControlToImageRadio":
                    // A zoom change leaves the image-pixel points alone but moves their
                    // control-space positions.
                    OnPropertyChanged("Start");
                    OnPropertyChanged("End");
                    break;
                case "StrokeThickness":
                    break;
                default:
                    break;
            }
        }
    }
}
