/*
 * Builds the bottom-right handle's rotate cursor by turning the double-arrow image by the
 * rectangle angle plus 90, disposing the previous cursor before replacing it.
 */
using System.Windows.Controls;

namespace VMBaseControls.Base.ImageView.ROI
{
    public partial class BottomRightRotateArea : RotateArea
    {
        public BottomRightRotateArea()
        {
            InitializeComponent();
        }

        protected override void SetCursor()
        {
            var cursorImage = ROIControlFrame.GetRotateImage(GetBiArrowImage(), (int)RectAngle + 90);

            Cursor?.Dispose();
            Cursor = BitmapCursor.CreateBmpCursor(cursorImage);
        }
    }
}
