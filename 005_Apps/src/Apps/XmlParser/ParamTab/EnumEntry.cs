using Dorderix.Xml;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>One choice of an enumeration: its number, the shown text and a spare tag.</summary>
    public class EnumEntry : BaseParamNode
    {
        [XmlMark(true)]
        public string DisplayName;

        [XmlMark(true)]
        public string Description;

        [XmlMark(true)]
        public int Value;

        /// <summary>Extra data of the entry, such as a device address.</summary>
        public object ReservedProperty;

        public string DisplayNameA
        {
            get { return DisplayName; }
            set
            {
                DisplayName = value;
                OnPropertyChanged("DisplayNameA");
            }
        }

        public string DescriptionA
        {
            get { return Description; }
            set
            {
                Description = value;
                OnPropertyChanged("DescriptionA");
            }
        }

        public int ValueA
        {
            get { return Value; }
            set
            {
                Value = value;
                OnPropertyChanged("ValueA");
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
