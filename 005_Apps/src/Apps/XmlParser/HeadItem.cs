using Dorderix.Xml;

namespace Apps.XmlParser
{
    /// <summary>A column header of a list: its text and width.</summary>
    public class HeadItem : BaseNode
    {
        [XmlMark(true)]
        public string DisplayName;

        [XmlMark(true)]
        public double Width;
    }
}
