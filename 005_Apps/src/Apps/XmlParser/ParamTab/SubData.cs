using System.Collections.ObjectModel;
using System.Windows.Input;
using Mvvm.Commands;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>One row of an AddList: the items shown in the row, and its delete command.</summary>
    public class SubData : BaseParamNode
    {
        public ObservableCollection<object> EnumEntrys;

        private DelegateCommand _DeleteCommand = null;

        public ObservableCollection<object> EnumEntrysA
        {
            get { return EnumEntrys; }
            set
            {
                EnumEntrys = value;
                OnPropertyChanged("EnumEntrysA");
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                if (_DeleteCommand == null)
                    _DeleteCommand = new DelegateCommand(DeleteCommandCmdExecute);
                return _DeleteCommand;
            }
        }

        /// <summary>Removes the row from its list.</summary>
        protected virtual void DeleteCommandCmdExecute()
        {
            (GetParentNode() as AddList)?.EnumEntrysA.Remove(this);
        }
    }
}
