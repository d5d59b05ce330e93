/*
 * A drop-down item whose value is a text. Opening the drop-down creates the DropOpenSetter's
 * operation on first use and passes it this selector. Picking an entry turns an IO, a module
 * holder or any other object into the value text, then closes the drop-down. Each real change of
 * the value keeps the previous text in OldCurValue, raises the property change and then runs the
 * triggers watching "CurValue". At page initialisation, each Setter in Initers is created if
 * needed, initialised and run in list order.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Apps.UIHelper.Extern;
using Mvvm.Commands;
using VM.Core;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// A text value picked from a drop-down. Opening the drop-down runs DropOpenSetter, which
    /// fills EnumEntrys; a change of CurValue runs the triggers watching "CurValue"; the page's
    /// initialisation runs the Initers, which read the current value.
    /// </summary>
    public class ButtonSelecter : NameValueItem
    {
        public string CurValue;

        public bool ReadOnly;

        public Setter DropOpenSetter;

        public ObservableCollection<object> Triggers;

        public ObservableCollection<object> Initers;

        /// <summary>The value before the last change.</summary>
        public string OldCurValue;

        private IList EnumEntrys;

        private bool isDropDownOpen;

        private DelegateCommand _DropDownCommand = null;

        private DelegateCommand<ObjectEventArgs> _ClickCommand = null;

        public string CurValueA
        {
            get { return CurValue; }
            set
            {
                // Assigning the same text again does nothing, so it neither overwrites OldCurValue
                // nor fires the triggers a second time.
                if (CurValue != value)
                {
                    OldCurValue = CurValue;
                    CurValue = value;
                    OnPropertyChanged("CurValueA");
                    // Triggers run after the property change, so they see the new text in CurValue
                    // and the previous one in OldCurValue.
                    FireTriggers("CurValue");
                }
            }
        }

        /// <summary>
        /// The base item's Value goes through CurValueA. GetParamUnit assigns it with IsNoTrigger
        /// set, so a value read back from the module updates OldCurValue but runs no triggers.
        /// </summary>
        public override string Value
        {
            get { return CurValueA; }
            set { CurValueA = value; }
        }

        public virtual bool ReadOnlyA
        {
            get { return ReadOnly; }
            set
            {
                ReadOnly = value;
                OnPropertyChanged("ReadOnlyA");
            }
        }

        public Setter DropOpenSetterA
        {
            get { return DropOpenSetter; }
            set
            {
                DropOpenSetter = value;
                OnPropertyChanged("DropOpenSetterA");
            }
        }

        public ObservableCollection<object> InitersA
        {
            get { return Initers; }
            set
            {
                Initers = value;
                OnPropertyChanged("InitersA");
            }
        }

        public IList EnumEntrysA
        {
            get { return EnumEntrys; }
            set
            {
                EnumEntrys = value;
                OnPropertyChanged("EnumEntrysA");
            }
        }

        public bool IsDropDownOpen
        {
            get { return isDropDownOpen; }
            set
            {
                isDropDownOpen = value;
                OnPropertyChanged("IsDropDownOpen");
            }
        }

        public ICommand DropDownCommand
        {
            get
            {
                if (_DropDownCommand == null)
                    _DropDownCommand = new DelegateCommand(DropDownCommandExecute);
                return _DropDownCommand;
            }
        }

        public ICommand ClickCommand
        {
            get
            {
                if (_ClickCommand == null)
                    _ClickCommand = new DelegateCommand<ObjectEventArgs>(ClickCommandExecute);
                return _ClickCommand;
            }
        }

        /// <summary>Fills the drop-down through DropOpenSetter.</summary>
        private void DropDownCommandExecute()
        {
            if (DropOpenSetter == null)
                return;
            // The operation is built on the first opening and reused on later ones.
            if (DropOpenSetter.Operation == null)
                DropOpenSetter.CreatOperateInstance();
            // The operation's only argument is this selector.
            DropOpenSetter.Operate(new object[] { this });
        }

        /// <summary>
        /// An entry of the drop-down was picked. An IO gives its subscription text "ID Module.IO"
        /// (an IO of no module, such as the external IO, its name); a module node gives "ID
        /// Module"; the empty entry clears the value.
        /// </summary>
        protected virtual void ClickCommandExecute(ObjectEventArgs e)
        {
            if (e?.Param == null)
                return;
            if (e.Param is VmIO io)
            {
                // An IO named Width whose Root gives the id name X becomes "X.Width". An IO with
                // no Root gives just "Width".
                CurValueA = io.Root == null ? io.Name : io.Root.GetIdName() + "." + io.Name;
            }
            else if (e.Param is Holder holder)
            {
                // A holder whose target is neither a module nor a text of "null" returns early, so
                // the value is kept and the drop-down stays open.
                if (holder.HolderTarget is VmModule module)
                    CurValueA = module.GetIdName();
                else if (holder.HolderTarget?.ToString() == "null")
                    CurValueA = null;
                else
                    return;
            }
            else
            {
                CurValueA = e.Param.ToString();
            }
            IsDropDownOpen = false;
        }

        /// <summary>Runs the initers, which read the current value into this selector.</summary>
        public override void InniterBusiness()
        {
            base.InniterBusiness();
            if (Initers == null)
                return;
            // Entries of Initers that are not Setters are skipped. Init runs on every pass, before
            // Operate, so each initer starts afresh each time the page initialises.
            foreach (var setter in Initers.OfType<Setter>())
            {
                if (setter.Operation == null)
                    setter.CreatOperateInstance();
                setter.Init();
                setter.Operate(new object[] { this });
            }
        }

        private void FireTriggers(string property)
        {
            // IsNoTrigger is set by GetParamUnit and by SetPropertyValueByNameNotrigger for the
            // length of one write.
            if (Triggers == null || IsNoTrigger)
                return;
            // The loop walks a copy of the list, so a trigger that changes Triggers does not break
            // the enumeration.
            foreach (var trigger in Triggers.OfType<ITrigger>().ToList())
            {
                if (trigger.CheckProperty(property))
                    trigger.OnTrigger(this);
            }
        }
    }
}
