/*
 * Edits a start and end value through two numeric fields in a popup tied to the ToBtn toggle. When
 * each field loads, it is bound two-way to StartValue or EndValue, using a format built from
 * DecimalDigits. Focus entering the popup or a field checks ToBtn, and focus leaving unchecks it.
 * Return in a field moves focus to ToBtn and unchecks it. While the popup is open, its nearest
 * ScrollViewer ancestor is watched, and scrolling more than 3 units from where it was at opening
 * unchecks ToBtn; closing the popup removes that watch.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using LanvoTo.ListView;

namespace Apps.XmlUI.ParamTabControl
{
    /// <summary>
    /// SliderArrangeFloat.xaml 的交互逻辑
    /// </summary>
    public partial class SliderArrangeFloat : SliderArrangeBase
    {
        #region 依赖属性
        
        /// <summary>
        /// Defaults to 2. It is read only when a field loads, so changing it later does not
        /// reformat fields that are already bound.
        /// </summary>
        public static readonly DependencyProperty DecimalDigitsProperty =
            DependencyProperty.Register("DecimalDigits", typeof(int), typeof(SliderArrangeFloat), new PropertyMetadata(2));
        /// <summary>
        /// 控件显示的小数位数
        /// </summary>
        public int DecimalDigits
        {
            get { return (int)GetValue(DecimalDigitsProperty); }
            set { SetValue(DecimalDigitsProperty, value); }
        }

        public static readonly DependencyProperty NeedSliderProperty =
            DependencyProperty.Register("NeedSlider", typeof(bool), typeof(SliderArrangeFloat), new PropertyMetadata(true));
        /// <summary>
        /// 设置当恢复默认值时：鼠标选中其中一个拼控件，Slider轴也跟着做出响应。
        /// </summary>
        public bool NeedSlider
        {
            get { return (bool)GetValue(NeedSliderProperty); }
            set { SetValue(NeedSliderProperty, value); }
        } 
        #endregion

        public SliderArrangeFloat()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Scroll offsets of the enclosing ScrollViewer, recorded when the popup opens and used as
        /// the baseline in ScrollViewer_ScrollChanged.
        /// </summary>
        double verticalOffset;
        double horizontalOffset;

        private void PART_Popup_Opened(object sender, EventArgs e)
        {
            // ToBtn's rendered width is cut to a whole number and stored before ClipSilder runs,
            // so each opening uses the button's current width.
            this.SilderWidth = (int)ToBtn.ActualWidth;
            ClipSilder();
            try
            {
                // Walks up the visual tree from the popup and stops at the first ScrollViewer.
                // Removing the handler before adding it keeps a single subscription when the popup
                // opens again. Any exception in the walk is swallowed.
                for (DependencyObject parent = VisualTreeHelper.GetParent((DependencyObject)sender); parent != null; parent = VisualTreeHelper.GetParent(parent))
                {
                    ScrollViewer sv = parent as ScrollViewer;
                    if (sv != null)
                    {
                        verticalOffset = sv.VerticalOffset;
                        horizontalOffset = sv.HorizontalOffset;
                        sv.ScrollChanged -= ScrollViewer_ScrollChanged;
                        sv.ScrollChanged += ScrollViewer_ScrollChanged;
                        break;
                    }
                }
            }
            catch (Exception )
            { }
        }

        private void T1_Loaded(object sender, RoutedEventArgs e)
        {
            NumericControl nud = sender as NumericControl;
            if (nud != null)
            {
                try
                {
                    // Two-way binding to StartValue. With DecimalDigits 2 the format is "0.00", so
                    // 1.5 shows as 1.50.
                    nud.SetBinding(NumericControl.TextProperty, new Binding("StartValue") { Source = this, Mode = BindingMode.TwoWay, StringFormat = GetDecimalStr(DecimalDigits) });
                }
                catch { }
            }
        }

        private void T2_Loaded(object sender, RoutedEventArgs e)
        {
            NumericControl nud = sender as NumericControl;
            if (nud != null)
            {
                try
                {
                    nud.SetBinding(NumericControl.TextProperty, new Binding("EndValue") { Source = this, Mode = BindingMode.TwoWay, StringFormat = GetDecimalStr(DecimalDigits) });
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns "0." followed by n zeros, so n = 4 gives "0.0000" and n = 0 gives "0.". An n
        /// below 0 or above 9 returns "0.000", which is also the result for n = 3.
        /// </summary>
        private string GetDecimalStr(int n)
        {
            string result = "0.000";
            if (n != 3 && n >= 0 && n < 10)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("0.");
                while (n > 0)
                {
                    n--;
                    sb.Append('0');
                }
                return sb.ToString();
            }
            else
            {
                return result;
            }
        }

        private void PART_Popup_GotFocus(object sender, RoutedEventArgs e)
        {
            ToBtn.IsChecked = true;
        }

        private void PART_Popup_LostFocus(object sender, RoutedEventArgs e)
        {
            ToBtn.IsChecked = false;
        }

        private void T1_GotFocus(object sender, RoutedEventArgs e)
        {
            ToBtn.IsChecked = true;
        }

        private void T1_LostFocus(object sender, RoutedEventArgs e)
        {
            // The base handling for the start field runs before ToBtn is unchecked.
            base.T1_LostFocus(sender, e);
            ToBtn.IsChecked = false;
        }

        private void T2_GotFocus(object sender, RoutedEventArgs e)
        {
            ToBtn.IsChecked = true;
        }

        private void T2_LostFocus(object sender, RoutedEventArgs e)
        {
            base.T2_LostFocus(sender, e);
            ToBtn.IsChecked = false;
        }

        private void NumericControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Focus moves to ToBtn first, so a field that held focus loses it and runs its
            // LostFocus handling before the toggle is cleared.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Return))
            {
                ToBtn.Focus();
                ToBtn.IsChecked = false;
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer sv = sender as ScrollViewer;
            if (sv != null)
            {
                // Example: the popup opens at vertical offset 100. Scrolling to 104 gives a delta
                // of 4 and unchecks ToBtn, while 102 leaves it checked. Nothing happens if ToBtn
                // is already unchecked.
                double deltaVOffset = Math.Abs(verticalOffset - sv.VerticalOffset);
                double deltaHOffset = Math.Abs(horizontalOffset - sv.HorizontalOffset);
                if ((deltaVOffset > 3 || deltaHOffset > 3) && ToBtn.IsChecked == true)
                {
                    ToBtn.Focus();
                    ToBtn.IsChecked = false;
                }
            }
        }

        private void PART_Popup_Closed(object sender, EventArgs e)
        {
            try
            {
                // Detaches from the first ScrollViewer ancestor, the same one the Opened handler
                // attached to, so an open-and-close cycle leaves no handler behind.
                for (DependencyObject parent = VisualTreeHelper.GetParent((DependencyObject)sender); parent != null; parent = VisualTreeHelper.GetParent(parent))
                {
                    ScrollViewer sv = parent as ScrollViewer;
                    if (sv != null)
                    {
                        sv.ScrollChanged -= ScrollViewer_ScrollChanged;
                        break;
                    }
                }
            }
            catch (Exception )
            { }
        }
    }
}
