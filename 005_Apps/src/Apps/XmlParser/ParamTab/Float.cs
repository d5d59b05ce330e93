/*
 * Models floating-point parameters for a module's parameter tab. Float holds a value rounded to
 * DecimalDigits, with limits, step and digit count, and can switch between direct editing and
 * subscribing to another module's output. The mode is stored in the module's UserData under "@"
 * plus ComName and is read back lazily on first access. The subscription selector is built on
 * demand, with a trigger that writes the binding and an initer that reads it. FloatBettween groups
 * two Float children into a range: it forwards reads, writes and visibility to them, and each
 * child narrows its own range check using the other's value.
 */
using Apps.Data;
using Apps.UIHelper;
using Mvvm.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Xml;
using VM.Controls;
using Apps.Localization;
using Dorderix.Xml;
using VM.PlatformSDKCS;
using GateWayServer;
using VMControls.Interface;
using VM.Core;
using VM.PcUI.Checker;
using Dorderix.Util;
using Apps.ErrorCode;

namespace Apps.XmlParser.ParamTab
{
    public class Float : NameValueItem, ISubInfo
    {
        public string ComType { get; set; } = "float";
        /// <summary>
        /// Becomes true after the first attempt to load the mode from UserData, whether that
        /// attempt succeeded or not; SetInit clears it again.
        /// </summary>
        private bool isInit;
        private bool IsSub;
        private ButtonSelecter _SubData;

        /// <summary>
        /// Reading runs InitIsSub first, so the stored mode is loaded before it is returned.
        /// Setting a different value switches mode. Subscribe runs the selector's first initer to
        /// load the current binding. Edit clears any bound source and rereads the value from the
        /// module, holding IsGetFromModule true only for that GetParamUnit call. The new mode is
        /// then saved as the zero-padded UTF-8 text of the bool. The change notification fires even
        /// when no module is found or the switch throws; exceptions are only logged.
        /// </summary>
        public bool IsSubA
        {
            get
            {
                InitIsSub();
                return IsSub;
            }
            set
            {
                if (IsSub != value)
                {
                    IsSub = value;
                    if (IsSub) logManager?.LogCreate("信息", string.Format("{0}", AppLocalizationService.GetLang("Lang_SwitchSubscribe")));
                    else logManager?.LogCreate("信息", string.Format("{0}", AppLocalizationService.GetLang("Lang_SwitchEdit")));
                    try
                    {
                        VmModule vmModule = GetVmModule();
                        if (vmModule != null)
                        {
                            if (IsSub)
                            {
                                // The first initer is run with the selector as its argument; the
                                // SubData getter creates the initer list with a single
                                // GetModuleParamBindOperation setter, and reading SubData here
                                // builds the selector if it does not exist yet.
                                Setter setter = SubData.InitersA[0] as Setter;
                                setter.Operate(new object[] { this.SubData }, false);
                            }
                            else
                            {
                                if (_SubData != null && !string.IsNullOrEmpty(_SubData.CurValueA))
                                {
                                    _SubData.CurValueA = null;
                                    IsGetFromModule = true;
                                    GetParamUnit();
                                    IsGetFromModule = false;
                                }
                            }

                            // Written only when a module exists, so without one the new mode is
                            // kept in memory only and the next reload after SetInit reads the old
                            // saved text.
                            vmModule.UserData["@" + ComName] = Dorderix.Util.StringUtil.UTF8GetBytesPadZero(IsSub.ToString());
                        }
                    }
                    catch (Exception e)
                    {
                        Log.LogHelper.Error(e.Message);
                    }
                    OnPropertyChanged("IsSubA");
                }
            }
        }

        /// <summary>
        /// Loads the saved mode once. The bytes are decoded and parsed with bool.TryParse, so
        /// missing or unparsable data keeps edit mode. A parsed True goes through the IsSubA
        /// setter, so it runs the full switch to subscribe and saves the value again; a parsed
        /// False matches the default and changes nothing. If GetVmModule returns null, the UserData
        /// access throws and the error is logged. isInit is still set, so the read is not retried
        /// until SetInit.
        /// </summary>
        private void InitIsSub()
        {
            if (!isInit)
            {
                try
                {
                    VmModule vmModule = GetVmModule();
                    var userData = vmModule.UserData["@" + ComName];
                    if (userData != null)
                    {
                        string strValue = Dorderix.Util.StringUtil.UTF8GetString(userData);
                        bool result;
                        if (bool.TryParse(strValue, out result))
                        {
                            IsSubA = result;
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.LogHelper.Error(e.Message);
                }
                isInit = true;
            }
        }

        /// <summary>
        /// Makes the next IsSubA read reload the mode from UserData and the next SubData read
        /// rebuild the selector from scratch.
        /// </summary>
        public void SetInit()
        {
            isInit = false;
            _SubData = null;
        }

        private DelegateCommand _TypeChangeCommand = null;
        public System.Windows.Input.ICommand TypeChangeCommand
        {
            get
            {
                if (_TypeChangeCommand == null)
                    _TypeChangeCommand = new DelegateCommand(TypeChangeExecute);
                return _TypeChangeCommand;
            }
        }

        private void TypeChangeExecute()
        {
        }

        /// <summary>
        /// First access builds the selector. It is read-only, and its drop-down asks EnumEntrys for
        /// a front filter tree of ComType. A trigger on CurValue runs SetModuleParamBindOperation
        /// for ComName, and an initer runs GetModuleParamBindOperation into CurValue. The module's
        /// current binding is then copied in without firing triggers, so building the selector does
        /// not write the binding back. Later accesses recheck an existing value instead.
        /// </summary>
        public ButtonSelecter SubData
        {
            get
            {
                if (_SubData == null)
                {
                    _SubData = new ButtonSelecter();
                    _SubData.ReadOnlyA = true;
                    _SubData.DropOpenSetter = new Setter() { TargetName = "EnumEntrys", OperationName = "GetFrontFilterTreeOperation", OperationParams = ComType };
                    _SubData.DropOpenSetter.SetParentNode(_SubData);
                    _SubData.Triggers = new ObservableCollection<object>();
                    Trigger CurvalueModify = new Trigger() { Property = "CurValue" };
                    Setter WriteParam = new Setter() { OperationName = "SetModuleParamBindOperation", OperationParams = ComName };
                    WriteParam.CreatOperateInstance();
                    CurvalueModify.Setters = new ObservableCollection<object>();
                    CurvalueModify.Setters.Add(WriteParam);
                    WriteParam.SetParentNode(CurvalueModify);
                    _SubData.Triggers.Add(CurvalueModify);
                    CurvalueModify.SetParentNode(_SubData);

                    _SubData.Initers = new ObservableCollection<object>();
                    Setter GetCurCull = new Setter() { TargetName = "CurValue", OperationName = "GetModuleParamBindOperation", OperationParams = ComName };
                    GetCurCull.CreatOperateInstance();
                    _SubData.Initers.Add(GetCurCull);
                    _SubData.SetParentNode(this);
                    VmModule vmModule = GetVmModule();
                    if (vmModule != null)
                    {
                        string value = vmModule.ParamSubManager.GetModuleParamBinding(ComName);
                        _SubData.SetPropertyValueByNameNotrigger("CurValueA", value);
                    }
                }
                else
                {
                    // The binding text is split on spaces and its first token is parsed as a
                    // module ID; int.Parse throws if that token is not an integer. Only bindings
                    // whose ID is 13000 are checked. If module 13000 exists and none of its
                    // outputs has a ModulePathName contained in the text, the binding is cleared,
                    // so a source output that no longer exists does not stay selected.
                    string curValue = _SubData.CurValueA;
                    if (!string.IsNullOrEmpty(curValue))
                    {
                        string[] ids = curValue.Split(' ');
                        if (ids.Length > 0)
                        {
                            string id = ids[0];
                            int nId = int.Parse(id);
                            //订阅参数时，获取订阅的参数列表。
                            if (nId == 13000)
                            {
                                VmModule vmModule = VM.Core.VmSolution.Instance.Modules.FirstOrDefault(x => x.ID == (ulong)nId);
                                if (vmModule != null)
                                {
                                    VmIO vmIO = vmModule.Outputs.FirstOrDefault(x => curValue.Contains(x.ModulePathName));
                                    if (vmIO == null)
                                    {
                                        _SubData.CurValueA = null;
                                    }
                                }
                            }
                        }
                    }
                }

                return _SubData;
            }
        }

        #region Xml attribute
        /// <summary>
        /// Set once CurValueA is assigned a changed value. When this item is the second of a
        /// FloatBettween pair, the first item's Check uses this flag to choose between this live
        /// value and the one saved in the root's UserStringData.
        /// </summary>
        private bool isInitValue = false;
        /// <summary>
        /// 步长值
        /// </summary>
        public double IncValue = 1d;

        /// <summary>
        /// 小数位数
        /// </summary>
        public int DecimalDigits = 2;

        public bool NeedSlider = true;

        /// <summary>
        /// Hiding the item also drops its subscription when deletion is allowed. Deletion is
        /// allowed when the parent Category's IsDeleteSubscribeA and then this item's own
        /// IsDeleteSubscribeA are both true; an item without a Category parent counts as allowed.
        /// The binding is cleared and the value reread from the module, the same way as leaving
        /// subscribe mode.
        /// </summary>
        public override bool CustomVisibleA
        {
            get { return CustomVisible; }
            set
            {
                if (CustomVisible != value)
                {
                    CustomVisible = value;

                    bool b = true;
                    Category cat;
                    if ((cat = parentNode as Category) != null)
                    {
                        b = cat.IsDeleteSubscribeA;
                        if (b)
                            b = this.IsDeleteSubscribeA;
                    }

                    if (!CustomVisible && b)
                    {
                        if (_SubData != null && !string.IsNullOrEmpty(_SubData.CurValueA))
                        {
                            _SubData.CurValueA = null;
                            IsGetFromModule = true;
                            GetParamUnit();
                            IsGetFromModule = false;
                        }
                    }
                    OnPropertyChanged("CustomVisibleA");
                }
            }
        }

        public bool NeedSliderA
        {
            get { return NeedSlider; }
            set { NeedSlider = value; }
        }

        public double MinValue;

        public double MaxValue;

        public double CurValue;

        /// <summary>
        /// The getter records the first value it returns as OldValue, the baseline
        /// ValueChangedCmdExecute compares against. The setter stores the value rounded to
        /// DecimalDigits: 3.14159 with 2 digits becomes 3.14. The equality check uses the unrounded
        /// input, so setting 3.141 over 3.14 still raises a notification. Math.Round throws if
        /// DecimalDigits is outside 0 to 15.
        /// </summary>
        public virtual double CurValueA
        {
            get
            {
                if (string.IsNullOrEmpty(OldValue))
                {
                    OldValue = CurValue.ToString();
                }

                return CurValue;
            }
            set
            {
                if (CurValue != value)
                {
                    CurValue = Math.Round(value, DecimalDigits); ;
                    isInitValue = true;
                    OnPropertyChanged("CurValueA");
                }
            }
        }

        public double DefaultValue;

        public double DefaultValueA
        {
            get { return DefaultValue; }
            set { DefaultValue = value; }
        }

        public double MinValueA
        {
            get { return MinValue; }
            set
            {
                MinValue = value;
                OnPropertyChanged("MinValueA");
            }
        }

        public double MaxValueA
        {
            get { return MaxValue; }
            set
            {
                MaxValue = value;
                OnPropertyChanged("MaxValueA");
            }
        }

        public double IncValueA
        {
            get { return IncValue; }
            set
            {
                IncValue = value;
                OnPropertyChanged("IncValueA");
            }
        }

        public int DecimalDigitsA
        {
            get { return DecimalDigits; }
            set
            {
                DecimalDigits = value;
                OnPropertyChanged("DecimalDigitsA");
            }
        }

        /// <summary>
        /// Text form of CurValueA in the current culture. The setter parses with Double.Parse, so
        /// non-numeric text throws FormatException, and a parsed value is rounded as in CurValueA.
        /// </summary>
        public override string Value
        {
            get
            {
                return CurValueA.ToString();
            }
            set
            {
                //需要提示消息时，重载该方法
                CurValueA = Double.Parse(value);
            }
        }

        public string AlgorithmIndexA
        {
            get { return AlgorithmIndex; }
            set { AlgorithmIndex = value; }
        }

        #endregion

        #region Command
        private DelegateCommand _ValueChangedCommand = null;
        public virtual System.Windows.Input.ICommand ValueChangedCommand
        {
            get
            {
                if (_ValueChangedCommand == null)
                    _ValueChangedCommand = new DelegateCommand(ValueChangedCmdExecute);
                return _ValueChangedCommand;
            }
        }

        /// <summary>
        /// Writes the value to the module only when connected and only when the text differs from
        /// OldValue. OldValue moves forward only when SetParamUnit returns zero or more, so a
        /// failed write is attempted again on the next command.
        /// </summary>
        protected virtual void ValueChangedCmdExecute()
        {
            if (IsUnConnect())
                return;

            if (OldValue != Value)
            {
                if (SetParamUnit() >= 0)
                {
                    OldValue = Value;
                }
            }
        }

        #endregion

        #region Check data valid
        /// <summary>
        /// Validates the text against MinValue to MaxValue, narrowed when this item is one of
        /// exactly two Floats in a FloatBettween. The second item takes the first's current value
        /// as its minimum if that value does not exceed its maximum. The first item takes the
        /// second's value as its maximum if that value is not below its minimum. Example: both
        /// items limited to 0..100, first at 20, second at 80: the second checks against 20..100,
        /// the first against 0..80.
        /// </summary>
        public override void Check(string value)
        {
            RangeChecker checker = new RangeChecker();

            //重置核验范围
            double minValue = MinValue;
            double maxValue = MaxValue;
            if (parentNode is FloatBettween flbetween)
            {
                if (flbetween.FloatsA.Count == 2)
                {
                    int index = flbetween.FloatsA.IndexOf(this);
                    if (index == 1)
                    {
                        Float f0 = flbetween.FloatsA[0] as Float;
                        if (f0.CurValueA <= maxValue)
                            minValue = f0.CurValueA;
                    }
                    //不能用=，否则设置最大值等于最小值时会引起uint最大值判断错误
                    else
                    {
                        Float f1 = flbetween.FloatsA[1] as Float;
                        double d = 0;
                        //如果已经更改过当前值，直接取该值，否则从配置文件取值
                        if (f1.isInitValue)
                            d = f1.CurValueA;
                        else
                        {
                            // The saved text is looked up by the partner's ComName in the top
                            // root's UserStringData. Text that does not parse leaves d at 0. Any
                            // exception, including one from a top node that is not an
                            // AlgorithmTabRoot, sets d to this item's MaxValue.
                            try
                            {
                                var iuserdata = (GetTopBaseNode() as AlgorithmTabRoot).UserStringData;
                                string svalue = iuserdata[f1.ComName];
                                double.TryParse(svalue, out d);
                            }
                            catch (Exception ex)
                            {
                                d = MaxValue;
                                Log.LogHelper.Error(ex.Message);
                            }
                        }

                        if (d >= minValue)
                            maxValue = d;
                    }
                }
            }

            checker.Check(new object[] { minValue, maxValue }, value, DisplayNameA);
        }
        #endregion

        /// <summary>
        /// Assigns default plus one and then the default, so the second assignment differs from the
        /// stored value, passes the setter's check and raises CurValueA even when the value already
        /// equals the default.
        /// </summary>
        protected override void ReSetCurValueA()
        {
            CurValueA = DefaultValueA + 1;
            CurValueA = DefaultValueA;
        }

        /// <summary>
        /// Public entry point to the same guarded write that ValueChangedCommand runs.
        /// </summary>
        public void ValueChangedExecute()
        {
            ValueChangedCmdExecute();
        }
    }

    /// <summary>
    /// Float.Check treats a parent of this type that holds exactly two Floats as a range, with the
    /// first child acting as the lower bound and the second as the upper bound.
    /// </summary>
    public class FloatBettween : NameValueItem, ISubChild
    {
        public List<object> Floats;
        public List<object> FloatsA
        {
            get { return Floats; }
            set
            {
                if (Floats != value)
                {
                    Floats = value;
                }
                // Raises the notification even when the same list is assigned again.
                OnPropertyChanged("FloatsA");
            }
        }

        public double CurValue;

        public double CurValueA
        {
            get { return CurValue; }
            set
            {
                CurValue = value;
                OnPropertyChanged("CurValueA");
            }
        }

        public double DefaultValue;

        public double DefaultValueA
        {
            get { return DefaultValue; }
            set { DefaultValue = value; }
        }

        public double MinValue;

        public double MinValueA
        {
            get { return MinValue; }
            set { MinValue = value; }
        }

        public double MaxValue;

        public double MaxValueA
        {
            get { return MaxValue; }
            set { MaxValue = value; }
        }

        public double IncValue = 1d;
        public double IncValueA
        {
            get { return IncValue; }
            set
            {
                IncValue = value;
                OnPropertyChanged("IncValueA");
            }
        }
        public int DecimalDigits = 2;
        public int DecimalDigitsA
        {
            get { return DecimalDigits; }
            set
            {
                DecimalDigits = value;
                OnPropertyChanged("DecimalDigitsA");
            }
        }
        public override string Value
        {
            get
            {
                return CurValueA.ToString();
            }
            set
            {
                //需要提示消息时，重载该方法
                CurValueA = Double.Parse(value);
            }
        }

        /// <summary>
        /// Copies the new visibility to each Float child, so hiding the pair can also drop each
        /// child's subscription through Float.CustomVisibleA.
        /// </summary>
        public override bool CustomVisibleA
        {
            get { return CustomVisible; }
            set
            {
                if (CustomVisible != value)
                {
                    CustomVisible = value;
                    foreach (var flobj in Floats)
                    {
                        Float fl;
                        if ((fl = flobj as Float) != null)
                        {
                            fl.CustomVisibleA = value;
                        }
                    }
                    OnPropertyChanged("CustomVisibleA");
                }
            }
        }

        /// <summary>
        /// Resets the state to Param_OK, then writes the first two children in order. It stops at
        /// the first child that returns -1, copies that child's state here and returns -1. Lists
        /// with fewer than two entries and entries that are not NameValueItem are skipped, and the
        /// result is 0; negative results other than -1 do not stop the loop.
        /// </summary>
        public override int SetParamUnit()
        {
            NameValueItem itm = null;
            this.MyItemState = ItemState.Param_OK;

            if (Floats != null)
            {
                if (Floats.Count > 1)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        itm = Floats[i] as NameValueItem;
                        if (itm != null)
                        {
                            int ret = itm.SetParamUnit();
                            if (ret == -1)
                            {
                                SetChildState(itm.MyItemState);
                                return ret;
                            }
                        }
                    }
                }
            }

            return 0;
        }
        /// <summary>
        /// Only a non-OK child state overrides this item's state.
        /// </summary>
        private void SetChildState(ItemState itemState)
        {
            if (itemState != ItemState.Param_OK)
                this.MyItemState = itemState;
        }

        /// <summary>
        /// Reads the first two children the same way SetParamUnit writes them, but leaves
        /// MyItemState unchanged unless a child fails with -1.
        /// </summary>
        public override int GetParamUnit()
        {
            NameValueItem itm = null;

            if (Floats != null)
            {
                if (Floats.Count > 1)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        itm = Floats[i] as NameValueItem;
                        if (itm != null)
                        {
                            int ret = itm.GetParamUnit();
                            if (ret == -1)
                            {
                                SetChildState(itm.MyItemState);
                                return ret;
                            }
                        }
                    }
                }
            }

            return 0;
        }

        public NameValueItem GetChildByName(string name)
        {
            return null;
        }

        /// <summary>
        /// Exposes the child list itself rather than a copy, so changes through it affect Floats.
        /// </summary>
        public System.Collections.Generic.IList<object> SubChildren
        {
            get
            {
                return Floats;
            }
        }
    }
}
