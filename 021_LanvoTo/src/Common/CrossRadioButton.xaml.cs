/*
 * Toolbar radio button that puts the image view into its DorderixTool ROI mode and attaches a
 * DorderixCross to the view while checked, and detaches it when unchecked.
 */
using System.Windows;
using LanvoTo.ImageView;

namespace LanvoTo.Common
{
    /// <summary>
    /// CrossRadioButton.xaml 的交互逻辑
    /// </summary>
    public partial class CrossRadioButton : ImageViewControlButton
    {
        public override ImageViewController.BarItemenum Itemenum
        {
            get
            {
                return ImageViewController.BarItemenum.Cross;
            }
        }

        public CrossRadioButton()
        {
            ToolTipString = "中心定位";
            InitializeComponent();
            Cross = new DorderixCross();
        }

        protected override void PrepareRawRoi()
        {
            ImageView.PrepareRawRoi(LanvoTo.ImageView.RoiUIType.DorderixTool);
            Cross.RegisterRoi(ImageView);
        }

        protected override void UnPrepareRawRoi()
        {
            // Teardown runs in the reverse order of setup: the cross is unregistered before the
            // view leaves its ROI mode.
            if(Cross != null)
            {
                Cross.UnRegisterRoi();
            }
            ImageView.UnPrepareRawRoi();
        }

        private DorderixCross Cross;
    }
}
