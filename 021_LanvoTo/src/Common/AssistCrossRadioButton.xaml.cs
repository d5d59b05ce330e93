/*
 * Toggle-style toolbar button that shows the image view's assist cross while checked and hides it
 * when unchecked. A radio button cannot be unchecked by clicking it, so the click handler keeps
 * its own flag and clears IsChecked on the second click. That runs the base Unchecked path.
 */
using LanvoTo.ImageView;

namespace LanvoTo.Common
{
    /// <summary>
    /// AssistCrossRadioButton.xaml 的交互逻辑
    /// </summary>
    public partial class AssistCrossRadioButton : ImageViewControlButton                    
    {
        public override ImageViewController.BarItemenum Itemenum
        {
            get
            {
                return ImageViewController.BarItemenum.AssistCross;
            }
        }

        public override bool IsSimpleButton
        {
            get
            {
                return true;
            }
        }

        public AssistCrossRadioButton()
        {
            ToolTipString = "辅助线";
            InitializeComponent();
            Click += AssistCrossRadioButton_Click;

            // A per-instance group name keeps this button out of any shared radio group, so
            // checking another tool button does not uncheck it.
            GroupName = this.GetHashCode().ToString();
        }

        private bool CurChecked = false;

        private void AssistCrossRadioButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (IsChecked.Value && CurChecked == false)
            {
                CurChecked = true;
            }
            else if (CurChecked)
            {
                IsChecked = false;
                CurChecked = false;
            }
        }

        protected override void PrepareRawRoi()
        {
            ImageView.IsShowAssistCross = true;
        }

        protected override void UnPrepareRawRoi()
        {
            ImageView.IsShowAssistCross = false;
        }
    }
}
