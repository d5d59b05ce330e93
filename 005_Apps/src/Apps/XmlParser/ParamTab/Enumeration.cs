/*
 * A parameter whose value is the number of the chosen entry. As text it is that number in decimal.
 * A rejected write puts the choice back to DefaultValue.
 */
using System.Collections.ObjectModel;
using Apps.Localization;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>A choice among EnumEntrys; the parameter is the chosen entry's number.</summary>
    public class Enumeration : NameValueItem
    {
        public int CurValue;

        public int DefaultValue;

        public ObservableCollection<object> EnumEntrys;

        /// <summary>The text of the "please choose" entry.</summary>
        protected string strChoice
        {
            get { return AppLocalizationService.GetLang("Lang_PlzChoose"); }
        }

        public virtual int CurValueA
        {
            get { return CurValue; }
            set
            {
                // Assigning the same number again raises no change notice.
                if (CurValue != value)
                {
                    CurValue = value;
                    OnPropertyChanged("CurValueA");
                }
            }
        }

        public ObservableCollection<object> EnumEntrysA
        {
            get { return EnumEntrys; }
            set
            {
                EnumEntrys = value;
                OnPropertyChanged("EnumEntrysA");
            }
        }

        public override string Value
        {
            get { return CurValueA.ToString(); }
            // Text that is not a whole number makes int.Parse throw.
            set { CurValueA = int.Parse(value); }
        }

        /// <summary>
        /// Runs when SetParamUnitByZmq refuses a value.
        /// </summary>
        protected override void ReSetCurValueA()
        {
            CurValueA = DefaultValue;
        }
    }
}
