/*
 * Groups two Integer items as one minimum and maximum. The group shows or hides both children
 * together. Reading or writing the group reads or writes each child in list order. The children
 * are also given as sub-children and can be found by name.
 */
using System.Collections.Generic;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// Min/max pair of Integer items. Visibility and parameter reads and writes go to the two
    /// children.
    /// </summary>
    public class IntegerBettween : NameValueItem, ISubChild
    {
        public List<object> Integers;

        public List<object> IntegersA
        {
            get { return Integers; }
            set
            {
                Integers = value;
                OnPropertyChanged("IntegersA");
            }
        }

        public IList<object> SubChildren
        {
            get { return Integers; }
        }

        /// <summary>
        /// Gives null when no child has that name or the list is null.
        /// </summary>
        public NameValueItem GetChildByName(string name)
        {
            return Integers?.Find(p => (p as NameValueItem)?.Name == name) as NameValueItem;
        }

        public override bool CustomVisibleA
        {
            get { return CustomVisible; }
            set
            {
                if (CustomVisible != value)
                {
                    CustomVisible = value;
                    // Children that are not NameValueItem keep their own visibility.
                    Integers?.ForEach(p => { if (p is NameValueItem item) item.CustomVisibleA = value; });
                    OnPropertyChanged("CustomVisibleA");
                }
            }
        }

        /// <summary>
        /// Stops at the first child that returns -1, so later children are not read. A child's -2,
        /// not readable, is passed over and gives 0.
        /// </summary>
        public override int GetParamUnit()
        {
            if (Integers == null)
                return 0;
            foreach (var item in Integers)
            {
                int ret = (item as NameValueItem)?.GetParamUnit() ?? 0;
                if (ret == -1)
                    return ret;
            }
            return 0;
        }

        /// <summary>
        /// Works like GetParamUnit: the first -1 stops the writes, and -2 is passed over.
        /// </summary>
        public override int SetParamUnit()
        {
            if (Integers == null)
                return 0;
            foreach (var item in Integers)
            {
                int ret = (item as NameValueItem)?.SetParamUnit() ?? 0;
                if (ret == -1)
                    return ret;
            }
            return 0;
        }
    }
}
