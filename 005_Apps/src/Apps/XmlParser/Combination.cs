using System.Collections.Generic;
using Dorderix.Xml;

namespace Apps.XmlParser
{
    /// <summary>
    /// A composite entry (an image, a point, a line...) made of Filters and nested Combinations;
    /// Style is its type name. The templates are in Module(sp)\Combination.xml.
    /// </summary>
    public class Combination : BaseParamNode
    {
        [XmlMark(true)]
        public string Style;

        [XmlMark(true)]
        public bool Visible = true;

        public List<object> Filters;
    }
}
