using VMControls.RenderInterface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>A rectangle ROI of a sequence of boxes drawn one after another.</summary>
    public class SeqRectROIModel : RectROIModel, ISeqRectROI
    {
    }
}
