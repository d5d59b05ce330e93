/*
 * Builds the top-right handle's rotate cursor by turning the double-arrow image by the rectangle
 * angle alone, disposing the previous cursor before replacing it.
 */
using System.Windows.Controls;

namespace VMBaseControls.Base.ImageView.ROI
{
    public partial class TopRightRotateArea : RotateArea
    {
        public TopRightRotateArea()
        {
            InitializeComponent();
        }

        protected override void SetCursor()
        {
            var cursorImage = ROIControlFrame.GetRotateImage(GetBiArrowImage(), (int)RectAngle);

            Cursor?.Dispose();
            Cursor = BitmapCursor.CreateBmpCursor(cursorImage);
        }
    }
}
