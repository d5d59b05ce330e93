/*
 * Item that carries a list of enum entries; its parameter read and write are no-ops returning 0,
 * so it never exchanges values with the module.
 */
using System.Collections.ObjectModel;
using Apps.Data;
using Dorderix.Xml;

namespace Apps.XmlParser.ParamTab
{
    public class HeadBar : NameValueItem
    {
        public ObservableCollection<object> EnumEntrys;
        public ObservableCollection<object> EnumEntrysA
        {
            get { return EnumEntrys; }
            set
            {
                if (EnumEntrys != value)
                {
                    EnumEntrys = value;
                }
                // Raises the notification even when the same collection is assigned again.
                OnPropertyChanged("EnumEntrysA");
            }
        }

        public override int GetParamUnit()
        {
            return 0;
        }
        public override int SetParamUnit()
        {
            return 0;
        }
    }
}
