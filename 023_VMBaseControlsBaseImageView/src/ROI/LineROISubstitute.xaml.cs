/*
 * Temporary control shown while LineROI draws a line, holding both ends in control pixels.
 * LineROI.Draw puts both ends at the press point, its move handler moves EndPoint, and on
 * completion both are divided by ControlToImageRadio and shifted by 0.5 into image pixels.
 */
using System.Windows;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// LineROISubstitute.xaml 的交互逻辑
    /// </summary>
    public partial class LineROISubstitute : ROISubstitute
    {
        /// <summary>
        /// 起始点(X,Y;像素单位)
        /// </summary>
        public Point StartPoint
        {
            get => (Point)GetValue(StartPointProperty);
            set => SetValue(StartPointProperty, value);
        }

        public static readonly DependencyProperty StartPointProperty = DependencyProperty.Register(
            "StartPoint",
            typeof(Point),
            typeof(LineROISubstitute),
            new PropertyMetadata(new Point()));

        /// <summary>
        /// 终止点(X,Y;像素单位)
        /// </summary>
        public Point EndPoint
        {
            get => (Point)GetValue(EndPointProperty);
            set => SetValue(EndPointProperty, value);
        }

        public static readonly DependencyProperty EndPointProperty = DependencyProperty.Register(
            "EndPoint",
            typeof(Point),
            typeof(LineROISubstitute),
            new PropertyMetadata(new Point()));

        public LineROISubstitute()
        {
            // Loads the control's XAML markup.
            InitializeComponent();
        }
        
    }
}
