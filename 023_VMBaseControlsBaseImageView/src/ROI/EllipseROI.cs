/*
 * Shows an ellipse region of interest over an image and lets the user draw it by dragging, then
 * move, resize and rotate it. A static drawing phase (Draw, then the parent's mouse-move and
 * button-up handlers) grows one shared substitute shape outward from the press point. On release
 * it converts the centre and radii to image units through ControlToImageRadio and passes a new
 * IEllipseROI to CompleteDraw. Once placed, the ellipse properties hold image units, and their
 * change callbacks recompute the container's size and top-left corner in control units. The
 * template parts capture the mouse to edit those properties, and the cursor and thickness
 * properties feed the template bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using VMControls.RenderInterface;
using Apps.UIHelper.Extern;
using Colors = System.Windows.Media.Colors;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// 椭圆型ROI
    /// </summary>
    [ROIDisplayForInterfaceType(typeof(IEllipseROI))]
    public class EllipseROI : ROIControlBase
    {
        #region 成员变量

        /// <summary>
        /// The substitute is static, so only one ellipse draw can be in progress at a time, and the
        /// parent handlers do nothing until Draw has set it.
        /// </summary>
        static EllipseROISubstitute ROISubstitute;

        #region 椭圆型ROI的属性

        public static readonly DependencyProperty ContainerWidthProperty =
            DependencyProperty.Register("ContainerWidth", typeof(double), typeof(EllipseROI), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ContainerHeightProperty =
            DependencyProperty.Register("ContainerHeight", typeof(double), typeof(EllipseROI), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ContainerAngleProperty =
          DependencyProperty.Register("ContainerAngle", typeof(double), typeof(EllipseROI), new PropertyMetadata(0.0));

        /// <summary>
        /// Radii and centre are in image units, and the change callbacks scale them by
        /// ControlToImageRadio to lay out the container.
        /// </summary>
        public static readonly DependencyProperty EllipseRadiusXProperty =
          DependencyProperty.Register("EllipseRadiusX", typeof(double), typeof(EllipseROI), new PropertyMetadata(0.0, OnEllipseRadiusXChanged));

        public static readonly DependencyProperty EllipseRadiusYProperty =
        DependencyProperty.Register("EllipseRadiusY", typeof(double), typeof(EllipseROI), new PropertyMetadata(0.0, OnEllipseRadiusYChanged));

        public static readonly DependencyProperty EllipseCenterPointProperty =
        DependencyProperty.Register("EllipseCenterPoint", typeof(Point), typeof(EllipseROI), new PropertyMetadata(new Point(), OnEllipseCenterPointChanged));

        /// <summary>
        /// A change of angle is only copied into ContainerAngle, because rotating does not alter
        /// the container's size or position.
        /// </summary>
        public static readonly DependencyProperty EllipseAngleProperty =
        DependencyProperty.Register("EllipseAngle", typeof(double), typeof(EllipseROI), new PropertyMetadata(0.0, OnEllipseAngleChanged));
        #endregion
        #region 模板内控件

        Grid move;

        Rectangle SizeRectX;

        Rectangle SizeRectY;

        Path angle;

        /// <summary>
        /// Last pointer position relative to the parent page; each move step measures its delta
        /// from here and then advances it, so the deltas are incremental.
        /// </summary>
        Point clickPoint;

        ImageViewItemsPage parent;

        /// <summary>
        /// Signed running radius for a resize drag; the property receives its absolute value, so
        /// dragging past the centre keeps the radius positive, e.g. start 10, drag -15 image units,
        /// curRadiusX -5, EllipseRadiusX 5.
        /// </summary>
        double curRadiusX;

        double curRadiusY;

        #endregion
        /// <summary>
        /// Reused to undo the ellipse's rotation, so that drag deltas are measured along the
        /// ellipse's own axes.
        /// </summary>
        RotateTransform rotateTransform = new RotateTransform();
        /// <summary>
        /// Base size of the rotate handle, multiplied by StrokeThickness in AngleWidth and
        /// AngleHeight.
        /// </summary>
        double angleWidth = 9;
        double angleHeight = 13;

        #region 光标
        Cursor _LeftCursor, _TopCursor;
        /// <summary>
        /// NaN never equals any angle, so the first read of each cursor property always builds its
        /// cursor.
        /// </summary>
        double LeftCursorAngle = double.NaN;
        double TopCursorAngle = double.NaN;
        #endregion
        #endregion

        #region 构造和绘制方法

        static EllipseROI()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EllipseROI), new FrameworkPropertyMetadata(typeof(EllipseROI)));
        }

        /// <summary>
        /// Releases the cached bitmap cursors when the control is finalized.
        /// </summary>
        ~EllipseROI()
        {
            _LeftCursor?.Dispose();
            _TopCursor?.Dispose();
        }

        /// <summary>
        /// 在目标控件上绘制椭圆型ROI
        /// </summary>
        /// <param name="parent">目标控件</param>
        /// <param name="roiDataType">椭圆型ROI的数据源类型</param>
        public static void Draw(FrameworkElement parent, Type roiDataType)
        {
            BaseBeforeDraw(parent, roiDataType);
            ROISubstitute = new EllipseROISubstitute();
            // The press position held in mouseOffset becomes the fixed centre; only the radii
            // change while dragging.
            ROISubstitute.CenterPoint = mouseOffset;
            BaseAfterDraw(ROISubstitute, parent);

            // These handlers are attached per draw and removed again in Parent_MouseLeftButtonUp.
            parent.MouseMove += Parent_MouseMove;
            parent.MouseLeftButtonUp += Parent_MouseLeftButtonUp;
        }

        private static void Parent_MouseMove(object sender, MouseEventArgs e)
        {
            if (ROISubstitute == null)
                return;
            // Radii are the absolute offsets from the centre, so a drag in any direction gives a
            // positive size, e.g. centre (100,100) and mouse (130,80) give RadiusX 30 and RadiusY
            // 20.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (IsMoved == false)
                {
                    IsMoved = true;
                }
                var currentPoint = e.GetPosition(sender as IInputElement);
                Vector v = currentPoint - mouseOffset;
                ROISubstitute.RadiusX = Math.Abs(v.X);
                ROISubstitute.RadiusY = Math.Abs(v.Y);
            }
        }

        private static void Parent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ROISubstitute == null)
                return;
            // A click without movement creates no ROI, but the handlers are still detached and
            // BaseFinishDraw still runs.
            if (IsMoved == true)
            {
                var center = ROISubstitute.CenterPoint;
                var rx = ROISubstitute.RadiusX;
                var ry = ROISubstitute.RadiusY;
                var radio = ROISubstitute.ControlToImageRadio;

                // The type passed to Draw must implement IEllipseROI and have a parameterless
                // constructor for this instance to be created.
                var roi = Activator.CreateInstance(drawRoiType) as IEllipseROI;
                // Control to image units: divide by the ratio and subtract 0.5, which
                // ChangeContainerPosition adds back; with ratio 2, control centre (101,61) becomes
                // image (50,30).
                roi.CenterPoint = new Point(center.X / radio - 0.5, center.Y / radio - 0.5);
                roi.RadiusX = rx / radio;
                roi.RadiusY = ry / radio;
                CompleteDraw(roi);

            }
            var frameworkElement = sender as FrameworkElement;
            frameworkElement.MouseMove -= Parent_MouseMove;
            frameworkElement.MouseLeftButtonUp -= Parent_MouseLeftButtonUp;
            BaseFinishDraw(ROISubstitute, frameworkElement, null);
        }

        #endregion

        #region 自身属性

        public double ContainerWidth
        {
            get { return (double)GetValue(ContainerWidthProperty); }
            set { SetValue(ContainerWidthProperty, value); }
        }

        public double ContainerHeight
        {
            get { return (double)GetValue(ContainerHeightProperty); }
            set { SetValue(ContainerHeightProperty, value); }
        }

        public double ContainerAngle
        {
            get { return (double)GetValue(ContainerAngleProperty); }
            set { SetValue(ContainerAngleProperty, value); }
        }

        public double EllipseRadiusX
        {
            get { return (double)GetValue(EllipseRadiusXProperty); }
            set { SetValue(EllipseRadiusXProperty, value); }
        }

        /// <summary>
        /// The left edge depends on the radius, so the position is recomputed along with the width.
        /// </summary>
        private static void OnEllipseRadiusXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EllipseROI roi = d as EllipseROI;
            roi.ChangeContainerWidth();
            roi.ChangeContainerPosition();
        }

        public double EllipseRadiusY
        {
            get { return (double)GetValue(EllipseRadiusYProperty); }
            set { SetValue(EllipseRadiusYProperty, value); }
        }

        private static void OnEllipseRadiusYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EllipseROI roi = d as EllipseROI;
            roi.ChangeContainerHeight();
            roi.ChangeContainerPosition();
        }

        public Point EllipseCenterPoint
        {
            get { return (Point)GetValue(EllipseCenterPointProperty); }
            set { SetValue(EllipseCenterPointProperty, value); }
        }

        private static void OnEllipseCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EllipseROI roi = d as EllipseROI;
            roi.ChangeContainerPosition();
        }

        public double EllipseAngle
        {
            get { return (double)GetValue(EllipseAngleProperty); }
            set { SetValue(EllipseAngleProperty, value); }
        }

        private static void OnEllipseAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EllipseROI roi = d as EllipseROI;
            var Angle = (double)e.NewValue;
            roi.ContainerAngle = Angle;
        }

        /// <summary>
        /// All four parts share one press handler, and Move_MouseMove chooses the edit by element
        /// Name, so the template names must match its switch cases.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            move = Template.FindName("move", this) as Grid;
            move.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            SizeRectX = Template.FindName("SizeRectX", this) as Rectangle;
            SizeRectX.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            SizeRectY = Template.FindName("SizeRectY", this) as Rectangle;
            SizeRectY.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            angle = Template.FindName("angle", this) as Path;
            angle.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            // The parent page is the coordinate reference for every drag, so the deltas are not
            // disturbed when this control itself moves.
            parent = UIHelper.GetParent<ImageViewItemsPage>(this);
        }


        /// <summary>
        /// Capturing the mouse keeps move events arriving when the pointer leaves the small part,
        /// the current radii are snapshotted as the accumulation start, and Handled stops the press
        /// from bubbling to the drawing handlers.
        /// </summary>
        private void Move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var frameworkElement = sender as FrameworkElement;
            clickPoint = e.GetPosition(parent);
            curRadiusX = EllipseRadiusX;
            curRadiusY = EllipseRadiusY;
            frameworkElement.CaptureMouse();
            frameworkElement.MouseMove += Move_MouseMove;
            frameworkElement.MouseLeftButtonUp += Move_MouseLeftButtonUp;
            e.Handled = true;
        }

        private void Move_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var frameworkElement = sender as FrameworkElement;
                var curPoint = e.GetPosition(parent);
                // The delta is converted to image units, then inverse-rotated; with EllipseAngle
                // 90, a screen delta of (0,10) becomes (10,0), so dragging SizeRectX downward
                // grows RadiusX by 10.
                var delta = (curPoint - clickPoint) / ControlToImageRadio;
                rotateTransform.Angle = EllipseAngle;
                var p = rotateTransform.Inverse.Transform(new Point(delta.X, delta.Y));
                var polyDelt = new Vector(p.X, p.Y);
                switch (frameworkElement.Name)
                {
                    case "move":
                        {
                            // Moving uses the unrotated delta, since the centre lives in unrotated
                            // image coordinates.
                            EllipseCenterPoint += delta;
                            clickPoint = curPoint;
                            break;
                        }
                    case "SizeRectX":
                        curRadiusX += polyDelt.X;
                        EllipseRadiusX = Math.Abs(curRadiusX);
                        clickPoint = curPoint;
                        break;
                    case "SizeRectY":
                        curRadiusY += polyDelt.Y;
                        EllipseRadiusY = Math.Abs(curRadiusY);
                        clickPoint = curPoint;
                        break;
                    case "angle":
                        // va points from the centre to the pointer in image units; the rotation
                        // added is the signed angle in degrees, within -180 to 180, from va to va
                        // plus the delta.
                        var va = new Vector(curPoint.X / ControlToImageRadio - (EllipseCenterPoint.X), curPoint.Y / ControlToImageRadio - (EllipseCenterPoint.Y));
                        var vb = va + delta;
                        var ag = Vector.AngleBetween(va, vb);
                        EllipseAngle += ag;
                        clickPoint = curPoint;
                        break;

                }
            }
        }

        /// <summary>
        /// Each press subscribes once, so this release undoes exactly that subscription and
        /// capture, then notifies DataChangedCommand once per drag.
        /// </summary>
        private void Move_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var frameworkElement = sender as FrameworkElement;
            frameworkElement.MouseMove -= Move_MouseMove;
            frameworkElement.MouseLeftButtonUp -= Move_MouseLeftButtonUp;
            frameworkElement.ReleaseMouseCapture();
            if (frameworkElement.Name == "angle")
            {
                // After a rotation the cursor bindings are told to re-read, which regenerates the
                // rotated cursors for the new angle.
                OnPropertyChanged("LeftCursor");
                OnPropertyChanged("TopCursor");
            }
            DataChangedCommand?.Execute(this.DataContext);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.Property.Name)
            {
                // A new scale changes every control-unit dimension, so size and position are all
                // recomputed.
                case "ControlToImageRadio":
                    ChangeContainerWidth();
                    ChangeContainerHeight();
                    ChangeContainerPosition();
                    break;
                // These computed properties derive from StrokeThickness and are not dependency
                // properties, so their bindings are notified here.
                case "StrokeThickness":
                    OnPropertyChanged("MoveRectMargin");
                    OnPropertyChanged("NegativeStrokeThickness");
                    OnPropertyChanged("HotRectStrokeThickness");
                    OnPropertyChanged("AngleWidth");
                    OnPropertyChanged("AngleHeight");
                    OnPropertyChanged("AngelMargin");
                    break;
            }
        }

        #endregion

        #region 模板内绑定属性

        public Cursor AngleCursor
        {
            get
            {
              return RectROI.AngleCursor;
            }
        }

        /// <summary>
        /// The cursor is rebuilt only when the angle differs from the cached one, and the old one
        /// is disposed first; the angle is truncated to int, so 37.8 gives a 37-degree image.
        /// </summary>
        public Cursor LeftCursor
        {
            get
            {
                if (LeftCursorAngle != EllipseAngle)
                {
                    LeftCursorAngle = EllipseAngle;
                    _LeftCursor?.Dispose();
                    var v = ROIControlFrame.GetRotateImage(RectROI.GetBiArrowImage(), (int)EllipseAngle);
                    _LeftCursor = BitmapCursor.CreateBmpCursor(v);
                }
                return _LeftCursor;
            }
        }

        public Cursor TopCursor
        {
            get
            {
                if (TopCursorAngle != EllipseAngle)
                {
                    TopCursorAngle = EllipseAngle;
                    _TopCursor?.Dispose();
                    // The top handle's arrow is turned a further 90 degrees so that it lies along
                    // the ellipse's other axis.
                    var v = ROIControlFrame.GetRotateImage(RectROI.GetBiArrowImage(), (int)EllipseAngle + 90);
                    _TopCursor = BitmapCursor.CreateBmpCursor(v);
                }
                return _TopCursor;
            }
        }

        public double NegativeStrokeThickness
        {
            get { return -1 * StrokeThickness; }
        }

        public double HotRectStrokeThickness
        {
            get { return StrokeThickness * 2; }
        }

        public Thickness MoveRectMargin
        {
            get { return new Thickness(dwidth * NegativeStrokeThickness); }
        }

        public double AngleWidth
        {
            get { return angleWidth * StrokeThickness; }
        }

        public double AngleHeight
        {
            get { return angleHeight * StrokeThickness; }
        }

        /// <summary>
        /// Centres the rotate handle horizontally and lifts it by its full height; with
        /// StrokeThickness 2 the size is 18 by 26 and the margin is (-9,-26,-9,0).
        /// </summary>
        public Thickness AngelMargin
        {
            get { return new Thickness(-AngleWidth / 2, -AngleHeight, -AngleWidth / 2, 0); }
        }

        #endregion

        #region 辅助方法
        /// <summary>
        /// The container width is the diameter in control units, e.g. RadiusX 25 at ratio 2 gives
        /// 100.
        /// </summary>
        private void ChangeContainerWidth()
        {
            this.ContainerWidth = this.EllipseRadiusX * this.ControlToImageRadio * 2;
        }

        private void ChangeContainerHeight()
        {
            this.ContainerHeight = this.EllipseRadiusY * this.ControlToImageRadio * 2;
        }

        /// <summary>
        /// Top-left of the bounding box in control units; centre (50,30), radii 25 and 10 at ratio
        /// 2 give ((50-25+0.5)*2, (30-10+0.5)*2) = (51,41).
        /// </summary>
        private void ChangeContainerPosition()
        {
            double x = (this.EllipseCenterPoint.X - this.EllipseRadiusX + 0.5) * this.ControlToImageRadio;
            double y = (this.EllipseCenterPoint.Y - this.EllipseRadiusY + 0.5) * this.ControlToImageRadio;
            this.ContainerPosition = new Point(x, y);
        }

        #endregion
    }
}
