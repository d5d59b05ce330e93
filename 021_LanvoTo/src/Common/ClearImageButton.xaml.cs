/*
 * One-shot toolbar button that clears the image shown in the view. Checking it runs PrepareRawRoi
 * through the base Checked handler. The Click handler runs after the check and unchecks the button
 * at once, so the next click can check it and clear the image again.
 */
namespace LanvoTo.Common
{
    /// <summary>
    /// ClearImageButton.xaml 的交互逻辑
    /// </summary>
    public partial class ClearImageButton : ImageViewControlButton
    {
        public override ImageViewController.BarItemenum Itemenum
        {
            get
            {
                return ImageViewController.BarItemenum.ClearImage;
            }
        }

        public override bool IsSimpleButton
        {
            get
            {
                return true;
            }
        }

        public ClearImageButton()
        {
            ToolTipString = "清除图像";
            InitializeComponent();
            Click += AssistCrossRadioButton_Click;

            GroupName = this.GetHashCode().ToString();
        }

        private void AssistCrossRadioButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //处理为“只打开了一次，然后第二次关闭了，点击时不响应操作”的问题。
            if ((bool)IsChecked)
            {
                IsChecked = false;
            }
        }

        protected override void PrepareRawRoi()
        {
            //清除图像
            ImageView.SetCurrentValue(LanvoTo.ImageView.DorderixImageView.SourceProperty, null);
        }

        /// <summary>
        /// Nothing needs undoing when the button unchecks itself after clearing.
        /// </summary>
        protected override void UnPrepareRawRoi()
        {
        }
    }
}
