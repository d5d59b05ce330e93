/*
 * WPF Shape base for the inspection shapes. It renders the PathGeometry that subclasses build in
 * geometry. It keeps StrokeThickness at BaseStrokeThickness divided by ThicknessScale, and holds
 * the control-to-image ratio and image size. It also raises PropertyChanged by name for bindings.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace VMBaseControls.Base.ImageView.Shape
{
    /// <summary>
    /// 定义检测图形的基础路径属性
    /// </summary>
    public class ShapeControlBase : System.Windows.Shapes.Shape, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name; nothing happens when there are no
        /// subscribers.
        /// </summary>
        public void OnPropertyChanged(string strPropertyInfo)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyInfo));
            }
        }

        #region Properties
        /// <summary>
        /// 绘制的画笔宽度
        /// </summary>
        public double BaseStrokeThickness
        {
            get => (double)this.GetValue(BaseStrokeThicknessProperty);
            set => this.SetValue(BaseStrokeThicknessProperty, value);
        }

        public static readonly DependencyProperty BaseStrokeThicknessProperty = DependencyProperty.Register(
               "BaseStrokeThickness", typeof(double), typeof(ShapeControlBase), new PropertyMetadata(1.0, new PropertyChangedCallback(OnThicknessScaleChanged)));

        /// <summary>
        /// 画笔宽度缩放系数
        /// </summary>
        public double ThicknessScale
        {
            get => (double)this.GetValue(ThicknessScaleProperty);
            set => this.SetValue(ThicknessScaleProperty, value);
        }

        public static readonly DependencyProperty ThicknessScaleProperty = DependencyProperty.Register(
               "ThicknessScale", typeof(double), typeof(ShapeControlBase), new PropertyMetadata(1.0, new PropertyChangedCallback(OnThicknessScaleChanged)));

        private static void OnThicknessScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // WPF runs this callback only on a value change, not for the 1.0 defaults.
            var target = d as ShapeControlBase;
            target.ChangeThickness();
        }

        /// <summary>
        /// 控件大小与图像大小的比值(控件大小/图像大小)
        /// </summary>
        /// <remarks>用于再显示时根据缩放倍数将控件中或图像中的数位转换到图像中或控件中</remarks>
        public double ControlToImageRadio
        {
            get => (double)this.GetValue(ControlToImageRadioProperty);
            set => this.SetValue(ControlToImageRadioProperty, value);
        }

        /// <summary>
        /// Image coordinate times this ratio gives control coordinate, e.g. ratio 2 maps image x 30
        /// to control x 60. It has no callback here, so subclasses react to it themselves.
        /// </summary>
        public static readonly DependencyProperty ControlToImageRadioProperty = DependencyProperty.Register(
        "ControlToImageRadio", typeof(double), typeof(ShapeControlBase), new PropertyMetadata(1.0));

        /// <summary>
        /// 图像的宽度
        /// </summary>
        public int ImageSourceWidth
        {
            get => (int)this.GetValue(ImageSourceWidthProperty);
            set => this.SetValue(ImageSourceWidthProperty, value);
        }

        public static readonly DependencyProperty ImageSourceWidthProperty = DependencyProperty.Register(
        "ImageSourceWidth", typeof(int), typeof(ShapeControlBase), new PropertyMetadata(0));

        /// <summary>
        /// 图像的高度
        /// </summary>
        public int ImageSourceHeight
        {
            get => (int)this.GetValue(ImageSourceHeightProperty);
            set => this.SetValue(ImageSourceHeightProperty, value);
        }

        public static readonly DependencyProperty ImageSourceHeightProperty = DependencyProperty.Register(
             "ImageSourceHeight", typeof(int), typeof(ShapeControlBase), new PropertyMetadata(0));
        #endregion

        /// <summary>
        /// Returns the geometry field on each call, so subclasses can fill this PathGeometry or
        /// replace it.
        /// </summary>
        protected override Geometry DefiningGeometry => geometry;
        /// <summary>
        /// 定义图形的路径几何
        /// </summary>
        protected PathGeometry geometry = new PathGeometry();
        protected virtual void ChangeThickness()
        {
            // E.g. base 2 and scale 4 give 0.5.
            StrokeThickness = BaseStrokeThickness / ThicknessScale;
        }

    }
}
