using System;
using Apps.Data;
using Apps.Localization;
using Apps.Log;
using Dorderix.Xml;
using VM.Core;
using VMControls.Interface;
using Apps.Interface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// Base of every item of a parameter page. An item holds one module parameter: its text form
    /// is Value, and it is read from and written to the owner module's parameters under ComName
    /// (Name plus ComTailName). The owner module is the Owner of the page root.
    /// </summary>
    public class NameValueItem : BaseParamNode
    {
        [XmlMark(true)]
        public string DisplayName;

        [XmlMark(true)]
        public string Description;

        /// <summary>"r", "w" or "rw": whether the parameter may be read and written.</summary>
        [XmlMark(true)]
        public string AccessMode;

        [XmlMark(true)]
        public string AlgorithmIndex;

        [XmlMark(true)]
        public bool CustomVisible = true;

        [XmlMark(true)]
        public bool IsDeleteSubscribe = true;

        /// <summary>Appended to Name to form the parameter name, so copies of one page stay apart.</summary>
        public string ComTailName;

        /// <summary>The last value read from or written to the module.</summary>
        public string OldValue;

        /// <summary>Set while a value is read back from the module rather than edited.</summary>
        public bool IsGetFromModule;

        private string value;

        private string displayType;

        private ItemState myItemState;

        /// <summary>Set while a property is written without running the item's triggers.</summary>
        protected bool IsNoTrigger;

        protected ILogManager logManager
        {
            get { return Ioc.Get<ILogManager>(); }
        }

        public string ComName
        {
            get { return Name + ComTailName; }
        }

        public virtual string DisplayNameA
        {
            get { return DisplayName; }
            set
            {
                DisplayName = value;
                OnPropertyChanged("DisplayNameA");
            }
        }

        public string MultiLanguageDisplayNameA
        {
            get { return string.IsNullOrEmpty(DisplayNameA) ? Name : AppLocalizationService.GetLang(DisplayNameA); }
        }

        public virtual string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public virtual bool CustomVisibleA
        {
            get { return CustomVisible; }
            set
            {
                if (CustomVisible != value)
                {
                    CustomVisible = value;
                    OnPropertyChanged("CustomVisibleA");
                    (GetParentNode() as Category)?.VisibleChanged();
                }
            }
        }

        public bool IsDeleteSubscribeA
        {
            get { return IsDeleteSubscribe; }
            set { IsDeleteSubscribe = value; }
        }

        public ItemState MyItemState
        {
            get { return myItemState; }
            set
            {
                myItemState = value;
                OnPropertyChanged("MyItemState");
            }
        }

        /// <summary>The template key of the item; the class name unless one is set.</summary>
        public virtual string DisplayType
        {
            get { return displayType ?? GetType().Name; }
            set { displayType = value; }
        }

        /// <summary>Whether the item reads its parameter when the page is filled.</summary>
        public virtual bool NeedInit
        {
            get { return true; }
        }

        /// <summary>Sets a property by name without running the item's triggers.</summary>
        public void SetPropertyValueByNameNotrigger(string name, object value)
        {
            IsNoTrigger = true;
            try
            {
                SetPropertyValueByName(name, value);
            }
            finally
            {
                IsNoTrigger = false;
            }
        }

        public VmModule GetVmModule()
        {
            return (GetTopBaseNode() as IOwner)?.Owner as VmModule;
        }

        public ModuleParam GetModuleTagInfo()
        {
            return GetVmModule()?.Params;
        }

        public bool IsUnConnect()
        {
            return GetVmModule() == null;
        }

        /// <summary>
        /// Reads the parameter from the module into Value. -2 when the item may not be read, -1 on
        /// failure.
        /// </summary>
        public virtual int GetParamUnit()
        {
            if (!string.IsNullOrEmpty(AccessMode) && !AccessMode.ToLower().Contains("r"))
            {
                OnGetValueCompleted(false);
                return -2;
            }
            try
            {
                string v = GetModuleTagInfo()[ComName];
                if (v != null)
                {
                    // A value read back from the module runs no triggers, which would write it again.
                    OldValue = v;
                    IsNoTrigger = true;
                    try
                    {
                        Value = v;
                    }
                    finally
                    {
                        IsNoTrigger = false;
                    }
                }
                MyItemState = ItemState.Param_OK;
                OnGetValueCompleted(true);
                return 0;
            }
            catch (Exception ex)
            {
                LogHelper.Error("获取参数：" + ComName + "失败：" + ex.Message);
                MyItemState = ItemState.GetFailed;
                OnGetValueCompleted(false);
                return -1;
            }
        }

        /// <summary>Writes Value to the module.</summary>
        public virtual int SetParamUnit()
        {
            return SetParamUnitByZmq(Value);
        }

        /// <summary>
        /// Checks the value, then writes it to the module under ComName. A value the check refuses
        /// puts the item back to its default and is not written.
        /// </summary>
        public int SetParamUnitByZmq(string value)
        {
            if (!string.IsNullOrEmpty(AccessMode) && !AccessMode.ToLower().Contains("w"))
            {
                OnSetValueCompleted(false);
                return -2;
            }
            try
            {
                Check(value);
            }
            catch (Exception ex)
            {
                LogHelper.Error("设置参数：" + ComName + "失败：" + ex.Message);
                MyItemState = ItemState.SetFailed;
                ReSetCurValueA();
                OnSetValueCompleted(false);
                return -1;
            }
            try
            {
                GetModuleTagInfo()[ComName] = value;
                OldValue = value;
                MyItemState = ItemState.Param_OK;
                OnSetValueCompleted(true);
                return 0;
            }
            catch (Exception ex)
            {
                LogHelper.Error("设置参数：" + ComName + "失败：" + ex.Message);
                MyItemState = ItemState.SetFailed;
                OnSetValueCompleted(false);
                return -1;
            }
        }

        /// <summary>Throws when the value is not allowed.</summary>
        public virtual void Check(string value)
        {
        }

        /// <summary>Puts the current value back to the default.</summary>
        protected virtual void ReSetCurValueA()
        {
        }

        protected virtual void OnGetValueCompleted(bool success)
        {
        }

        protected virtual void OnSetValueCompleted(bool success)
        {
        }

        /// <summary>Runs once the whole page XML is loaded.</summary>
        public virtual void XmlLoadedTask()
        {
        }

        /// <summary>Runs before the page is shown, after the values are read.</summary>
        public virtual void InniterBusiness()
        {
        }

        /// <summary>Runs when the page's initialisation is finished.</summary>
        public virtual void OnInniterBusinessFinish()
        {
        }

        /// <summary>Runs once the page is shown.</summary>
        public virtual void OnShownFinish()
        {
        }
    }
}
