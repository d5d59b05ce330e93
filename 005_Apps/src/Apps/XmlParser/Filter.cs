using Apps.Interface;
using Dorderix.Xml;

namespace Apps.XmlParser
{
    /// <summary>A plain entry of a combination or category: its value type and visibility.</summary>
    public class Filter : BaseParamNode, IFilter
    {
        [XmlMark(true)]
        public string ValueType;

        [XmlMark(true)]
        public bool Visible = true;

        [XmlMark(true)]
        public string RelativeIndexStringName;

        public string ValueTypeA
        {
            get { return ValueType; }
            set
            {
                ValueType = value;
                OnPropertyChanged("ValueTypeA");
            }
        }

        /// <summary>The object (module or node) the filter belongs to.</summary>
        public object Owner
        {
            get { return (GetTopBaseNode() as IOwner)?.Owner; }
        }
    }
}
