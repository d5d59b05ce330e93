/*
 * Lets the user draw a circular region of interest on an image view, then move it and resize it.
 * The static Draw method and its two static mouse handlers follow a press, drag and release on the
 * parent element through one shared substitute shape. On release they convert the shape's center
 * and radius from control space to image space and pass a new ICircleROI to the base class. Each
 * instance keeps its center, radius and inner radius in image pixels. It gets its container size
 * and position in control pixels by multiplying by ControlToImageRadio, and dragging its template
 * parts edits those values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Apps.UIHelper.Extern;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.ROI
{
    [ROIDisplayForInterfaceType(typeof(ICircleROI))]
    public class CircleROI : ROIControlBase
    {
        /// <summary>
        /// Static, so every circle draw uses this one in-progress substitute, and a second Draw
        /// replaces it.
        /// </summary>
        static CircleROISubstitute ROISubstitute;

        static CircleROI()
        {
            // Makes the control use the style keyed on CircleROI, whose template must supply the
            // parts looked up in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CircleROI), new FrameworkPropertyMetadata(typeof(CircleROI)));
        }

        /// <summary>
        /// Starts a circle draw on parent: the substitute's center goes at the inherited
        /// mouseOffset, and the handlers below grow the radius until the button is released.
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

        static void Parent_MouseMove(object sender, MouseEventArgs e)
        {
            if (ROISubstitute is null)
            {
                return;
            }

            // Only a move with the left button down marks the draw as moved, but the radius is
            // updated on every move.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!IsMoved)
                {
                    IsMoved = true;
                }
            }

            Point cur = e.GetPosition(sender as IInputElement);
            // The radius is the distance from the start point to the cursor in parent coordinates,
            // e.g. start (10,10) and cursor (13,14) give 5.
            ROISubstitute.Radius = (cur - mouseOffset).Length;
        }

        static void Parent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ROISubstitute is null)
            {
                return;
            }

            // A release without a drag still finishes the draw if an earlier move left a nonzero
            // radius; with radius 0 nothing happens and the handlers stay attached.
            if (!IsMoved)
            {
                if (ROISubstitute.Radius > 0)
                {
                    IsMoved = true;
                }
            }

            if (IsMoved)
            {
                //此时转换容器的大小向 图像的大小.
                Point center = ROISubstitute.CenterPoint;
                var radius = ROISubstitute.Radius;
                double ControlToImageRadio = ROISubstitute.ControlToImageRadio;

                ICircleROI newroi = Activator.CreateInstance(drawRoiType) as ICircleROI;
                // Divides by the ratio and subtracts half a pixel, the inverse of
                // ChangeContainerPosition; with ratio 2, center (21,41) and radius 10 become image
                // center (10,20) and radius 5.
                newroi.CenterPoint = new Point(center.X / ControlToImageRadio - 0.5, center.Y / ControlToImageRadio - 0.5);
                newroi.Radius = radius / ControlToImageRadio;
                CompleteDraw(newroi);

                var element = sender as FrameworkElement;
                // Detaches the handlers Draw attached to this same element, so later mouse events
                // no longer reach the finished draw.
                element.MouseMove -= Parent_MouseMove;
                element.MouseLeftButtonUp -= Parent_MouseLeftButtonUp;

                BaseFinishDraw(ROISubstitute, element, null);
            }
        }

        /// <summary>
        /// Container width in control pixels, kept equal to the circle's diameter by
        /// ChangeContainerSize.
        /// </summary>
        public double ContainerWidth
        {
            get { return (double)GetValue(ContainerWidthProperty); }
            set { SetValue(ContainerWidthProperty, value); }
        }
        public static readonly DependencyProperty ContainerWidthProperty =
            DependencyProperty.Register("ContainerWidth", typeof(double), typeof(CircleROI), new PropertyMetadata((double)0));

        public double ContainerHeight
        {
            get { return (double)GetValue(ContainerHeightProperty); }
            set { SetValue(ContainerHeightProperty, value); }
        }
        public static readonly DependencyProperty ContainerHeightProperty =
            DependencyProperty.Register("ContainerHeight", typeof(double), typeof(CircleROI), new PropertyMetadata((double)0));

        /// <summary>
        /// Outer radius in image pixels; changing it resizes the container and also moves it,
        /// because the top-left corner depends on the radius.
        /// </summary>
        public double CircleRadius
        {
            get { return (double)GetValue(CircleRadiusProperty); }
            set { SetValue(CircleRadiusProperty, value); }
        }
        public static readonly DependencyProperty CircleRadiusProperty =
            DependencyProperty.Register("CircleRadius", typeof(double), typeof(CircleROI), new PropertyMetadata((double)0, OnCircleRadiusChanged));
        private static void OnCircleRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as CircleROI;

            ctrl.ChangeContainerSize();
            ctrl.ChangeContainerPosition();

            //重新生成显示内容.
            ctrl.OnPropertyChanged("RadiusSize");
        }

        /// <summary>
        /// Inner radius in image pixels; a nonzero value is the lower bound for the outer radius
        /// while SizeRect is dragged.
        /// </summary>
        public double MinRadius
        {
            get { return (double)GetValue(MinRadiusProperty); }
            set { SetValue(MinRadiusProperty, value); }
        }
        public static readonly DependencyProperty MinRadiusProperty =
            DependencyProperty.Register("MinRadius", typeof(double), typeof(CircleROI), new PropertyMetadata((double)0, OnMinRadiusChanged));
        /// <summary>
        /// Only the inner-circle sizes depend on MinRadius, so the container is left as it is.
        /// </summary>
        private static void OnMinRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as CircleROI;

            //重新生成显示内容.
            ctrl.OnPropertyChanged("InnerCircleSize");
            ctrl.OnPropertyChanged("MinRadiusSize");
        }

        /// <summary>
        /// Center in image pixels; only the container position depends on it.
        /// </summary>
        public Point CircleCenterPoint
        {
            get { return (Point)GetValue(CircleCenterPointProperty); }
            set { SetValue(CircleCenterPointProperty, value); }
        }
        public static readonly DependencyProperty CircleCenterPointProperty =
            DependencyProperty.Register("CircleCenterPoint", typeof(Point), typeof(CircleROI), new PropertyMetadata(new Point(), OnCircleCenterPointChanged));
        private static void OnCircleCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as CircleROI;
            ctrl.ChangeContainerPosition();
        }

        /// <summary>
        /// clickPoint is the last cursor position in parent coordinates, and curRadius and
        /// curMinRadius hold the radii being edited during a drag.
        /// </summary>
        System.Windows.Controls.Grid move;
        private System.Windows.Shapes.Rectangle SizeRect;
        private System.Windows.Shapes.Rectangle InnerRect;
        private Point clickPoint;
        private ImageViewItemsPage parent;
        private double curRadius;
        private double curMinRadius;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The cast gives null if the template has no part of that name, and the subscription
            // that follows then throws.
            move = Template.FindName("move", this) as System.Windows.Controls.Grid;
            move.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            SizeRect = Template.FindName("SizeRect", this) as System.Windows.Shapes.Rectangle;
            SizeRect.MouseLeftButtonDown += Move_MouseLeftButtonDown;
           
            InnerRect = Template.FindName("InnerRect", this) as System.Windows.Shapes.Rectangle;
            InnerRect.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            // Every drag position is measured against this ancestor page.
            parent = this.GetParent<ImageViewItemsPage>();                     
        }

        private void Move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var child = sender as FrameworkElement;
			
			//鼠标按下时，记录当前坐标
            clickPoint = e.GetPosition(parent);

			//保存圆的当前半径
			curRadius = CircleRadius;
			curMinRadius = MinRadius;

            // Capture keeps move and release events coming to the part even after the cursor
            // leaves it, and Handled stops the press from bubbling on.
            child.CaptureMouse();
            child.MouseMove += Move_MouseMove;
            child.MouseLeftButtonUp += Move_MouseLeftButtonUp;

            e.Handled = true;
        }

        private void Move_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var child = sender as FrameworkElement;
            Point cur = e.GetPosition(parent);

            // Cursor movement since the last event, in image pixels; with ratio 2, a 6-pixel move
            // becomes 3.
            Vector v = (cur - clickPoint) / ControlToImageRadio;
            bool IsSmall = false;             
            // Notes whether the cursor is left of the center, so that dragging away from the
            // center grows the radius on either side.
            if (cur.X / ControlToImageRadio < CircleCenterPoint.X)
            {
                IsSmall = true;
            }

            switch (child.Name)
            {
                case "move":
                    CircleCenterPoint += v;
                    // Resetting clickPoint makes each event add only the movement since the
                    // previous one.
                    clickPoint = cur;
                    break;
                case "SizeRect":
					// Keeps the vector below nonzero, since normalizing a zero vector gives NaN
					// components.
					if (curRadius <= 0)
					{
						curRadius = 1;
					}
					Vector direction = new Vector(curRadius, 0);
                    direction.Normalize();
                    if (IsSmall) direction.Negate();
                    // The direction is (1,0) or (-1,0), so the dot product is the horizontal
                    // movement, with its sign flipped on the left side; with v.X of 3, radius 10
                    // becomes 13 on the right and 7 on the left.
                    curRadius += v * direction;
                    // Abs keeps the radius non-negative when a drag crosses the center.
                    curRadius = Math.Abs(curRadius);
                    if (MinRadius != 0)
                    {
                        if (curRadius < MinRadius)
                        {
                            curRadius = MinRadius;
                        }
                    }
                    CircleRadius = curRadius;
                    clickPoint = cur;
                    break;
                case "InnerRect":
                    Vector direction1 = new Vector(CircleRadius, 0);
                    direction1.Normalize();
                    if (IsSmall) direction1.Negate();
                    curMinRadius += v * direction1;
                    curMinRadius = Math.Abs(curMinRadius);
                    // The inner radius is capped at the outer radius.
                    if (curMinRadius > CircleRadius)
                    {
                        curMinRadius = CircleRadius;
                    }
                    MinRadius = curMinRadius;
                    clickPoint = cur;
                    break;
                default:               
                    break;
            }

        }
        private void Move_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var child = sender as FrameworkElement;
            child.MouseMove -= Move_MouseMove;
            child.MouseLeftButtonUp -= Move_MouseLeftButtonUp;
            child.ReleaseMouseCapture();

            // Runs once per drag, after capture is released, with the DataContext as the
            // parameter.
            DataChangedCommand?.Execute(DataContext);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.Property.Name)
            {
                // A new ratio changes every control-pixel value, so size, position and all
                // computed sizes are refreshed.
                case "ControlToImageRadio":
                    ChangeContainerSize();
                    ChangeContainerPosition();
                    OnPropertyChanged("InnerCircleSize");
                    OnPropertyChanged("MinRadiusSize");
                    OnPropertyChanged("RadiusSize");
                    break;
                case "StrokeThickness":
                    OnPropertyChanged("RadiusSize");
                    break;

                default:
                    break;
            }
        }

        private void ChangeContainerSize()
        {
            // Diameter in control pixels, e.g. radius 5 at ratio 2 gives 20; Center depends on it,
            // so its change is announced too.
            ContainerWidth = CircleRadius * ControlToImageRadio * 2;
            ContainerHeight = ContainerWidth;
            OnPropertyChanged("Center");
        }

        private void ChangeContainerPosition()
        {
            // Top-left corner in control pixels; center (10,20), radius 5 and ratio 2 give
            // (11,31), and adding half the width of 20 gives (21,41), the drawn center.
            double X = (CircleCenterPoint.X - CircleRadius + 0.5) * ControlToImageRadio;
            double Y = (CircleCenterPoint.Y - CircleRadius + 0.5) * ControlToImageRadio;
            ContainerPosition = new Point(X, Y);
        }

        public double InnerCircleSize
        {
            get
            {
                return MinRadius * ControlToImageRadio * 2;
            }
        }

        public double MinRadiusSize
        {
            get
            {          
               return MinRadius * ControlToImageRadio;
            }
        }

        public double RadiusSize
        {
            get
            {
                return CircleRadius * ControlToImageRadio;
            }       
        }

        public Point Center
        {
            get
            {
                return new Point(ContainerWidth / 2, ContainerHeight / 2);
            }
        }
    }
}
