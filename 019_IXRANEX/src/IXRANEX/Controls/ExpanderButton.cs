/*
 * A WPF toggle button that publishes a rotation Angle in degrees, worked out from its
 * ExpandDirection and whether it is checked. Angle is recomputed when Direction changes, when the
 * template is applied, and after each click. Nothing is recomputed while the button is collapsed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace IXRANEX.Controls
{
    public class ExpanderButton : ToggleButton,INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to LeftToRight, and the callback recomputes Angle as soon as Direction changes.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register("Direction",typeof(ExpandDirection),typeof(ExpanderButton), new PropertyMetadata(ExpandDirection.LeftToRight, (s, e) =>
           {
            (s as ExpanderButton)?.OnAngleChanged();
           }));

        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(ExpanderButton),new PropertyMetadata(0.0));
        static ExpanderButton()
        {
            // Makes the button look up a style keyed by the ExpanderButton type instead of the
            // ToggleButton one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpanderButton),new FrameworkPropertyMetadata(typeof(ExpanderButton)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            OnAngleChanged();
        }

        protected override void OnClick()
        {
            // The base call toggles IsChecked, so Angle has to be computed after it to match the
            // new state.
            base.OnClick();
            OnAngleChanged();
        }

        protected void OnAngleChanged()
        {
            // While collapsed, Angle keeps its old value until the next trigger.
            if (this.Visibility == Visibility.Collapsed) return;
            switch (Direction)
            {
                case ExpandDirection.DownToUp:
                    // The comparison with true treats a null IsChecked as unchecked. For example,
                    // LeftToRight gives 90 when unchecked and -90 when checked.
                    Angle = IsChecked == true ? 180 : 0;
                    break;
                case ExpandDirection.LeftToRight:
                    Angle = IsChecked == true ? -90 : 90;
                    break;
                case ExpandDirection.RightToLeft:
                    Angle = IsChecked == true ? 90 : -90;
                    break;
                case ExpandDirection.UpToDown:
                    Angle = IsChecked == true ? 0 : 180;
                    break;
            }
        }
        /// <summary>
        /// 方向
        /// </summary>
        public ExpandDirection Direction
        {
            get
            {
                return (ExpandDirection)GetValue(DirectionProperty);
            }
            set
            {
                SetValue(DirectionProperty, value);
            }
        }
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
