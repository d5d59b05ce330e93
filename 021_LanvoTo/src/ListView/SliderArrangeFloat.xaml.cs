/*
 * A WPF control derived from SliderArrangeBase that edits a start/end floating-point range through
 * two numeric boxes, T1 and T2, inside a combo-box drop-down. When each box loads, its text is
 * bound two-way to StartValue or EndValue, using a format string built from DecimalDigits. Closing
 * the popup pushes any pending typed text into those properties and then runs the start and end
 * change handlers. Slider visibility follows NeedSlider and the subscribe flags. UserTempConverter
 * formats doubles with three decimals and parses text back.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;
using System.Text;
using Apps.Localization;

namespace LanvoTo.ListView
{
    /// <summary>
    /// SliderArrangeFloat.xaml 的交互逻辑
    /// </summary>
    public partial class SliderArrangeFloat : SliderArrangeBase
    {
        /// <summary>
        /// Defaults to 2. It is read only when T1 or T2 loads, so a later change does not alter a
        /// format string that is already bound.
        /// </summary>
        public static readonly DependencyProperty DecimalDigitsProperty =
            DependencyProperty.Register("DecimalDigits", typeof(int), typeof(SliderArrangeFloat), new UIPropertyMetadata(2));

        public int DecimalDigits
        {
            get { return (int)GetValue(DecimalDigitsProperty); }
            set { SetValue(DecimalDigitsProperty, value); }
        }
        /// <summary>
        /// Changing this re-runs ChangedSliderVisibility through NeedSliderChanged.
        /// </summary>
        public static readonly DependencyProperty NeedSliderProperty =
            DependencyProperty.Register("NeedSlider", typeof(bool), typeof(SliderArrangeFloat), new UIPropertyMetadata(true, NeedSliderChanged));

        public bool NeedSlider
        {
            get { return (bool)GetValue(NeedSliderProperty); }
            set { SetValue(NeedSliderProperty, value); }
        }
        private static void NeedSliderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SliderArrangeFloat).OnNeedSliderChanged();
        }

        private bool bTypeChange = false;
        private readonly object _lock = new object();

        public SliderArrangeFloat()
        {
            InitializeComponent();
        }

        private void OnNeedSliderChanged()
        {
            ChangedSliderVisibility();
        }

        private void PART_Popup_Opened(object sender, EventArgs e)
        {
            // The popup width is taken from the combo box's rendered width, truncated to int,
            // before ClipSilder runs.
            SilderWidth = (int)CBox.ActualWidth;
            ClipSilder();
        }

        protected override void T1_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                base.T1_Loaded(sender, e);
                // The empty catch below swallows failures from both the base load and this
                // binding.
                T1?.SetBinding(NumericControl.TextProperty, new Binding("StartValue") { Source = this, Mode = BindingMode.TwoWay, StringFormat = GetDecimalStr(DecimalDigits) });
            }
            catch { }
        }

        protected override void T2_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                base.T2_Loaded(sender, e);
                T2?.SetBinding(NumericControl.TextProperty, new Binding("EndValue") { Source = this, Mode = BindingMode.TwoWay, StringFormat = GetDecimalStr(DecimalDigits) });
            }
            catch { }
        }

        /// <summary>
        /// Builds a "0." pattern with n zeros, e.g. n=2 gives "0.00" and n=0 gives "0."; n=3 and
        /// any n outside 0..9 return "0.000".
        /// </summary>
        private string GetDecimalStr(int n)
        {
            const string strDefault = "0.000";

            if (n != 3 && n >= 0 && n < 10)
            {
                StringBuilder s = new StringBuilder("0.");
                while (n > 0)
                {
                    n--;
                    s.Append('0');
                }
                return s.ToString();
            }
            else
            {
                return strDefault;
            }
        }

        private void PART_Popup_Closed(object sender, EventArgs e)
        {
            // Forcing the source update first means typed values reach StartValue and EndValue
            // before the change handlers below read them.
            this.T1?.ForceUpdateSource();
            this.T2?.ForceUpdateSource();
            DoStartValueChange();
            DoEndValueChange();
        }

        private void CBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the drop-down when the click lands in the combo box's text area, detected by
            // the type name of the clicked element; a click while it is already open passes
            // through unchanged.
            if (e.OriginalSource?.ToString()?.Contains("TextBoxView") == true && CBox.IsDropDownOpen == false)
            {
                CBox.IsDropDownOpen = true;
            }
        }

        private void TypeChangeLeft_Click(object sender, RoutedEventArgs e)
        {
            bTypeChange = true;
            base.TypeChangeLeft_Click(sender, e);
        }

        private void TypeChangeRight_Click(object sender, RoutedEventArgs e)
        {
            bTypeChange = true;
            base.TypeChangeRight_Click(sender, e);
        }

        protected override void ChangedSliderVisibility()
        {
            // The slider is hidden if it is not wanted or if either side is subscribed; otherwise
            // it is shown.
            if (!NeedSlider || IsSubscribeLeft || IsSubscribeRight)
            {
                SliderVisibility = Visibility.Collapsed;
            }
            else
            {
                SliderVisibility = Visibility.Visible;
            }
        }
    }

    public class UserTempConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws if value is not a boxed double. Formats with the current thread culture
            // rather than the culture argument, e.g. 1.5 gives "1.500".
            return ((double)value).ToString("F3");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Text that cannot be parsed yields null instead of an exception.
            try
            {
                return System.Convert.ToDouble(value);
            }
            catch
            {
                return null;
            }
        }
    }
}
