/*
 * Declares parameter-item models that reach an external object through a bridge. BridgeItemBase
 * lazily obtains BridgeObjA by running a Setter operation and builds a binding path into that
 * object from PropertyName. ButtonSelecterConfig adds a drop-down of module outputs and a text box
 * with bracketed index references; picking an entry writes its ModulePathName into the bound
 * property via ItemsHelper. Focus events decide whether the caret sits inside [ ] and record its
 * position, which the index click handler later uses to replace the text between the brackets.
 * BoolConfig and ColorConfig add nothing to the base.
 */
using Apps.UIHelper.Extern;
using Mvvm;
using Mvvm.Commands;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using VM.Core;


namespace Apps.XmlParser.ParamTab
{
    public class BoolConfig : BridgeItemBase
    {
    }

    public class BridgeItemBase : NameValueItem
    {
        public string PropertyName;
        public string BindingPathA
        {
            // PropertyName "Text" gives "BridgeObjA.TextA"; a null PropertyName gives
            // "BridgeObjA.A".
            get { return "BridgeObjA." + PropertyName + "A"; }
        }



        /// <summary>
        /// Setter whose operation supplies the bridge object; only the A property raises change
        /// notification, not the field.
        /// </summary>
        public Setter BrigdgeSetter;
        public Setter BrigdgeSetterA
        {
            get
            {
                return BrigdgeSetter;
            }
            set
            {
                BrigdgeSetter = value;
                OnPropertyChanged("BrigdgeSetterA");
            }
        }

        private object _BridgeObj;
        public object BridgeObjA
        {
            get
            {
                // While the field is null, each read creates the setter's operation if it is
                // missing, runs it, and then returns the field; if nothing assigned BridgeObjA
                // during that run, null comes back and the next read runs the operation again.
                if (_BridgeObj == null)
                {
                    if (BrigdgeSetter != null)
                    {
                        if (BrigdgeSetter.Operation == null)
                        {
                            BrigdgeSetter.CreatOperateInstance();
                        }
                        if (BrigdgeSetter.Operation != null)
                        {
                            BrigdgeSetter.Operate();
                        }
                    }
                }
                return _BridgeObj;
            }
            set
            {
                _BridgeObj = value;
            }
        }


        public override int GetParamUnit()
        {
            // Both unit methods do nothing and return 0.
            return 0;
        }
        public override int SetParamUnit()
        {
            return 0;
        }
    }


    public class ButtonSelecterConfig : BridgeItemBase
    {
        /// <summary>
        /// Setter run each time the drop-down opens, through DropDownCommand.
        /// </summary>
        public Setter DropOpenSetter;
        public Setter DropOpenSetterA
        {
            get
            {
                return DropOpenSetter;
            }
            set
            {
                DropOpenSetter = value;
                OnPropertyChanged("DropOpenSetterA");
            }
        }
        private IList EnumEntrys;
        public IList EnumEntrysA
        {
            get
            {
                return EnumEntrys;
            }
            set
            {
                // Notifies only when a different list instance is assigned; changes inside the
                // same list raise nothing here.
                if (!ReferenceEquals(EnumEntrys, value))
                {
                    EnumEntrys = value;
                    OnPropertyChanged("EnumEntrysA");
                }
            }
        }
        private DelegateCommand _DropDownCommand = null;
        public ICommand DropDownCommand
        {
            get
            {
                // Each command is created on first read and reused after that.
                if (_DropDownCommand == null)
                    _DropDownCommand = new DelegateCommand(DropDownCommandExecute);
                return _DropDownCommand;
            }
        }
        private void DropDownCommandExecute()
        {
            // Creates the operation on first use; if creation leaves Operation null, nothing runs.
            if (DropOpenSetter != null)
            {
                if (DropOpenSetter.Operation == null)
                {
                    DropOpenSetter.CreatOperateInstance();
                }
                if (DropOpenSetter.Operation != null)
                {
                    DropOpenSetter.Operate();
                }
            }
        }
        public string ButtonParam;

        private DelegateCommand<ObjectEventArgs> _ClickCommand = null;
        public ICommand ClickCommand
        {
            get
            {
                if (_ClickCommand == null)
                    _ClickCommand = new DelegateCommand<ObjectEventArgs>(ClickCommandExecute);
                return _ClickCommand;
            }
        }
        private void ClickCommandExecute(ObjectEventArgs e)
        {
            // Only a VmIO payload is handled: its ModulePathName replaces the whole bound value
            // and the drop-down closes; other payloads are ignored.
            if (e.Param is VmIO io)
            {
                var value = io.ModulePathName;
                ItemsHelper.SetBindingProperty(this, BindingPathA, value);
                IsDropDownOpen = false;
            }
        }

        private bool _IsTextDropDownOpen;
        public bool IsTextDropDownOpen
        {
            get
            {
                return _IsTextDropDownOpen;
            }
            set
            {
                _IsTextDropDownOpen = value;
                OnPropertyChanged("IsTextDropDownOpen");
            }
        }
        /// <summary>
        /// 是否为只读显示
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                // Always editable, so the focus handler never skips on ReadOnly.
                return false;
            }
        }

        private bool _IsDropDownOpen;
        public bool IsDropDownOpen
        {
            get
            {
                return _IsDropDownOpen;
            }
            set
            {
                _IsDropDownOpen = value;
                OnPropertyChanged("IsDropDownOpen");
            }
        }
        private Setter _IndexOpenSetter = null;
        private Setter IndexOpenSetter
        {
            get
            {
                if (_IndexOpenSetter == null)
                {
                    // Created once with a fixed target, operation name and params; the focus
                    // handler reuses it and sets its parent node to this item each time.
                    _IndexOpenSetter = new Setter()
                    {
                        TargetName = "EnumEntrys",
                        OperationName = "GetFrontAndSelfFilterTreeOperation",
                        OperationParams = "int"
                    };
                }
                return _IndexOpenSetter;
            }
        }
        private DelegateCommand<TextBoxFocusEventArgs> _FocusedCommand = null;
        public ICommand FocusedCommand
        {
            get
            {
                if (_FocusedCommand == null)
                    _FocusedCommand = new DelegateCommand<TextBoxFocusEventArgs>(FocusedCommandExecute);
                return _FocusedCommand;
            }
        }
        private int curSelectionStart = 0;
        private void FocusedCommandExecute(TextBoxFocusEventArgs e)
        {
            if (e.IsFocus == true)
            {
                // Texts shorter than two characters leave IsTextDropDownOpen unchanged.
                if (ReadOnly == false && e.Text.Length > 1)
                {
                    bool bIsNeedDropDown = false;
                    // Scans left from the caret: a [ found before any ] means the caret is inside
                    // a bracket. Index 0 ends the scan, but a [ at index 0 still counts because it
                    // is tested first; a caret at 0 skips the loop and gives false.
                    for (int i = e.SelectionStart - 1; i >= 0; i--)
                    {
                        if (e.Text[i].Equals('['))
                        {
                            bIsNeedDropDown = true;
                            break;
                        }
                        else if (e.Text[i].Equals(']') || i == 0)
                        {
                            bIsNeedDropDown = false;
                            break;
                        }
                    }
                    if (bIsNeedDropDown == true)
                    {
                        bIsNeedDropDown = false;
                        // Scans right from the caret for ] before any [ or the end; a ] in the
                        // last position still counts. With text a[b]c and the caret at 2, [ is
                        // found at 1 and ] at 3, so the drop-down opens.
                        for (int i = e.SelectionStart; i < e.Text.Length; i++)
                        {
                            if (e.Text[i].Equals(']'))
                            {
                                bIsNeedDropDown = true;
                                break;
                            }
                            else if (e.Text[i].Equals('[') || i == e.Text.Length - 1)
                            {
                                bIsNeedDropDown = false;
                                break;
                            }
                        }
                    }

                    if (bIsNeedDropDown == true)
                    {
                        if (IndexOpenSetter.Operation == null)
                        {
                            IndexOpenSetter.CreatOperateInstance();
                        }
                        IndexOpenSetter.SetParentNode(this);
                        if (IndexOpenSetter.Operation != null)
                        {
                            IndexOpenSetter.Operate();
                        }

                        // The caret is recorded for IndexClickCommandExecute, which edits around
                        // it.
                        curSelectionStart = e.SelectionStart;
                    }

                    IsTextDropDownOpen = bIsNeedDropDown;
                }
            }
            else
            {
                // Losing focus always closes the index drop-down.
                IsTextDropDownOpen = false;
            }


        }

        private DelegateCommand<ObjectEventArgs> _IndexClickCommand = null;
        public ICommand IndexClickCommand
        {
            get
            {
                if (_IndexClickCommand == null)
                    _IndexClickCommand = new DelegateCommand<ObjectEventArgs>(IndexClickCommandExecute);
                return _IndexClickCommand;
            }
        }
        private void IndexClickCommandExecute(ObjectEventArgs e)
        {
            System.Action<object> toGetTextValue = new System.Action<object>(delegate (object o)
            {
                // With value a[b]c and curSelectionStart 2, the reversed prefix "[a" has [ at 0,
                // so startIndex is 2, just after the [; "b]c" has ] at 1, so endIndex is 3.
                // Removing that one character leaves a[]c, and the VmIO path is inserted at 2,
                // giving a[path]c.
                string value = o.ToString();
                int startIndex = curSelectionStart - value.Substring(0, curSelectionStart).Reverse().ToList<char>().IndexOf('[');
                int endIndex = curSelectionStart + value.Substring(curSelectionStart).IndexOf(']');
                // curSelectionStart moves to the insert point.
                curSelectionStart = startIndex;

                if (e.Param is VmIO outSp && value != null)
                {
                    var toValue = outSp.ModulePathName;
                    value = value.Remove(startIndex, endIndex - startIndex);
                    ItemsHelper.SetBindingProperty(this, BindingPathA, value.Insert(curSelectionStart, toValue));

                    IsTextDropDownOpen = false;
                }
                else if (e.Param is Holder && (e.Param as Holder).HolderTarget != null && (e.Param as Holder).HolderTarget.ToString() == "null")
                {
                    value = value.Remove(startIndex, endIndex - startIndex);
                    ItemsHelper.SetBindingProperty(this, BindingPathA, value);
                    IsTextDropDownOpen = false;
                }
            });

            // The current bound value arrives through a callback, and all editing happens inside
            // it.
            ItemsHelper.GetBindingProperty(this, BindingPathA, toGetTextValue);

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

    public class ColorConfig : BridgeItemBase
    {

    }
}
