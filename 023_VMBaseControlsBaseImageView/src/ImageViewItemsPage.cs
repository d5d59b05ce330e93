/*
 * Base items control for the image-view pages. It holds the scaling values ThicknessScale and
 * ControlToImageRadio plus a host hit-test flag, and once its template is applied it exposes the
 * canvas named "Bd" as SubstituteHost. Subclasses read these values when they draw or create
 * items.
 */
using System.Windows;
using System.Windows.Controls;

namespace VMBaseControls.Base.ImageView
{
    public class ImageViewItemsPage : ItemsControl
    {
        public static readonly DependencyProperty IsHitTestVisibleOfHostProperty =
            DependencyProperty.Register("IsHitTestVisibleOfHost", typeof(bool), typeof(ImageViewItemsPage), new PropertyMetadata(true));

        public static readonly DependencyProperty ThicknessScaleProperty =
            DependencyProperty.Register("ThicknessScale", typeof(double), typeof(ImageViewItemsPage), new PropertyMetadata((double)1));

        public static readonly DependencyProperty ControlToImageRadioProperty =
            DependencyProperty.Register("ControlToImageRadio", typeof(double), typeof(ImageViewItemsPage), new PropertyMetadata((double)1));

        public bool IsHitTestVisibleOfHost
        {
            get { return (bool)GetValue(IsHitTestVisibleOfHostProperty); }
            set { SetValue(IsHitTestVisibleOfHostProperty, value); }
        }      

        public double ThicknessScale
        {
            get { return (double)GetValue(ThicknessScaleProperty); }
            set { SetValue(ThicknessScaleProperty, value); }
        }

        public double ControlToImageRadio
        {
            get { return (double)GetValue(ControlToImageRadioProperty); }
            set { SetValue(ControlToImageRadioProperty, value); }
        }

        /// <summary>
        /// Left empty without calling base, so the base class's response to gaining or losing mouse
        /// capture never runs.
        /// </summary>
        protected override void OnIsMouseCapturedChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Null until OnApplyTemplate runs, and it stays null if the template has no element named
        /// Bd or that element is not a Canvas.
        /// </summary>
        Canvas Child;
        public Canvas SubstituteHost
        {
            get { return Child; }
        }
        
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Child = Template.FindName("Bd", this) as Canvas;
        }
    }
}
