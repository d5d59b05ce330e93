using System.Reflection;
using System.Windows.Input;
using Dorderix.Xml;
using Mvvm.Commands;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// A button of a parameter page. Clicking it runs the public method of the item named by
    /// CommandName; CurValue is the text the button writes where its method sends one.
    /// </summary>
    public class Command : NameValueItem
    {
        [XmlMark(true)]
        public string CommandName;

        public string CurValue;

        private DelegateCommand _ClickCommand = null;

        public string CurValueA
        {
            get { return CurValue; }
            set
            {
                CurValue = value;
                OnPropertyChanged("CurValueA");
            }
        }

        public override string Value
        {
            get { return CurValueA; }
            set { CurValueA = value; }
        }

        public override bool NeedInit
        {
            get { return false; }
        }

        public ICommand ClickCommand
        {
            get
            {
                if (_ClickCommand == null)
                    _ClickCommand = new DelegateCommand(ClickCommandExecute);
                return _ClickCommand;
            }
        }

        private void ClickCommandExecute()
        {
            if (string.IsNullOrEmpty(CommandName))
                return;
            GetType().GetMethod(CommandName, BindingFlags.Public | BindingFlags.Instance, null, new System.Type[0], null)?.Invoke(this, null);
        }
    }
}
