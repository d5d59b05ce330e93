/*
 * A content control that carries two double dependency properties, ThicknessScale and
 * ControlToImageRadio, both defaulting to 1, so an item that is never given values is treated as
 * unscaled.
 */
using System.Windows;
using System.Windows.Controls;

namespace VMBaseControls.Base.ImageView
{
    public class DynamicItem : ContentControl
    {
        /// <summary>
        /// Registered on DynamicItem itself, so these are separate properties from the same-named
        /// ones on ImageViewItemsPage and have to be set or bound on each item.
        /// </summary>
        public static readonly DependencyProperty ThicknessScaleProperty =
            DependencyProperty.Register("ThicknessScale", typeof(double), typeof(DynamicItem), new PropertyMetadata((double)1));

        public static readonly DependencyProperty ControlToImageRadioProperty =
            DependencyProperty.Register("ControlToImageRadio", typeof(double), typeof(DynamicItem), new PropertyMetadata((double)1));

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
    }
}
