/*
 * A rectangular ROI substitute element that holds one Rect as a dependency property, so its XAML
 * and bindings can position and size the rectangle.
 */
using System.Windows;
using System.Windows.Controls;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// RectROISubstitute.xaml 的交互逻辑
    /// </summary>
    public partial class RectROISubstitute : ROISubstitute
    {
        /// <summary>
        /// Until a value is set this is default(Rect), meaning zero position and zero size.
        /// </summary>
        public static readonly DependencyProperty SubstituteRectProperty =
           DependencyProperty.Register("SubstituteRect", typeof(Rect), typeof(RectROISubstitute), new PropertyMetadata(default(Rect)));
        public Rect SubstituteRect
        {
            get { return (Rect)GetValue(SubstituteRectProperty); }
            set { SetValue(SubstituteRectProperty, value); }
        }
        public RectROISubstitute()
        {
            InitializeComponent();
        }
    }
}
