/*
 * Toolbar radio button that switches the image view to its DorderixXY ROI mode when checked, and
 * relies on the base class to call the view's UnPrepareRawRoi when unchecked.
 */
using LanvoTo.ImageView;

namespace LanvoTo.Common
{
    /// <summary>
    /// XYRadioButton.xaml 的交互逻辑
    /// </summary>
    public partial class XYRadioButton : ImageViewControlButton
    {
        public override ImageViewController.BarItemenum Itemenum
        {
            get
            {
                return ImageViewController.BarItemenum.coordinates;
            }
        }

        public XYRadioButton()
        {
            ToolTipString = "坐标";
            InitializeComponent();
        }

        protected override void PrepareRawRoi()
        {
            ImageView.PrepareRawRoi(LanvoTo.ImageView.RoiUIType.DorderixXY);
        }
    }
}
