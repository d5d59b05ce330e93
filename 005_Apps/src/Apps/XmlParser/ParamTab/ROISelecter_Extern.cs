namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// A ROI selecter that draws apart from the page's other selecters: selecting one of those
    /// leaves it listening.
    /// </summary>
    public class ROISelecter_Extern : ROISelecter
    {
    }
}
