using VMControls.RenderInterface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>A rectangle ROI drawn along a line (its width follows the drawn direction).</summary>
    public class LineRectROIModel : RectROIModel, ILineRectROI
    {
    }
}
