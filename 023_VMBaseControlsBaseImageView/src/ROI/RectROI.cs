/*
 * Provides an interactive rectangle region on an image view that can be drawn, moved, resized from
 * its edges and corners, and rotated. Drawing uses static handlers: Draw hooks mouse events on the
 * host element, a substitute rectangle follows the cursor in control pixels, and on button release
 * the result is converted to image units and stored in a new IRectROI instance. Once placed, the
 * geometry lives in the RectWidth, RectHeight, RectCenterPoint and RectAngle dependency properties
 * in image units. Their callbacks recompute the container size, position and angle in control
 * pixels through ControlToImageRadio. The handle parts from the template send mouse-down to one
 * handler, which captures the mouse and picks the drag behaviour by the part's Name; resize
 * cursors are rebuilt lazily when the angle changes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// The attribute ties this control to IRectROI data, so that interface type is shown with this
    /// rectangle control.
    /// </summary>
    [ROIDisplayForInterfaceType(typeof(IRectROI))]
    public class RectROI : ROIControlBase
    {
        static RectROI()
        {
            // Makes WPF look up the default style and template keyed on RectROI itself rather than
            // on the base control type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RectROI), new FrameworkPropertyMetadata(typeof(RectROI)));
        }

        ~RectROI()
        {
            // Releases the cursors built by the angle-dependent cursor getters. The shared
            // AngleCursor and bi-arrow bitmap are static and are not released here.
            _LeftCursor?.Dispose();
            _TopCursor?.Dispose();
            _LeftTopCursor?.Dispose();
            _RightTopCursor?.Dispose();
        }

        /// <summary>
        /// Only one drawing session can be active at a time, because the substitute and the mouse
        /// handlers are static and shared by every instance.
        /// </summary>
        private static RectROISubstitute ROISubstitute;

        public static void Draw(FrameworkElement parent, Type roiDataType)
        {

            // Starts as a zero-size rectangle at mouseOffset. Parent_MouseMove then stretches it
            // from that anchor to the cursor.
            BaseBeforeDraw(parent, roiDataType);
            ROISubstitute = new RectROISubstitute();
            ROISubstitute.SubstituteRect = new Rect(mouseOffset.X, mouseOffset.Y, 0, 0);
            BaseAfterDraw(ROISubstitute, parent);

            // The handlers stay attached until Parent_MouseLeftButtonUp decides that a rectangle
            // was actually drawn.
            parent.MouseMove += Parent_MouseMove;
            parent.MouseLeftButtonUp += Parent_MouseLeftButtonUp;

            return;
        }
        private static void Parent_MouseMove(object sender, MouseEventArgs e)
        {
            if (ROISubstitute == null)
                return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (IsMoved == false)
                    IsMoved = true;
            }

            Point position = e.GetPosition(sender as IInputElement);
            // Rect(Point, Vector) spans the anchor and anchor + vector and normalises negative
            // sizes, so dragging up or left from the anchor still gives a positive width and
            // height.
            ROISubstitute.SubstituteRect = new Rect(mouseOffset, position - mouseOffset);

            return;
        }
        private static void Parent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ROISubstitute == null)
                return;

            // A release without any pressed move still counts as a drawn rectangle if the
            // substitute already has a positive size. If it has none, nothing is created and the
            // draw handlers remain attached.
            if (IsMoved == false)
                if (ROISubstitute.SubstituteRect.Width > 0 || ROISubstitute.SubstituteRect.Height > 0)
                    IsMoved = true;
            if (IsMoved)
            {
                Rect rect = ROISubstitute.SubstituteRect;
                double radio = ROISubstitute.ControlToImageRadio;

                IRectROI roiData = Activator.CreateInstance(drawRoiType) as IRectROI;
                // Control pixels are divided by the ratio to get image units, and the centre is
                // shifted by -0.5. Example: rect X=10, Width=20, ratio 2 gives centre x = (10 +
                // 10) / 2 - 0.5 = 9.5 and width 10. ChangeContainerPosition applies the reverse
                // mapping.
                roiData.CenterPoint = new Point((rect.X + rect.Width / 2) / radio - 0.5, (rect.Y + rect.Height / 2) / radio - 0.5);
                roiData.Width = rect.Width / radio;
                roiData.Height = rect.Height / radio;

                // The ROI data is handed on before the handlers are detached and BaseFinishDraw
                // cleans up the substitute.
                CompleteDraw(roiData);
                FrameworkElement parentElement = sender as FrameworkElement;
                parentElement.MouseMove -= Parent_MouseMove;
                parentElement.MouseLeftButtonUp -= Parent_MouseLeftButtonUp;

                BaseFinishDraw(ROISubstitute, parentElement);
            }

        }

        /// <summary>
        /// The container properties hold the on-screen size, angle and layout in control pixels.
        /// They are derived from the Rect* properties and are recomputed whenever those or
        /// ControlToImageRadio change.
        /// </summary>
        public double ContainerWidth
        {
            set
            {
                SetValue(ContainerWidthProperty, value);
            }
            get
            {
                return (double)GetValue(ContainerWidthProperty);
            }
        }
        public double ContainerHeight
        {
            set
            {
                SetValue(ContainerHeightProperty, value);
            }
            get
            {
                return (double)GetValue(ContainerHeightProperty);
            }
        }
        public double ContainerAngle
        {
            set
            {
                SetValue(ContainerAngleProperty, value);
            }
            get
            {
                return (double)GetValue(ContainerAngleProperty);
            }
        }

        public static readonly DependencyProperty ContainerWidthProperty =
            DependencyProperty.Register("ContainerWidth", typeof(double), typeof(RectROI), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ContainerHeightProperty =
            DependencyProperty.Register("ContainerHeight", typeof(double), typeof(RectROI), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ContainerAngleProperty =
            DependencyProperty.Register("ContainerAngle", typeof(double), typeof(RectROI), new PropertyMetadata(0.0));

        private Grid move;
        private Rectangle rect1;
        private Rectangle rect2;
        private Rectangle rect3;
        private Rectangle rect4;
        private Rectangle left;
        private Rectangle top;
        private Rectangle right;
        private Rectangle bottom;
        private Line line;

        private RotateArea topLeftRotate;
        private RotateArea topRightRotate;
        private RotateArea bottomLeftRotate;
        private RotateArea bottomRightRotate;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each named part must be present in the template. The `as` cast gives null for a
            // missing part, and the following subscription would then throw.
            move = this.Template.FindName("move", this) as Grid;
            // Every handle part feeds the same handler, which tells them apart by their x:Name.
            // Renaming a part in the template changes which branch of Move_MouseMove runs.
            move.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            rect1 = this.Template.FindName("rect1", this) as Rectangle;
            rect1.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            rect2 = this.Template.FindName("rect2", this) as Rectangle;
            rect2.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            rect3 = this.Template.FindName("rect3", this) as Rectangle;
            rect3.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            rect4 = this.Template.FindName("rect4", this) as Rectangle;
            rect4.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            left = this.Template.FindName("left", this) as Rectangle;
            left.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            top = this.Template.FindName("top", this) as Rectangle;
            top.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            right = this.Template.FindName("right", this) as Rectangle;
            right.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            bottom = this.Template.FindName("bottom", this) as Rectangle;
            bottom.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            topLeftRotate = Template.FindName("topLeftRotate", this) as RotateArea;
            topLeftRotate.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            topRightRotate = Template.FindName("topRightRotate", this) as RotateArea;
            topRightRotate.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            bottomLeftRotate = Template.FindName("bottomLeftRotate", this) as RotateArea;
            bottomLeftRotate.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            bottomRightRotate = Template.FindName("bottomRightRotate", this) as RotateArea;
            bottomRightRotate.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            line = this.Template.FindName("line", this) as Line;

            // The enclosing ImageViewItemsPage is the coordinate space for all drag positions, so
            // clickPoint and the current position stay comparable while the control itself moves.
            parent = Apps.UIHelper.Extern.UIHelper.GetParent<ImageViewItemsPage>(this);
        }
        public static Cursor AngleCursor
        {
            get
            {
                if (_AngleCursor == null)
                {
                    // Loaded once and cached for the lifetime of the process, shared by all
                    // instances.
                    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(@"VMBaseControls.Resources.鼠标旋转箭头.png");
                    System.Drawing.Bitmap image;
                    using (System.Drawing.Image loaded = System.Drawing.Image.FromStream(stream))
                    {
                        // The image is copied into a new Bitmap so that the stream-backed image
                        // can be disposed without invalidating the cursor source.
                        image = new System.Drawing.Bitmap(loaded);
                    }
                    stream.Dispose();
                    _AngleCursor = BitmapCursor.CreateBmpCursor(image);
                }
                return _AngleCursor;
            }
        }

        private static Cursor _AngleCursor = null;

        /// <summary>
        /// Starting at NaN forces a build on the first read, because NaN compares unequal to every
        /// angle.
        /// </summary>
        double LeftCursorAngle = double.NaN;
        public Cursor LeftCursor
        {
            get
            {
                // Rebuilds only when RectAngle has changed since the last build, and disposes the
                // previous cursor first. The angle is truncated to int for rotation, so 30.9°
                // draws at 30°.
                if (LeftCursorAngle != RectAngle)
                {
                    LeftCursorAngle = RectAngle;
                    _LeftCursor?.Dispose();
                    var bitmap = ROIControlFrame.GetRotateImage(GetBiArrowImage(), (int)RectAngle);
                    _LeftCursor = BitmapCursor.CreateBmpCursor(bitmap);
                }
                return _LeftCursor;
            }
        }
        private Cursor _LeftCursor;

        double LeftTopCursorAngle = double.NaN;
        public Cursor LeftTopCursor
        {
            get
            {
                if (LeftTopCursorAngle != RectAngle)
                {
                    LeftTopCursorAngle = RectAngle;
                    _LeftTopCursor?.Dispose();
                    // The diagonal cursors are offset by ±45° and the vertical one by 90° from the
                    // rectangle angle, so each arrow stays aligned with its edge or corner as the
                    // rectangle turns.
                    var bitmap = ROIControlFrame.GetRotateImage(GetBiArrowImage(), (int)RectAngle + 45);
                    _LeftTopCursor = BitmapCursor.CreateBmpCursor(bitmap);
                }
                return _LeftTopCursor;
            }
        }
        private Cursor _LeftTopCursor;

        double RightTopCursorAngle = double.NaN;
        public Cursor RightTopCursor
        {
            get
            {
                if (RightTopCursorAngle != RectAngle)
                {
                    RightTopCursorAngle = RectAngle;
                    _RightTopCursor?.Dispose();
                    var bitmap = ROIControlFrame.GetRotateImage(GetBiArrowImage(), (int)RectAngle - 45);
                    _RightTopCursor = BitmapCursor.CreateBmpCursor(bitmap);
                }
                return _RightTopCursor;
            }
        }
        private Cursor _RightTopCursor;

        double TopCursorAngle = double.NaN;
        public Cursor TopCursor
        {
            get
            {
                if (TopCursorAngle != RectAngle)
                {
                    TopCursorAngle = RectAngle;
                    _TopCursor?.Dispose();
                    var bitmap = ROIControlFrame.GetRotateImage(GetBiArrowImage(), (int)RectAngle + 90);
                    _TopCursor = BitmapCursor.CreateBmpCursor(bitmap);
                }
                return _TopCursor;
            }
        }
        private Cursor _TopCursor;

        private static System.Drawing.Bitmap image;
        /// <summary>
        /// Lazily loads the shared double-arrow bitmap that every resize cursor rotates. The same
        /// Bitmap instance is returned to all callers.
        /// </summary>
        public static System.Drawing.Bitmap GetBiArrowImage()
        {
            if (image == null)
            {
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(@"VMBaseControls.Resources.鼠标双向箭头.png");
                using (System.Drawing.Image loaded = System.Drawing.Image.FromStream(stream))
                {
                    image = new System.Drawing.Bitmap(loaded);
                }
                stream.Dispose();
            }
            return image;
        }

        /// <summary>
        /// Reused for every drag step; its Angle is set to RectAngle before each use, so it maps
        /// between the rectangle's local axes and image axes.
        /// </summary>
        RotateTransform rotateTransform = new RotateTransform();
        /// <summary>
        /// Anchor of the current drag in parent-page control pixels. Each step measures the offset
        /// from it and then moves it forward.
        /// </summary>
        Point clickPoint;
        ImageViewItemsPage parent;
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.Property.Name)
            {
                // A zoom change keeps the image-unit geometry and only rescales the on-screen
                // container.
                case "ControlToImageRadio":
                    ChangeContainerWidth();
                    ChangeContainerHeight();
                    ChangeContainerPosition();
                    break;
                // The handle sizes and margins are products of StrokeThickness, so their bindings
                // are told to re-read them.
                case nameof(StrokeThickness):
                    OnPropertyChanged(nameof(MoveRotateMargin));
                    OnPropertyChanged(nameof(AngleWidth));
                    OnPropertyChanged(nameof(AngleHeight));
                    OnPropertyChanged(nameof(AngelMargin));
                    OnPropertyChanged(nameof(ArrowWidth));
                    OnPropertyChanged(nameof(BottomArrowMargin));
                    break;
            }
        }

        private void Move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            FrameworkElement fe = sender as FrameworkElement;
            clickPoint = (e.GetPosition((IInputElement)parent));
            // Capturing keeps MouseMove and MouseLeftButtonUp arriving at this part even when the
            // cursor leaves it. The handlers are attached per drag and removed on release.
            fe.CaptureMouse();
            fe.MouseMove += Move_MouseMove;
            fe.MouseLeftButtonUp += Move_MouseLeftButtonUp;
            // Wheel rotation is only enabled while dragging the body, and only when the data
            // context reports that angles are enabled.
            if (fe.Name == "move")
                if (this.DataContext is IAngleEnable d && d.IsAngleEnable)
                    fe.MouseWheel += userControl_MouseWheel;
            // Marks the press as handled so that it does not bubble further up the visual tree.
            e.Handled = true;

        }

        private void Move_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            FrameworkElement fe = sender as FrameworkElement;
            Point currentPosition = e.GetPosition((IInputElement)parent);
            // The drag offset in image units. Example: a 10-pixel move at ratio 2 gives 5 image
            // units.
            Vector mouseOffset = (currentPosition - clickPoint) / ControlToImageRadio;

            rotateTransform.Angle = RectAngle;
            // Rotating the offset back by RectAngle expresses it along the rectangle's own width
            // and height axes, so edge drags resize correctly on a rotated rectangle.
            Point relativeMouseOffset = rotateTransform.Inverse.Transform(new Point(mouseOffset.X, mouseOffset.Y));

            Vector newMouseOffset = new Vector(relativeMouseOffset.X, relativeMouseOffset.Y);
            double tempRectWidth = RectWidth;
            double tempRectHeight = RectHeight;

            switch (fe.Name)
            {
                case "left":
                    // Moving one edge by d changes the size by d, and the centre moves by half of
                    // d (rotated back to image axes) so that the opposite edge stays fixed.
                    // Example at 0°: dragging the left edge by -4 widens the rectangle by 4 and
                    // shifts the centre by -2.
                    tempRectWidth -= newMouseOffset.X;
                    AdjustRect(currentPosition, tempRectWidth, tempRectHeight, ref newMouseOffset, true, true);
                    var lp = rotateTransform.Transform(new Point(newMouseOffset.X, 0));
                    RectCenterPoint += new Vector(lp.X, lp.Y) / 2d;
                    break;
                case "top":
                    tempRectHeight -= newMouseOffset.Y;
                    AdjustRect(currentPosition, tempRectWidth, tempRectHeight, ref newMouseOffset, false, true);
                    var tp = rotateTransform.Transform(new Point(0, newMouseOffset.Y));
                    RectCenterPoint += new Vector(tp.X, tp.Y) / 2d;
                    break;
                case "right":
                    tempRectWidth += newMouseOffset.X;
                    AdjustRect(currentPosition, tempRectWidth, tempRectHeight, ref newMouseOffset, false, true);
                    var rp = rotateTransform.Transform(new Point(newMouseOffset.X, 0));
                    RectCenterPoint += new Vector(rp.X, rp.Y) / 2d;
                    break;

                case "bottom":
                    tempRectHeight += newMouseOffset.Y;
                    AdjustRect(currentPosition, tempRectWidth, tempRectHeight, ref newMouseOffset, false, false);
                    var bp = rotateTransform.Transform(new Point(0, newMouseOffset.Y));
                    RectCenterPoint += new Vector(bp.X, bp.Y) / 2d;
                    break;

                case "move":
                    // Moving the body uses the unrotated image-space offset directly. Resetting
                    // clickPoint makes the next step incremental.
                    RectCenterPoint += mouseOffset;
                    clickPoint = currentPosition;
                    break;

                // The sign pattern makes rect1 act as the top-left corner, rect2 as top-right,
                // rect3 as bottom-right and rect4 as bottom-left. Each corner changes both sizes,
                // and the centre moves by half of the rotated offset.
                case "rect1":
                    tempRectWidth -= newMouseOffset.X;
                    tempRectHeight -= newMouseOffset.Y;
                    AdjustRect(currentPosition, tempRectWidth, tempRectHeight, ref newMouseOffset, true, true);
                    var r1p = rotateTransform.Transform(new Point(newMouseOffset.X, newMouseOffset.Y));
                    RectCenterPoint += new Vector(r1p.X, r1p.Y) / 2d;
                    break;
                case "rect2":
                    tempRectWidth += newMouseOffset.X;
                    tempRectHeight -= newMouseOffset.Y;
                    AdjustRect(currentPosition, tempRectWidth, tempRectHeight, ref newMouseOffset, false, true);
                    var r2p = rotateTransform.Transform(new Point(newMouseOffset.X, newMouseOffset.Y));
                    RectCenterPoint += new Vector(r2p.X, r2p.Y) / 2d;
                    break;
                case "rect3":
                    tempRectWidth += newMouseOffset.X;
                    tempRectHeight += newMouseOffset.Y;
                    AdjustRect(currentPosition, tempRectWidth, tempRectHeight, ref newMouseOffset, false, false);
                    var r3p = rotateTransform.Transform(new Point(newMouseOffset.X, newMouseOffset.Y));
                    RectCenterPoint += new Vector(r3p.X, r3p.Y) / 2d;
                    break;
                case "rect4":
                    tempRectWidth -= newMouseOffset.X;
                    tempRectHeight += newMouseOffset.Y;
                    AdjustRect(currentPosition, tempRectWidth, tempRectHeight, ref newMouseOffset, true, false);
                    var r4p = rotateTransform.Transform(new Point(newMouseOffset.X, newMouseOffset.Y));
                    RectCenterPoint += new Vector(r4p.X, r4p.Y) / 2d;
                    break;

                case "bottomRightRotate":
                case "bottomLeftRotate":
                case "topRightRotate":
                case "topLeftRotate":

                    // The vector from the rectangle centre to the cursor, in image units.
                    Vector realPoint = new Vector(currentPosition.X / ControlToImageRadio - RectCenterPoint.X,
                         currentPosition.Y / ControlToImageRadio - RectCenterPoint.Y);
                    Vector startPositon = realPoint + mouseOffset;
                    // The signed angle in degrees between the centre-to-cursor vector and that
                    // vector extended by the drag offset. This value is added to the current
                    // angle.
                    var dr = Vector.AngleBetween(realPoint, startPositon);

                    double addAngle = RectAngle + dr;
                    // Wraps the result into [-180, 180]. Example: 170 + 20 = 190 becomes -170.
                    if (addAngle > 180)
                        addAngle -= 360;
                    else if (addAngle < -180)
                        addAngle += 360;
                    RectAngle = addAngle;
                    clickPoint = currentPosition;
                    break;
            }
        }

        /// <summary>
        /// Applies the proposed size and clamps any negative size to zero. The isLeft and isTop
        /// flags give the sign for the edge being dragged.
        /// </summary>
        void AdjustRect(Point curPoint, double tempRectWidth, double tempRectHeight, ref Vector newOffSet, bool isLeft = false, bool isTop = false)
        {
            bool hasAdj = false;
            if (tempRectWidth < 0)
            {
                // Reads the old size before zeroing it, so the offset becomes exactly the
                // displacement that collapses the edge onto its opposite one. Example: left edge,
                // width 3, drag +5 gives an offset of +3, width 0, and a centre shift of +1.5.
                newOffSet.X = (isLeft ? 1 : -1) * RectWidth;
                RectWidth = 0;
                hasAdj = true;
            }
            else
            {
                RectWidth = tempRectWidth;
            }

            if (tempRectHeight < 0)
            {
                newOffSet.Y = (isTop ? 1 : -1) * RectHeight;
                RectHeight = 0;
                hasAdj = true;
            }
            else
            {
                RectHeight = tempRectHeight;
            }

            if (hasAdj)
            {
                // When clamped, clickPoint only advances by the consumed displacement, converted
                // back to control pixels. The rest of the drag stays pending instead of being lost
                // or turning into a flip.
                var rrP = rotateTransform.Transform(new Point(newOffSet.X, newOffSet.Y));
                Vector offset = new Vector(rrP.X, rrP.Y) * ControlToImageRadio;
                clickPoint += offset;
            }
            else
            {
                // Without clamping, the whole offset was used, so the anchor jumps to the cursor.
                clickPoint = curPoint;
            }
        }

        void Move_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            fe.MouseMove -= Move_MouseMove;
            fe.MouseLeftButtonUp -= Move_MouseLeftButtonUp;
            fe.ReleaseMouseCapture();
            if (fe.Name == "move")
                fe.MouseWheel -= userControl_MouseWheel;

            // The change is reported once per drag on button release, not on each move step.
            DataChangedCommand?.Execute(this.DataContext);
        }

        /// <summary>
        /// The base sizes scale linearly with StrokeThickness. Example: thickness 2 gives
        /// AngleWidth 18, AngleHeight 26 and AngelMargin (-9, -26, -9, 0).
        /// </summary>
        public double AngleWidth { get => angleWidth * StrokeThickness; }
        public double AngleHeight { get => angleHeight * StrokeThickness; }
        public Thickness AngelMargin { get => new Thickness(-AngleWidth / 2, -AngleHeight, -AngleWidth / 2, 0); }
        public Thickness BottomArrowMargin { get => new Thickness(-ArrowWidth, -ArrowWidth, 0, -ArrowWidth); }

        double angleWidth = 9;
        double angleHeight = 13;
        double arrowWidth = 6;

        void ChangeContainerWidth()
        {
            ContainerWidth = RectWidth * ControlToImageRadio;
        }

        void ChangeContainerHeight()
        {
            ContainerHeight = RectHeight * ControlToImageRadio;
        }

        void ChangeContainerPosition()
        {
            // The reverse of the mapping in Parent_MouseLeftButtonUp. Example: centre 9.5, width
            // 10, ratio 2 gives x = (9.5 - 5 + 0.5) * 2 = 10.
            double x = (RectCenterPoint.X - RectWidth / 2 + 0.5) * ControlToImageRadio;

            double y = (RectCenterPoint.Y - RectHeight / 2 + 0.5) * ControlToImageRadio;

            ContainerPosition = new Point(x, y);
            // The centre-line endpoints depend on the container size, so their bindings are
            // refreshed together with the position.
            SetCenterLinePosition();
        }

        void SetCenterLinePosition()
        {
            OnPropertyChanged(nameof(StartPoint));
            OnPropertyChanged(nameof(EndPoint));
        }

        private void userControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel notch of 120 is one step of S1 degrees. Partial deltas are rounded away
            // from zero: delta 60 gives 0.5 notches, rounded to 1, so +0.5°; delta 30 gives 0.25
            // notches, rounded to 0, so no change; delta -240 gives -1°.
            double roundOffset = Math.Round((e.Delta / 120d), MidpointRounding.AwayFromZero) * S1;
            double angle = RectAngle + roundOffset;
            // Uses the same wrap into [-180, 180] as handle rotation. Example: -179.75 - 0.5 =
            // -180.25 becomes 179.75.
            if (angle < -180)
            {
                RectAngle = 360 + angle;
            }
            else if (angle > 180)
            {
                RectAngle = angle - 360;
            }
            else
            {
                RectAngle = angle;
            }
            e.Handled = true;
        }
        const double S1 = 0.5d;

        /// <summary>
        /// Width, height, centre and angle are kept in image units. Their change callbacks keep the
        /// pixel-space container properties in step, whether the value comes from a drag or from a
        /// binding.
        /// </summary>
        public static readonly DependencyProperty RectWidthProperty =
            DependencyProperty.Register("RectWidth", typeof(double), typeof(RectROI), new PropertyMetadata(0.0, OnRectWidthChanged));
        public double RectWidth
        {
            set
            {
                SetValue(RectWidthProperty, value);
            }
            get
            {
                return (double)GetValue(RectWidthProperty);
            }
        }

        private static void OnRectWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectROI rectROI = d as RectROI;
            rectROI.ChangeContainerWidth();
            // The position depends on both the width and the centre, so a width change moves the
            // container's top-left corner as well.
            rectROI.ChangeContainerPosition();
        }

        public static readonly DependencyProperty RectHeightProperty =
            DependencyProperty.Register("RectHeight", typeof(double), typeof(RectROI), new PropertyMetadata(0.0, OnRectHeightChanged));
        public double RectHeight
        {
            set
            {
                SetValue(RectHeightProperty, value);
            }
            get
            {
                return (double)GetValue(RectHeightProperty);
            }
        }

        private static void OnRectHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectROI rectROI = d as RectROI;
            rectROI.ChangeContainerHeight();
            rectROI.ChangeContainerPosition();
        }

        public static readonly DependencyProperty RectCenterPointProperty =
            DependencyProperty.Register("RectCenterPoint", typeof(Point), typeof(RectROI), new PropertyMetadata(new Point(), OnRectCenterPointChanged));
        public Point RectCenterPoint
        {
            set
            {
                SetValue(RectCenterPointProperty, value);
            }
            get
            {
                return (Point)GetValue(RectCenterPointProperty);
            }
        }
        private static void OnRectCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectROI rectROI = d as RectROI;
            rectROI.ChangeContainerPosition();
        }

        public static readonly DependencyProperty RectAngleProperty =
            DependencyProperty.Register("RectAngle", typeof(double), typeof(RectROI), new PropertyMetadata(0.0, OnRectAngleChanged));

        public double RectAngle
        {
            set
            {
                SetValue(RectAngleProperty, value);
            }
            get
            {
                return (double)GetValue(RectAngleProperty);
            }
        }
        private static void OnRectAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectROI rectROI = d as RectROI;
            double angle = (double)e.NewValue;
            // Mirrors the angle into the container, and raises notifications so that cursor
            // bindings re-read the getters, which rebuild for the new angle.
            rectROI.ContainerAngle = angle;
            rectROI.OnPropertyChanged(nameof(LeftCursor));
            rectROI.OnPropertyChanged(nameof(RightTopCursor));
            rectROI.OnPropertyChanged(nameof(LeftTopCursor));
            rectROI.OnPropertyChanged(nameof(TopCursor));
        }

        public Thickness MoveRotateMargin
        {
            get
            {
                return new Thickness(4 * dwidth * NegativeStrokeThickness);
            }
        }

        public Point StartPoint
        {
            get
            {
                // Both points lie on a horizontal line through the container centre, 1.5 widths
                // either side. Example: a 100×40 container gives (-100, 20) to (200, 20).
                Point p1 = new Point(ContainerWidth / 2, ContainerHeight / 2);
                Point p2 = new Point(p1.X - 1.5 * ContainerWidth, p1.Y);
                return p2;
            }
        }

        public Point EndPoint
        {
            get
            {
                Point p1 = new Point(ContainerWidth / 2, ContainerHeight / 2);
                Point p2 = new Point(p1.X + 1.5 * ContainerWidth, p1.Y);
                return p2;
            }
        }

        public bool IsSeqRect { get; set; }
    }
}
