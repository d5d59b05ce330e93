/*
 * Builds the top-left handle's rotate cursor by turning the double-arrow image by the rectangle
 * angle plus 270, disposing the previous cursor before replacing it.
 */
using System.Windows.Controls;

namespace VMBaseControls.Base.ImageView.ROI
{
    public partial class TopLeftRotateArea : RotateArea
    {
        public TopLeftRotateArea()
        {
            InitializeComponent();
        }

        protected override void SetCursor()
        {
            var cursorImage = ROIControlFrame.GetRotateImage(GetBiArrowImage(), (int)RectAngle + 270);

            Cursor?.Dispose();
            Cursor = BitmapCursor.CreateBmpCursor(cursorImage);
        }
    }
}
