using System.Collections.ObjectModel;
using Apps.XmlParser;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// A list of rows that the user adds and deletes (steps, images, selected modules). Each row
    /// is a SubData in EnumEntrys; Headers name the columns.
    /// </summary>
    public class AddList : NameValueItem
    {
        public ObservableCollection<object> EnumEntrys;

        public ObservableCollection<HeadItem> Headers;

        /// <summary>The module the list works on.</summary>
        public object Operation
        {
            get { return GetVmModule(); }
        }

        /// <summary>The rows; an empty list is made when there is none.</summary>
        public ObservableCollection<object> EnumEntrysA
        {
            get
            {
                if (EnumEntrys == null)
                    EnumEntrys = new ObservableCollection<object>();
                return EnumEntrys;
            }
            set
            {
                EnumEntrys = value;
                OnPropertyChanged("EnumEntrysA");
            }
        }

        public ObservableCollection<HeadItem> HeadersA
        {
            get { return Headers; }
            set
            {
                Headers = value;
                OnPropertyChanged("HeadersA");
            }
        }

        /// <summary>Adds a row for the value.</summary>
        public virtual void DoAdd(string value = null, string hashCode = null, int moduleInfo = -1)
        {
        }

        /// <summary>Drops the rows so that they are built again.</summary>
        public void SetEnumEntrysNull()
        {
            EnumEntrys = null;
            OnPropertyChanged("EnumEntrysA");
        }
    }
}
