/*
 * Builds the bottom-left handle's rotate cursor by turning the double-arrow image by the rectangle
 * angle plus 180, disposing the previous cursor before replacing it.
 */
using System.Windows.Controls;

namespace VMBaseControls.Base.ImageView.ROI
{
    public partial class BottomLeftRotateArea : RotateArea
    {
        public BottomLeftRotateArea()
        {
            InitializeComponent();
        }

        protected override void SetCursor()
        {
            var cursorImage = ROIControlFrame.GetRotateImage(GetBiArrowImage(), (int)RectAngle + 180);

            Cursor?.Dispose();
            Cursor = BitmapCursor.CreateBmpCursor(cursorImage);
        }
    }
}
