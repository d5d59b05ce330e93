/*
 * Draws a circular marker that is placed on a Canvas by its centre point, rotates about its own
 * centre and keeps a steady on-screen size while the surrounding view is zoomed. The X, Y and
 * Angle dependency properties run change callbacks that set Canvas.Left, Canvas.Top and the
 * rotation transform. OnScaleChange or SetScaleUI shrinks the inner view and its stroke by the
 * zoom factor. A mouse press is passed to the container only when that container is a
 * RectangleRoi.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// CircleArea.xaml 的交互逻辑
    /// </summary>
    public partial class CircleArea : UserControl, IArea, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for IsPressed. The setter raises PropertyChanged on every assignment, even
        /// when the value does not change.
        /// </summary>
        bool _IsPressed = false;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void  NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public bool IsPressed { 
            get
            {
                return _IsPressed;
            }
            set { 
                _IsPressed = value;
                NotifyPropertyChanged("IsPressed");
            }
        }
        public int Index { get; set; }
        public Point OldPoint { get; set; }
        public double OldRateX { get; set; }
        public double OldRateY { get; set; }

        /// <summary>
        /// Current zoom factor. It starts at 1, so if Loaded runs before any scale change, the
        /// inner view takes the control's own size.
        /// </summary>
        double ScaleX = 1;

        /// <summary>
        /// 缩放比例变化时,不管是图像变化而 引起变化,还是 被设置变化，都会被引起改变，要注意防止 循环。
        /// </summary>
        public void OnScaleChange(object sender, object Tag)
        {
            // A double Tag multiplies the transform's scale. For example, a ScaleX of 2 with a Tag
            // of 0.5 gives 1. A Tag of any other type leaves the coefficient at 1.
            double coefficent = 1;
            if (Tag is double)
                coefficent = (double)Tag;

            // The sender must be a ScaleTransform. Any other sender makes the cast null and throws
            // here.
            ScaleX = (sender as System.Windows.Media.ScaleTransform).ScaleX*coefficent;

            SetScaleUI();
        }
        void SetScaleUI()
        {
            SetScaleUI(ScaleX);
        }
        public void SetScaleUI(double Scale)
        {
            ScaleX = Scale;
            // Dividing by the scale keeps the stroke 2 pixels wide on screen. At a scale of 4, for
            // example, the thickness becomes 0.5.
            cview.StrokeThickness = 2/Scale;

            // InitWidth is only set in UserControl_Loaded, so a call made before Loaded sizes the
            // view to 0. The height copies the width to keep the circle round.
            this.view.Width = InitWidth / Scale;
            this.view.Height = this.view.Width;
        }

        #region /////////////////////
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }
        // Using a DependencyProperty as the backing store for Angle.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(CircleArea), new PropertyMetadata(0.0) { PropertyChangedCallback = OnAngleChanged });

        private static void OnAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((d as CircleArea)).ChangeAngle();
        }
        private void ChangeAngle()
        {
            // 绕中心旋转
            tlt.CenterX = Width / 2;
            // The rotation centre is half the control's Width and Height, so the control turns
            // about its middle.
            tlt.CenterY = Height / 2;
            tlt.Angle = Angle;
        }

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        // Using a DependencyProperty as the backing store for X.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(double), typeof(CircleArea), new PropertyMetadata(double.MinValue) { PropertyChangedCallback = OnXChanged });

        private static void OnXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((d as CircleArea)).ChangeX();
        }
        /// <summary>
        /// X is the centre, so Left equals X minus half the width. For example, X = 100 and Width =
        /// 20 gives Left = 90.
        /// </summary>
        private void ChangeX()
        {
            // 这里只能设置左边的
            this.SetValue(Canvas.LeftProperty, X - Width / 2);
        }
        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Y.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(CircleArea), new PropertyMetadata(double.MinValue) { PropertyChangedCallback = OnYChanged });

        private static void OnYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((d as CircleArea)).ChangeY();
        }
        private void ChangeY()
        {
            // 这里只能设置上边的
            this.SetValue(Canvas.TopProperty, Y - Height / 2);
        }
        #endregion

        public Point CurPoint { get; set; }

        public Control Container { set; get; }
        public CircleArea()
        {
            InitializeComponent();
        }

        private void view_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The click is ignored unless the container is a RectangleRoi.
            if (Container is RectangleRoi)
            {
                IsPressed = true;
                // The press position is stored relative to this control before the event is
                // forwarded to the container.
                CurPoint = e.GetPosition(this);
                (Container as RectangleRoi).Doth(this, e);
            }
        }
        double InitWidth;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The width at load is kept as the unscaled size that SetScaleUI divides by the zoom
            // factor.
            InitWidth = Width;
            this.view.Width = this.Width/ScaleX;
            this.view.Height = this.Height / ScaleX;
        }
    }
}
