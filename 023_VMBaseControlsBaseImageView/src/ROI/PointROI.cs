/*
 * Shows a point region of interest on an image view as a square container centred on one point,
 * and lets the user drag it. The point is stored in image coordinates in CenterPoint and mapped to
 * control coordinates through Center. Any change to CenterPoint moves the container so that it
 * stays centred. A drag on the template's "move" canvas updates CenterPoint on every mouse move
 * and runs DataChangedCommand once, on release. The static Draw creates a new point of the chosen
 * data type at the mouse offset and hands it to the items page.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Apps.UIHelper.Extern;
using VMControls.RenderInterface;
using Apps.Localization;
using VM.Controls;

namespace VMBaseControls.Base.ImageView.ROI
{
    [ROIDisplayForInterfaceType(typeof(IPointROI))]
    public class PointROI : ROIControlBase
    {
        static PointROI()
        {
            // Points the default style key at this type, so the style defined for PointROI is
            // applied rather than the base class style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PointROI), new FrameworkPropertyMetadata(typeof(PointROI)));
        }

        #region Draw 绘制

        public PointROI()
            : base()
        {
            // Sizing waits for Loaded, so the container gets its first size and position once the
            // control is loaded.
            Loaded += PointROI_Loaded;
        }

        void PointROI_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeContainerSize();
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~PointROI()
        {

        }

        /// <summary>
        /// 绘制ROI
        /// </summary>
        public static void Draw(FrameworkElement parent, Type roiDataType)
        {
            BaseBeforeDraw(parent, roiDataType);

            // The ratio turns control pixels into image pixels by division.
            double controlToImageRadio = rOIItemsPage.ControlToImageRadio;

            IPointROI templeteROI = Activator.CreateInstance(drawRoiType) as IPointROI;
            // Converts the mouse offset to image coordinates and shifts it by half a unit on each
            // axis; for example, offset (100, 50) at ratio 2 gives (49.5, 24.5).
            templeteROI.CenterPoint = new Point(mouseOffset.X / controlToImageRadio - 0.5, mouseOffset.Y / controlToImageRadio - 0.5);
            // The new data object is passed to the items page, and this method does not create a
            // PointROI control itself.
            rOIItemsPage.CompleteDrawSubstitute(templeteROI);
        }

        #endregion

        #region Dependency property 依赖属性

        #region ContainerWidth

        public static readonly DependencyProperty ContainerWidthProperty =
            DependencyProperty.Register("ContainerWidth", typeof(double), typeof(PointROI), new PropertyMetadata(0.0));

        public double ContainerWidth
        {
            get { return (double)GetValue(ContainerWidthProperty); }
            set { SetValue(ContainerWidthProperty, value); }
        }

        #endregion

        #region ContainerHeight

        public static readonly DependencyProperty ContainerHeightProperty =
            DependencyProperty.Register("ContainerHeight", typeof(double), typeof(PointROI), new PropertyMetadata(0.0));

        public double ContainerHeight
        {
            get { return (double)GetValue(ContainerHeightProperty); }
            set { SetValue(ContainerHeightProperty, value); }
        }

        #endregion

        #region 鼠标框选区域

        /// <summary>
        /// 指针中心位置
        /// </summary>
        public Point CenterPoint
        {
            set { SetValue(CenterPointProperty, value); }
            get { return (Point)GetValue(CenterPointProperty); }
        }
        /// <summary>
        /// Registers a dependency property as backing store for the CenterPoint property.
        /// </summary>
        public static readonly DependencyProperty CenterPointProperty =
            DependencyProperty.Register("CenterPoint", typeof(Point), typeof(PointROI),
                new PropertyMetadata(new Point(0, 0), OnCenterPointChanged));

        /// <summary>
        /// The callback does nothing; repositioning on CenterPoint changes is handled in
        /// OnPropertyChanged instead.
        /// </summary>
        private static void OnCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// 获取指针在容器上的中心点
        /// </summary>
        public Point Center
        {
            // Read-only and recomputed on every access from CenterPoint, so it always reflects the
            // current image-space point.
            get { return GetControlPoint(CenterPoint); }
        }

        #endregion

        #endregion

        #region Controls 控件

        private Canvas move;
        private ImageViewItemsPage parent;

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call
        /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element
        /// displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain a Canvas named "move", because the next line subscribes to
            // it without a null check.
            move = Template.FindName("move", this) as Canvas;
            move.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            // The page found here is the reference frame for mouse positions while dragging.
            parent = UIHelper.GetParent<ImageViewItemsPage>(this) as ImageViewItemsPage;
        }

        private void Move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = sender as FrameworkElement;

            // Capturing the mouse keeps move and release events coming to the canvas even when the
            // pointer leaves it mid-drag.
            element.CaptureMouse();
            // Move and release handlers are attached only for the length of one press and are
            // removed on release, so they never pile up.
            element.MouseMove += Move_MouseMove;
            element.MouseLeftButtonUp += Move_MouseLeftButtonUp;

            // Marking the press handled keeps it from bubbling further up the element tree.
            e.Handled = true;
        }

        private void Move_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            FrameworkElement element = sender as FrameworkElement;
            // The position is taken relative to the parent page and not to this control, because
            // the control itself moves during the drag.
            Point point = e.GetPosition(parent);
            string strName = element.Name;

            switch (strName)
            {
                case "move":
                    {
                        // Setting CenterPoint triggers OnPropertyChanged, which moves the
                        // container to the new centre.
                        CenterPoint = GetImagePoint(point);
                        break;
                    }
            }
        }

        private void Move_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var element = sender as FrameworkElement;

            element.MouseMove -= Move_MouseMove;
            element.MouseLeftButtonUp -= Move_MouseLeftButtonUp;
            element.ReleaseMouseCapture();

            // The command runs once per drag, with the DataContext as its parameter, rather than
            // on every move.
            if (DataChangedCommand != null)
                DataChangedCommand.Execute(DataContext);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            switch (e.Property.Name)
            {
                case "CenterPoint":
                    {
                        // Keeps the container centred whenever the point changes, whether by
                        // dragging or by binding.
                        ChangeContainerPosition();
                        break;
                    }
                case "ControlToImageRadio":
                    {
                        break;
                    }
                case "StrokeThickness":
                    {
                        // Only StrokeThickness changes lead to a resize here, even though the size
                        // is computed from HotStrokeThickness.
                        ChangeContainerSize();
                        break;
                    }
            }
        }

        #endregion

        #region Method 方法

        /// <summary>
        /// 修改容器边长
        /// </summary>
        private void ChangeContainerSize()
        {
            // The container is a square 16 times the hot stroke thickness; for example, a
            // thickness of 2 gives a 32 by 32 container.
            ContainerWidth = HotStrokeThickness * 16;
            ContainerHeight = ContainerWidth;
            //修改位置使跟随圆心
            ChangeContainerPosition();
        }

        /// <summary>
        /// 修改容器位置
        /// </summary>
        private void ChangeContainerPosition()
        {
            double x = Center.X - ContainerWidth / 2;
            double y = Center.Y - ContainerHeight / 2;
            // The top-left corner sits half a side away from Center; for example, a 32 by 32
            // container at centre (100, 60) is placed at (84, 44).
            ContainerPosition = new Point(x, y);
        }

        #endregion
    }
}
