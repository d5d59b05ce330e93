/*
 * Code-behind for a combo box whose drop-down holds two sliders. Opening the popup sizes and clips
 * the sliders to the box's width. Closing it updates T1 and T2, then runs the start and end value
 * changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace LanvoTo.ListView
{
    /// <summary>
    /// 两个滑块
    /// </summary>
    public partial class SliderArrange : SliderArrangeBase
    {
        bool bTypeChange = false;
        private readonly object _lock = new object();

        public SliderArrange()
        {
            InitializeComponent();
        }

        private void PART_Popup_Opened(object sender, System.EventArgs e)
        {
            // The width is read each time the popup opens, so clipping follows the box's current
            // size; the cast truncates, so 120.6 becomes 120.
            SilderWidth = (int)CBox.ActualWidth;
            ClipSilder();
        }

        private void PART_Popup_Closed(object sender, System.EventArgs e)
        {
            T1?.ForceUpdateSource();
            T2?.ForceUpdateSource();

            // Runs after both text boxes update, so the change handlers see their latest text.
            DoStartValueChange();
            DoEndValueChange();
        }

        private void CBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press opens the drop-down only when its original source's type name contains
            // TextBoxView.
            if (e.OriginalSource?.ToString()?.Contains("TextBoxView") == true)
            {
                if (!CBox.IsDropDownOpen)
                {
                    CBox.IsDropDownOpen = true;
                }
            }
        }

        private void TypeChangeLeft_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before the base handler runs.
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
            // Either subscription hides the sliders; they show only when neither side is
            // subscribed.
            if (IsSubscribeLeft || IsSubscribeRight)
            {
                SliderVisibility = Visibility.Collapsed;
            }
            else
            {
                SliderVisibility = Visibility.Visible;
            }
        }
    }
}
