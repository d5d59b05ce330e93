/*
 * Toolbar radio button that switches the image view to its DorderixCoverRoi mode when checked; on
 * uncheck the base class calls the view's UnPrepareRawRoi.
 */
using LanvoTo.ImageView;

namespace LanvoTo.Common
{
    /// <summary>
    /// RectRadioButton.xaml 的交互逻辑
    /// </summary>
    public partial class RectRadioButton : ImageViewControlButton
    {
        public override ImageViewController.BarItemenum Itemenum
        {
            get
            {
                return ImageViewController.BarItemenum.Rectangular;
            }
        }

        public RectRadioButton()
        {
            ToolTipString = "矩形";
            InitializeComponent();    
        }

        protected override void PrepareRawRoi()
        {
            ImageView.PrepareRawRoi(LanvoTo.ImageView.RoiUIType.DorderixCoverRoi);
        }
    }
}
