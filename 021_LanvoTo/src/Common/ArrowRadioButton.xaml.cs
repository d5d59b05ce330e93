/*
 * Defines the image viewer's arrow tool button, which identifies itself as the Arrow bar item and
 * shows a move-image tooltip.
 */
namespace LanvoTo.Common
{
    /// <summary>
    /// ArrowRadioButton.xaml 的交互逻辑
    /// </summary>
    public partial class ArrowRadioButton : ImageViewControlButton
    {
        public override ImageViewController.BarItemenum Itemenum { get { return ImageViewController.BarItemenum.Arrow; } }
        public ArrowRadioButton()
        {
            this.ToolTipString = "移动图像";
            InitializeComponent();
        }
        /// <summary>
        /// Left empty, so ROI count changes do not affect this button.
        /// </summary>
        protected override void OnRoiCountChanged(object Roi, System.EventArgs e = null)
        {
        }
    }
}
