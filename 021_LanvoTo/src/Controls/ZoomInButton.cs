/*
 * Shrinks an attached image view when clicked and keeps the button's own IsEnabled bound to the
 * target's EnableZoomIn value. Either hook property can name the target. Setting a hook to a
 * non-null value binds IsEnabled two-way through BindingHelper. On click, a DorderixImageView has
 * Shrink called directly, while any other element has a public Shrink method invoked by
 * reflection. BindingHelper builds the binding by resolving a property name to its dependency
 * property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace LanvoTo.Controls
{
    /// <summary>
    /// Zoom-in button. It can drive a DorderixImageView directly, or any element that exposes a
    /// public parameterless "Shrink" method.
    /// </summary>
    public class ZoomInButton : Button
    {
        /// <summary>
        /// Both hooks share CallBack, so the hook set last decides the source of IsEnabled.
        /// </summary>
        public static readonly DependencyProperty HookDorderixImageViewProperty = DependencyProperty
    .Register("HookDorderixImageView", typeof(LanvoTo.ImageView.DorderixImageView), typeof(ZoomInButton), new PropertyMetadata(null, new PropertyChangedCallback(CallBack)));

        public static readonly DependencyProperty HookImageViewBoxProperty = DependencyProperty
.Register("HookImageViewBox", typeof(FrameworkElement), typeof(ZoomInButton), new PropertyMetadata(null, new PropertyChangedCallback(CallBack)));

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


        private static void CallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisElement = d as Button;
            // Only a non-null new value creates a binding; setting a hook to null does nothing
            // here.
            if (e.NewValue != null)
                BindingHelper.BindingPath("EnableZoomIn", "IsEnabled", e.NewValue, BindingMode.TwoWay, thisElement);
        }


        static ZoomInButton()
        {
            // Points the default style key at this type so that a style keyed on ZoomInButton
            // supplies its template instead of Button's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ZoomInButton), new FrameworkPropertyMetadata(typeof(ZoomInButton)));
        }

        protected override void OnClick()
        {
            base.OnClick();
            // The hooks are independent, so when both are set, both targets shrink on a single
            // click.
            if (this.HookDorderixImageView != null)
            {
                HookDorderixImageView.Shrink();
            }
            if (this.HookImageViewBox != null)
            {
                // GetMethod returns null when no public method named Shrink exists, and ?. then
                // skips the call.
                HookImageViewBox.GetType().GetMethod("Shrink")?.Invoke(HookImageViewBox, null);
            }

        }
    }
    public static class BindingHelper
    {
        /// <summary>
        /// 创建绑定
        /// </summary>
        public static bool BindingPath(string path, string dpName, object model, BindingMode bindingMode, FrameworkElement targetElement)
        {
            // "Property" is appended to match the static field name; for example, "IsEnabled"
            // becomes IsEnabledProperty. A false result means no such property was found and
            // nothing was bound.
            var targetProperty = targetElement.GetDependencyProperty(dpName + "Property");

            if (targetProperty == null) return false;

            // The model is set as an explicit Source, so the binding does not depend on the
            // target's DataContext.
            var b = new Binding
            {
                Source = model,
                Path = new System.Windows.PropertyPath(path),
                Mode = bindingMode
            };

            //设置绑定
            targetElement.SetBinding(targetProperty, b);
            return true;
        }


    }
}
