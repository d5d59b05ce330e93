/*
 * Rectangle ROI shown for ISeqRectROI that only sets IsSeqRect in its constructor.
 */
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.ROI
{
    [ROIDisplayForInterfaceType(typeof(ISeqRectROI))]
    public class SeqRectROI : RectROI
    {
        public SeqRectROI()
        {
            this.IsSeqRect = true;
        }
    }
}
