/*
 * An interactive crosshair over an image: a vertical and a horizontal line through CenterPoint
 * span the whole image, with a square grab handle at the crossing that can be dragged unless
 * IsLocked is set. CenterPoint is held in image pixels. A change to it, to ControlToImageRadio or
 * to the image size recomputes the line ends in control units, and thickness changes resize the
 * handle. Dragging turns mouse motion in the parent page into image-pixel steps on CenterPoint,
 * which feed back through the same change callback. Plain CLR values are refreshed through
 * PropertyChanged.
 */
using Apps.UIHelper.Extern;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VMBaseControls.Base.ImageView.Shape
{
    /// <summary>
    /// CrossControl.xaml 的交互逻辑
    /// </summary>
    public partial class CrossControl : Control, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string name)
        {
            // The handler is copied first so that one removed between the null check and the call
            // can't lead to a null call.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// The eight Line* properties hold the two lines' end points in control units and are
        /// written by ChangedPosition.
        /// </summary>
        public double Line1Point1X
        {
            get { return (double)GetValue(Line1Point1XProperty); }
            set { SetValue(Line1Point1XProperty, value); }
        }

        public static readonly DependencyProperty Line1Point1XProperty =
            DependencyProperty.Register("Line1Point1X", typeof(double), typeof(CrossControl), new PropertyMetadata(0D));

        public double Line1Point1Y
        {
            get { return (double)GetValue(Line1Point1YProperty); }
            set { SetValue(Line1Point1YProperty, value); }
        }

        public static readonly DependencyProperty Line1Point1YProperty =
            DependencyProperty.Register("Line1Point1Y", typeof(double), typeof(CrossControl), new PropertyMetadata(0D));

        public double Line1Point2X
        {
            get { return (double)GetValue(Line1Point2XProperty); }
            set { SetValue(Line1Point2XProperty, value); }
        }

        public static readonly DependencyProperty Line1Point2XProperty =
            DependencyProperty.Register("Line1Point2X", typeof(double), typeof(CrossControl), new PropertyMetadata(0D));

        public double Line1Point2Y
        {
            get { return (double)GetValue(Line1Point2YProperty); }
            set { SetValue(Line1Point2YProperty, value); }
        }

        public static readonly DependencyProperty Line1Point2YProperty =
            DependencyProperty.Register("Line1Point2Y", typeof(double), typeof(CrossControl), new PropertyMetadata(0D));



        public double Line2Point1X
        {
            get { return (double)GetValue(Line2Point1XProperty); }
            set { SetValue(Line2Point1XProperty, value); }
        }

        public static readonly DependencyProperty Line2Point1XProperty =
            DependencyProperty.Register("Line2Point1X", typeof(double), typeof(CrossControl), new PropertyMetadata(0D));

        public double Line2Point1Y
        {
            get { return (double)GetValue(Line2Point1YProperty); }
            set { SetValue(Line2Point1YProperty, value); }
        }

        public static readonly DependencyProperty Line2Point1YProperty =
            DependencyProperty.Register("Line2Point1Y", typeof(double), typeof(CrossControl), new PropertyMetadata(0D));

        public double Line2Point2X
        {
            get { return (double)GetValue(Line2Point2XProperty); }
            set { SetValue(Line2Point2XProperty, value); }
        }

        public static readonly DependencyProperty Line2Point2XProperty =
            DependencyProperty.Register("Line2Point2X", typeof(double), typeof(CrossControl), new PropertyMetadata(0D));

        public double Line2Point2Y
        {
            get { return (double)GetValue(Line2Point2YProperty); }
            set { SetValue(Line2Point2YProperty, value); }
        }

        public static readonly DependencyProperty Line2Point2YProperty =
            DependencyProperty.Register("Line2Point2Y", typeof(double), typeof(CrossControl), new PropertyMetadata(0D));

        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }

        /// <summary>
        /// CenterPoint, ControlToImageRadio, ImageSourceWidth and ImageSourceHeight all share
        /// PositionChanged, so a change to any one of them rebuilds the lines.
        /// </summary>
        public static readonly DependencyProperty CenterPointProperty =
            DependencyProperty.Register("CenterPoint", typeof(Point), typeof(CrossControl), new PropertyMetadata(new Point(), PositionChanged));

        private static void PositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cross = d as CrossControl;
            cross.ChangedPosition();
        }

        public double ControlToImageRadio
        {
            get { return (double)GetValue(ControlToImageRadioProperty); }
            set { SetValue(ControlToImageRadioProperty, value); }
        }

        /// <summary>
        /// This is the factor from image pixels to control units, and it defaults to 1.
        /// </summary>
        public static readonly DependencyProperty ControlToImageRadioProperty =
            DependencyProperty.Register("ControlToImageRadio", typeof(double), typeof(CrossControl), new PropertyMetadata(1D, PositionChanged));

        public int ImageSourceWidth
        {
            get { return (int)GetValue(ImageSourceWidthProperty); }
            set { SetValue(ImageSourceWidthProperty, value); }
        }

        public static readonly DependencyProperty ImageSourceWidthProperty =
            DependencyProperty.Register("ImageSourceWidth", typeof(int), typeof(CrossControl), new PropertyMetadata(0, PositionChanged));

        public int ImageSourceHeight
        {
            get { return (int)GetValue(ImageSourceHeightProperty); }
            set { SetValue(ImageSourceHeightProperty, value); }
        }

        public static readonly DependencyProperty ImageSourceHeightProperty =
            DependencyProperty.Register("ImageSourceHeight", typeof(int), typeof(CrossControl), new PropertyMetadata(0, PositionChanged));


        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }
        /// <summary>
        /// LockVisibility and UnLockVisibility are computed from IsLocked and are not dependency
        /// properties, so this callback raises their notifications by hand.
        /// </summary>
        public static readonly DependencyProperty IsLockedProperty = DependencyProperty.Register("IsLocked", typeof(bool), typeof(CrossControl), new PropertyMetadata(false, OnIsCheckChanged));

        private static void OnIsCheckChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cross = d as CrossControl;
            cross.OnPropertyChanged("LockVisibility");
            cross.OnPropertyChanged("UnLockVisibility");
        }


        public System.Windows.Media.Brush Stroke
        {
            get { return (System.Windows.Media.Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(System.Windows.Media.Brush), typeof(CrossControl), new PropertyMetadata(null));

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }
        /// <summary>
        /// StrokeThickness and ThicknessScale both route to ChangeThickness.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(CrossControl), new PropertyMetadata(1D, OnThicknessScaleChanged));

        public double ThicknessScale
        {
            get { return (double)GetValue(ThicknessScaleProperty); }
            set { SetValue(ThicknessScaleProperty, value); }
        }
        public static readonly DependencyProperty ThicknessScaleProperty = DependencyProperty.Register("ThicknessScale", typeof(double), typeof(CrossControl), new PropertyMetadata(1D, OnThicknessScaleChanged));
        private static void OnThicknessScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cross = d as CrossControl;
            cross.ChangeThickness();
        }

        /// <summary>
        /// This is the on-screen line thickness: StrokeThickness divided by ThicknessScale. A zero
        /// scale falls back to the raw thickness rather than dividing by zero.
        /// </summary>
        public double StrokeThicknessR
        {
            get
            {
                if (this.ThicknessScale == 0)
                    return StrokeThickness;
                return StrokeThickness / ThicknessScale;
            }
        }
        private Thickness moveMargin;
        /// <summary>
        /// PropertyChanged is raised only when the value actually differs.
        /// </summary>
        public Thickness MoveMargin
        {
            get { return moveMargin; }
            set
            {
                if (value != moveMargin)
                {
                    moveMargin = value;
                    OnPropertyChanged("MoveMargin");
                }
            }
        }

        /// <summary>
        /// The grab handle gets a stroke three times the scaled line thickness. Example: thickness
        /// 2 and scale 2 give 3.
        /// </summary>
        public double StrokeThicknessMove
        {
            get
            {
                if (this.ThicknessScale == 0)
                    return StrokeThickness;
                return StrokeThickness * 3.0 / ThicknessScale;
            }
        }

        private const int DEFAULT_WIDTH = 50;
        /// <summary>
        /// The handle's side length is 50 divided by the scale, so it stays the same size on
        /// screen. A scale of 2 gives 25, and a scale of 0 gives 50.
        /// </summary>
        public double MoveWidth
        {
            get
            {
                if (this.ThicknessScale == 0)
                    return DEFAULT_WIDTH;
                return DEFAULT_WIDTH / ThicknessScale;
            }
        }

        /// <summary>
        /// Visible while unlocked, and UnLockVisibility is its inverse.
        /// </summary>
        public Visibility LockVisibility
        {
            get
            {
                return IsLocked ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        public Visibility UnLockVisibility
        {
            get
            {
                return IsLocked ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private ImageViewItemsPage parent;
        private Grid move;
        /// <summary>
        /// The template must contain a Grid named move, since the drag handler is attached to it
        /// without a check. The ImageViewItemsPage ancestor is the fixed frame in which all drag
        /// positions are measured.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            move = Template.FindName("move", this) as Grid;
            move.MouseLeftButtonDown += Move_MouseLeftButtonDown;

            parent = Apps.UIHelper.Extern.UIHelper.GetParent<ImageViewItemsPage>(this);
        }

        public CrossControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns early while the image size is zero, leaving the lines as they were. Example:
        /// centre (100,50), ratio 0.5 and image 400x300 give a vertical line at x 50 from y 0 to
        /// 150 and a horizontal line at y 25 from x 0 to 200.
        /// </summary>
        private void ChangedPosition()
        {
            if (ImageSourceWidth == 0 || ImageSourceHeight == 0) return;
            this.Line1Point1X = CenterPoint.X * ControlToImageRadio;
            this.Line1Point1Y = 0;
            this.Line1Point2X = CenterPoint.X * ControlToImageRadio;
            this.Line1Point2Y = ImageSourceHeight * ControlToImageRadio;

            this.Line2Point1X = 0;
            this.Line2Point1Y = CenterPoint.Y * ControlToImageRadio;
            this.Line2Point2X = ImageSourceWidth * ControlToImageRadio;
            this.Line2Point2Y = CenterPoint.Y * ControlToImageRadio;
            ChangeThickness();
        }
        /// <summary>
        /// Holds the last mouse position relative to the parent during a drag, in control units.
        /// </summary>
        private Point clickPoint;
        /// <summary>
        /// Starts a drag by capturing the mouse, so moves and the release still arrive when the
        /// pointer leaves the handle. It subscribes the move and up handlers for this drag only.
        /// Handled keeps the press from reaching elements beneath.
        /// </summary>
        private void Move_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            if (IsLocked) return;
            FrameworkElement fe = sender as FrameworkElement;
            clickPoint = e.GetPosition(parent);
            fe.CaptureMouse();
            fe.MouseMove += Move_MouseMove;
            fe.MouseLeftButtonUp += Move_MouseLeftButtonUp;
            e.Handled = true;
        }
        /// <summary>
        /// Ends the drag by undoing the subscriptions and the capture set up on mouse down.
        /// </summary>
        private void Move_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            if (IsLocked) return;
            FrameworkElement fe = sender as FrameworkElement;
            fe.MouseMove -= Move_MouseMove;
            fe.MouseLeftButtonUp -= Move_MouseLeftButtonUp;
            fe.ReleaseMouseCapture();
        }
        private void Move_MouseMove(Object sender, MouseEventArgs e)
        {
            if (IsLocked) return;
            FrameworkElement fe = sender as FrameworkElement;
            Point currentPoint = e.GetPosition(parent);
            // Control-unit motion is divided by the ratio to get image pixels, so at ratio 0.5 a
            // 10-unit move shifts CenterPoint by 20. Setting CenterPoint fires PositionChanged,
            // and updating clickPoint makes each step relative to the previous one.
            Vector detalPoint = (currentPoint - clickPoint) / ControlToImageRadio;
            this.CenterPoint += detalPoint;
            clickPoint = currentPoint;
        }

        /// <summary>
        /// Centres the square handle on the crossing by moving its top-left corner back by half its
        /// width. Example: centre (100,50), ratio 0.5 and MoveWidth 25 give a left margin of 37.5
        /// and a top margin of 12.5.
        /// </summary>
        private void ChangeThickness()
        {
            MoveMargin = new Thickness(CenterPoint.X * ControlToImageRadio - this.MoveWidth / 2,
                CenterPoint.Y * ControlToImageRadio - this.MoveWidth / 2, 0, 0);
            OnPropertyChanged("StrokeThicknessR");
            OnPropertyChanged("StrokeThicknessMove");
            OnPropertyChanged("MoveWidth");
        }

        /// <summary>
        /// Recomputes the lines when visibility changes, so they match the current centre, ratio
        /// and image size.
        /// </summary>
        private void Control_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var mce = sender as CrossControl;
            mce.ChangedPosition();
        }
    }
}
