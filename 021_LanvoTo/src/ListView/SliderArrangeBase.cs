/*
 * Holds the shared state and handlers for a range picker whose two sliders and two number boxes
 * edit StartValue and EndValue. Derived controls or their markup wire these handlers. A slider's
 * ValueChanged writes its value through at once, while StartValueChanged and EndValueChanged are
 * raised only when an edit is committed: on a thumb release, a repeat-button click or a box losing
 * focus. The left and right toggles set IsSubscribeLeft and IsSubscribeRight, and either one being
 * on hides the sliders.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace LanvoTo.ListView
{
    /// <summary>
    /// Base of the two-thumb range pickers: StartValue and EndValue, two sliders (SL_Bat1 for the
    /// start, SL_Bat2 for the end), two number boxes (T1, T2) and the left/right toggles that
    /// subscribe a side instead of giving it a value.
    /// </summary>
    public class SliderArrangeBase : UserControl
    {
        /// <summary>
        /// Both values bind two way by default, so a slider move reaches the bound source before
        /// any event is raised.
        /// </summary>
        public static readonly DependencyProperty StartValueProperty =
            DependencyProperty.Register("StartValue", typeof(double), typeof(SliderArrangeBase), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public double StartValue
        {
            get { return (double)GetValue(StartValueProperty); }
            set { SetValue(StartValueProperty, value); }
        }

        public static readonly DependencyProperty EndValueProperty =
            DependencyProperty.Register("EndValue", typeof(double), typeof(SliderArrangeBase), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public double EndValue
        {
            get { return (double)GetValue(EndValueProperty); }
            set { SetValue(EndValueProperty, value); }
        }

        public static readonly DependencyProperty SilderWidthProperty =
            DependencyProperty.Register("SilderWidth", typeof(int), typeof(SliderArrangeBase), new PropertyMetadata(0));
        public int SilderWidth
        {
            get { return (int)GetValue(SilderWidthProperty); }
            set { SetValue(SilderWidthProperty, value); }
        }

        public static readonly DependencyProperty SliderVisibilityProperty =
            DependencyProperty.Register("SliderVisibility", typeof(Visibility), typeof(SliderArrangeBase), new PropertyMetadata(Visibility.Visible));
        public Visibility SliderVisibility
        {
            get { return (Visibility)GetValue(SliderVisibilityProperty); }
            set { SetValue(SliderVisibilityProperty, value); }
        }

        /// <summary>
        /// Changing either flag reruns ChangedSliderVisibility, which derived classes can override.
        /// </summary>
        public static readonly DependencyProperty IsSubscribeLeftProperty =
            DependencyProperty.Register("IsSubscribeLeft", typeof(bool), typeof(SliderArrangeBase), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSubscribeChanged));
        public bool IsSubscribeLeft
        {
            get { return (bool)GetValue(IsSubscribeLeftProperty); }
            set { SetValue(IsSubscribeLeftProperty, value); }
        }

        public static readonly DependencyProperty IsSubscribeRightProperty =
            DependencyProperty.Register("IsSubscribeRight", typeof(bool), typeof(SliderArrangeBase), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSubscribeChanged));
        public bool IsSubscribeRight
        {
            get { return (bool)GetValue(IsSubscribeRightProperty); }
            set { SetValue(IsSubscribeRightProperty, value); }
        }

        private static void OnSubscribeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SliderArrangeBase).ChangedSliderVisibility();
        }

        /// <summary>
        /// Raised when the start or end value has been committed (drag ended, step clicked, popup closed).
        /// </summary>
        public event EventHandler StartValueChanged;
        public event EventHandler EndValueChanged;

        protected NumericControl T1;
        protected NumericControl T2;
        /// <summary>
        /// The sliders are known only after each has raised ValueChanged once; until then
        /// ClipSilder skips them.
        /// </summary>
        private Slider startSlider;
        private Slider endSlider;
        /// <summary>
        /// Set by a thumb press so that only a release after it raises the commit events.
        /// </summary>
        private bool isThumbDragging;

        protected virtual void ChangedSliderVisibility()
        {
            // Sliders show only while neither side is subscribed; e.g. left on and right off
            // collapses them.
            SliderVisibility = (IsSubscribeLeft || IsSubscribeRight) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Puts both sliders on the current start and end values.
        /// </summary>
        protected void ClipSilder()
        {
            // Setting a slider's Value to a different number raises its ValueChanged, which writes
            // the same value back to StartValue or EndValue.
            if (startSlider != null) startSlider.Value = StartValue;
            if (endSlider != null) endSlider.Value = EndValue;
        }

        protected void DoStartValueChange()
        {
            StartValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected void DoEndValueChange()
        {
            EndValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void T1_Loaded(object sender, RoutedEventArgs e)
        {
            // Kept for derived classes; a sender that is not a NumericControl leaves T1 null.
            T1 = sender as NumericControl;
        }

        protected virtual void T2_Loaded(object sender, RoutedEventArgs e)
        {
            T2 = sender as NumericControl;
        }

        /// <summary>
        /// Pushes the typed text to the source before raising StartValueChanged, so listeners read
        /// the new value.
        /// </summary>
        protected virtual void T1_LostFocus(object sender, RoutedEventArgs e)
        {
            (sender as NumericControl)?.ForceUpdateSource();
            DoStartValueChange();
        }

        protected virtual void T2_LostFocus(object sender, RoutedEventArgs e)
        {
            (sender as NumericControl)?.ForceUpdateSource();
            DoEndValueChange();
        }

        protected void TypeChangeLeft_Click(object sender, RoutedEventArgs e)
        {
            // A null sender or an unchecked or indeterminate toggle gives false.
            IsSubscribeLeft = (sender as ToggleButton)?.IsChecked == true;
        }

        protected void TypeChangeRight_Click(object sender, RoutedEventArgs e)
        {
            IsSubscribeRight = (sender as ToggleButton)?.IsChecked == true;
        }

        protected void SL_Bat1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ValueChanged fires for any change, including one from ClipSilder, and is not treated
            // as a commit.
            startSlider = sender as Slider;
            StartValue = e.NewValue;
        }

        protected void SL_Bat2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            endSlider = sender as Slider;
            EndValue = e.NewValue;
        }

        protected void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isThumbDragging = true;
        }

        protected void Thumb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!isThumbDragging)
                return;
            // Both events are raised together, whichever thumb was released.
            isThumbDragging = false;
            DoStartValueChange();
            DoEndValueChange();
        }

        protected void RepeatButton_Click(object sender, RoutedEventArgs e)
        {
            // A step click is committed at once, again raising both events.
            DoStartValueChange();
            DoEndValueChange();
        }
    }
}
