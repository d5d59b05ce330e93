/*
 * A parameter node holding an int value; writing through CurValueA raises a CurValueA change
 * notification, while writing the CurValue field directly does not.
 */
using Dorderix.Xml;
using Apps.XmlParser;

namespace Apps.XmlParser
{
    /// <summary>
    /// bool参数
    /// </summary>
    public class Bool : BaseParamNode
    {
        public int CurValue;

        public int CurValueA
        {
            get
            {
                return CurValue;
            }
            set
            {
                this.CurValue = value;
                this.OnPropertyChanged("CurValueA");
            }
        }
    }
}
