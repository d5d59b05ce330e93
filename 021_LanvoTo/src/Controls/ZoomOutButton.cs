/*
 * Works like ZoomInButton but calls Enlarge instead of Shrink, and binds IsEnabled two-way to the
 * target's EnableZoomOut value through the same BindingHelper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LanvoTo.Controls
{
    public class ZoomOutButton : Button
    {
        public static readonly DependencyProperty HookDorderixImageViewProperty = DependencyProperty
   .Register("HookDorderixImageView", typeof(LanvoTo.ImageView.DorderixImageView), typeof(ZoomOutButton), new PropertyMetadata(null, new PropertyChangedCallback(CallBack)));

        public static readonly DependencyProperty HookImageViewBoxProperty = DependencyProperty
.Register("HookImageViewBox", typeof(FrameworkElement), typeof(ZoomOutButton), new PropertyMetadata(null, new PropertyChangedCallback(CallBack)));

        static ZoomOutButton()
        {
            // Points the default style key at this type so that a style keyed on ZoomOutButton
            // supplies its template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ZoomOutButton), new FrameworkPropertyMetadata(typeof(ZoomOutButton)));
        }

        public ImageView.DorderixImageView HookDorderixImageView
        {
            set { SetValue(HookDorderixImageViewProperty, value); }
            get { return (ImageView.DorderixImageView)GetValue(HookDorderixImageViewProperty); }
        }

        public FrameworkElement HookImageViewBox
        {
            set { SetValue(HookImageViewBoxProperty, value); }
            get { return (FrameworkElement)GetValue(HookImageViewBoxProperty); }
        }


        /// <summary>
        /// Setting either hook to a non-null value rebinds IsEnabled to that object's
        /// EnableZoomOut; a null value does nothing.
        /// </summary>
        private static void CallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisElement = d as Button;
            if (e.NewValue != null)
                BindingHelper.BindingPath("EnableZoomOut", "IsEnabled", e.NewValue, BindingMode.TwoWay, thisElement);
        }

        protected override void OnClick()
        {
            base.OnClick();
            // When both hooks are set, both targets are enlarged on a single click.
            if (this.HookDorderixImageView != null)
            {
                HookDorderixImageView.Enlarge();
            }

            if (this.HookImageViewBox != null)
            {
                // A HookImageViewBox without a public Enlarge method is skipped, because GetMethod
                // returns null and ?. skips the call.
                HookImageViewBox.GetType().GetMethod("Enlarge")?.Invoke(HookImageViewBox, null);
            }

        }
    }
}
