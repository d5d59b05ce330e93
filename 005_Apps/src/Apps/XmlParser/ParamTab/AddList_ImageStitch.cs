/*
 * Manages a list of per-image ROI entries for an image-stitching module, mirrored into a
 * space-separated module parameter and into the module's input IO. GetParamUnit reads the stored
 * string once, ParseValue rebuilds one entry per token through DoAdd, and UpdateRoiList later
 * grows or shrinks the list to match an image count, which it does only after that first read has
 * succeeded. Each new entry is a clone of the "ImageRoi" template tagged with an eight-character
 * hash, and that hash is appended to its input parameter names so DeleteIo can find those inputs
 * again. CurItem and SubModuleInfoItemEx.DoClick both close every other entry's detail tab when
 * one entry is selected or opened. Boolean and Boolean_SaveImage are checkbox parameter items that
 * write through SetParamUnit only when the value differs from the last stored one.
 */
using Apps.Data;
using Apps.Interface;
using Apps.Log;
using Apps.Localization;
using Apps.XmlParser;
using Dorderix.Xml;
using Mvvm.Commands;
using DelegateCommand = Mvvm.Commands.DelegateCommand;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using VM.Controls;
using VM.Core;
using VM.Utility;
using VMControls.Interface;
using Microsoft.Win32;
using VM.PlatformSDKCS;

namespace Apps.XmlParser.ParamTab
{
    public class AddList_ImageStitch : AddList
    {

        /// <summary>
        /// Name of the template in AddItemTemplates that DoAdd clones for every new entry; if no
        /// template has this name, DoAdd adds nothing.
        /// </summary>
        private const string MODULE_NAME = "ImageRoi";
        /// <summary>
        /// Prefix of the string DoAdd writes through SetParamUnit when an entry is newly created
        /// rather than restored from the stored value.
        /// </summary>
        private const string ADD_FLAG = "Add:";
        public List<SubModuleInfo> AddItemTemplates;
        public System.Collections.IList Operators//列表集合
        {
            get
            {
                return this.AddItemTemplates;
            }
        }

        /// <summary>
        /// Selected entry. Its setter closes the detail tabs of the other entries and initialises
        /// the chosen entry's algorithm root.
        /// </summary>
        SubData_EdgeInspGroup _CurItem = null;
        public SubData_EdgeInspGroup CurItem
        {
            get
            {
                return _CurItem;
            }
            set
            {
                if (_CurItem != value)
                {
                    // Clearing the selection still closes the tab of the entry that was selected,
                    // then returns after the change notification without touching the other
                    // entries.
                    if (value == null)
                    {
                        if (_CurItem != null)
                        {
                            CloseTab(_CurItem);
                        }
                    }
                    _CurItem = value;
                    OnPropertyChanged("CurItem");
                    if (_CurItem == null) return;
                    // Each unselected entry gets its tab closed and its ROI selectors detached via
                    // RemoveListen(false), so only the selected entry's selectors stay attached.
                    foreach (SubData_EdgeInspGroup item in EnumEntrysA)
                    {
                        if (item == _CurItem)
                        {
                            continue;
                        }
                        CloseTab(item);
                        foreach (ROISelecter ROIS in item.info.AlgorithmRoot.ROISelecters)
                        {
                            ROIS.RemoveListen(false);
                        }
                    }
                    // The selected entry is re-initialised and its item values reloaded on every
                    // selection change, not only the first time it is chosen.
                    _CurItem.info.AlgorithmRoot.DoIniter();
                    _CurItem.info.AlgorithmRoot.GetItemsValueUnit(false);
                }
            }
        }

        /// <summary>
        /// Closes an open detail tab: clears IsOpenDetail, unchecks the button cell at index 1 of
        /// the entry's row (the ButtonCommand_ImageStitch item created in AddItem) and empties the
        /// list source. Null or already-closed entries are left alone.
        /// </summary>
        void CloseTab(SubData_EdgeInspGroup item)
        {
            if (item?.IsOpenDetail == true)
            {
                item.IsOpenDetail = false;
                (item.EnumEntrysA[1] as SubModuleInfoItemEx).Checked_Btn1 = false;
                item.SetListSource(null, 0);
            }
        }

        public override BaseNode Init(XmlNode node)
        {
            // Replaces the inherited headers with two columns: the image source type at width 120
            // and the ROI set at width 150.
            base.Init(node);
            this.Headers = null;
            string displayName = "ImageSourceType";
            string displayName1 = "Lang_ROISet";
            HeadItem headitem = new HeadItem { DisplayName = displayName, Width = 120 };
            headitem.SetParentNode(this);
            HeadItem headitem1 = new HeadItem { DisplayName = displayName1, Width = 150 };
            headitem1.SetParentNode(this);
            HeadersA = new System.Collections.ObjectModel.ObservableCollection<Apps.XmlParser.HeadItem> { headitem, headitem1 };
            return this;
        }
        /// <summary>
        /// Set once GetParamUnit has parsed the stored value; UpdateRoiList ignores calls until
        /// then, and GetParamUnit never parses again afterwards.
        /// </summary>
        bool isInit = false;
        public override void InniterBusiness()
        {
            base.InniterBusiness();
        }
        /// <summary>
        /// 加载完成
        /// </summary>
        public override void OnInniterBusinessFinish()
        {
            base.OnInniterBusinessFinish();
            // Lets each entry's source tab finish loading, then clears CurItem so no entry starts
            // out selected or expanded.
            foreach (var item in EnumEntrysA)
            {
                SubData_EdgeInspGroup System_Res = item as SubData_EdgeInspGroup;
                if (System_Res != null)
                {
                    if (System_Res.SourceTab != null)
                    {
                        System_Res.SourceTab.DoFinish();
                    }
                }
            }
            CurItem = null;
        }
        /// <summary>
        /// 添加对象
        /// </summary>
        public override void DoAdd(string value = null, string hashCode = null, int moduleInfo = -1)
        {
            // A null hashCode marks a brand-new entry: it gets a generated hash, its input IO is
            // created and the addition is written to the module. A restored entry keeps the hash
            // it had and only its node is rebuilt.
            bool isAddIo = false;
            if (hashCode == null)//新增的时候hash为null
            {
                isAddIo = true;
            }
            // Every step needs the top AlgorithmTabRoot and an owner implementing IVmModule; if
            // either is missing, or no template is found or cloned, the call returns without
            // adding anything.
            AlgorithmTabRoot root = GetTopBaseNode() as AlgorithmTabRoot;
            if (root != null)
            {
                IVmModule usetVmModule = root.Owner as IVmModule;
                if (usetVmModule != null)
                {
                    if (AddItemTemplates != null)
                    {

                        SubModuleInfo temp = (from p in AddItemTemplates
                                              where p.Name == MODULE_NAME
                                              select p).FirstOrDefault();
                        if (temp != null)
                        {
                            SubModuleInfo NewNodeA = temp.Clone<SubModuleInfo>();
                            if (NewNodeA != null)
                            {
                                NewNodeA.IsHasIndex = true;
                                NewNodeA.IndexA = value;

                                // For example, DoAdd("3", null) generates a hash such as
                                // "AB12CD34", and the value written below becomes "Add:AB12CD34_"
                                // + template name + "3".
                                NewNodeA.HashCode = hashCode ?? GenerateUniqueText();

                                NewNodeA.SetParentNode(usetVmModule);
                                if (NewNodeA.ModuleParamRoot != null)
                                {
                                    NewNodeA.ModuleParamRoot.Owner = usetVmModule;
                                }
                                if (isAddIo)
                                {
                                    // AddIo runs before SetParamUnit, so the hashed input
                                    // parameters already exist on the module when the addition is
                                    // written.
                                    AddIo(NewNodeA);
                                    SetParamUnit(ADD_FLAG + NewNodeA.HashCode + "_" + NewNodeA.Name + value);
                                }
                                if (NewNodeA.AlgorithmRoot != null)
                                {
                                    NewNodeA.AlgorithmRoot.Owner = usetVmModule;
                                    NewNodeA.AlgorithmRoot.UserStringData = usetVmModule.Params as IParamsConfig;
                                    NewNodeA.AlgorithmRoot.ImageViewObject = root.ImageViewObject;
                                    NewNodeA.AlgorithmRoot.HashCode = NewNodeA.HashCode;
                                    NewNodeA.AlgorithmRoot.Root = root;
                                    // The algorithm root is wired to the same module, parameter
                                    // store, image view and top root as the list, and its item
                                    // names are suffixed with the entry's hash so entries built
                                    // from the same template do not collide.
                                    NewNodeA.AlgorithmRoot.ChangeItemNames(NewNodeA.HashCode);
                                }
                                AddItem(NewNodeA);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Creates module inputs for every item in the clone's "Input" category, renaming each item
        /// with the entry hash first. Does nothing if the node, its parameter root, that category
        /// or a VmModule owner is missing.
        /// </summary>
        void AddIo(SubModuleInfo newNode)
        {
            if (newNode == null) return;
            SubParamRoot paramRoot = newNode.ModuleParamRoot;
            if (paramRoot == null) return;
            Category cate = paramRoot.GetParamCategoryByName("Input");
            if (cate == null)
            {
                return;
            }
            VmModule owner = paramRoot.Owner as VmModule;
            if (owner != null)
            {
                foreach (var aa in cate.ItemsA)
                {
                    ChangeParamName(aa, newNode.HashCode);
                    DynamicVmIO dyio = VmModuleExtern.AddIO(owner, aa, owner, owner.Inputs);
                }
            }
        }

        /// <summary>
        /// Appends "_" + hashCode to a Combination's name and recursively to every filter inside
        /// it, or to a lone Filter's name; other object types are left unchanged. For example, a
        /// filter "Roi" with hash "AB12CD34" becomes "Roi_AB12CD34".
        /// </summary>
        void ChangeParamName(object obj, string hashCode)
        {
            Combination combination;
            if ((combination = obj as Combination) != null)
            {
                combination.Name = combination.Name + "_" + hashCode;
                foreach (var aa in combination.Filters)
                {
                    ChangeParamName(aa, hashCode);
                }
            }
            else
            {
                Filter filter;
                if ((filter = obj as Filter) != null)
                {
                    filter.Name = filter.Name + "_" + hashCode;
                }
            }
        }
        /// <summary>
        /// Removes every module input whose name ends with the hash followed by "%". Unlike DoAdd,
        /// this assumes the top root and its VmModule owner exist.
        /// </summary>
        internal void DeleteIo(string hashCode)
        {
            AlgorithmTabRoot root = GetTopBaseNode() as AlgorithmTabRoot;
            VmModule owner = root.Owner as VmModule;
            //先清理相关联io
            var vios = owner.Inputs.Where(p => p.Name.EndsWith(hashCode + "%")).ToList();
            foreach (var aa in vios)
            {
                owner.RemoveIo("Input", aa);
            }
        }

        /// <summary>
        /// Wraps the module info in a row of two cells, a label and the stitch button. Index 1 must
        /// stay the button, because CloseTab and DoClick reach Checked_Btn1 through EnumEntrysA[1].
        /// </summary>
        void AddItem(SubModuleInfo node)
        {
            SubModuleInfoItemEx obj = new SubModuleInfoItemEx { DisplayType = "Lable_EdgeInspGroup" };
            SubModuleInfoItemEx obj1 = new SubModuleInfoItemEx { DisplayType = "ButtonCommand_ImageStitch" };

            SubData_EdgeInspGroup sub = new SubData_EdgeInspGroup { info = node, EnumEntrysA = new ObservableCollection<object> { obj, obj1 } };
            obj.SetParentNode(sub);
            obj1.SetParentNode(sub);
            sub.SetParentNode(this);
            EnumEntrysA.Add(sub);
        }

        /// <summary>
        /// Resizes the list to nImageNum entries. With 3 entries and nImageNum 5, it adds entries
        /// with indexes "3" and "4"; with nImageNum 1, it removes indexes 2 and then 1, working
        /// from the end so the remaining positions do not shift.
        /// </summary>
        public void UpdateRoiList(int nImageNum)
        {
            try
            {
                if (isInit)
                {
                    //管理新增和删除参数，
                    int nRoiNum = EnumEntrysA.Count;
                    if (nImageNum > nRoiNum)
                    {
                        for (int i = nRoiNum; i < nImageNum; i++)
                        {
                            DoAdd(i.ToString(), null);
                        }
                    }
                    else if (nImageNum < nRoiNum)
                    {
                        for (int i = nRoiNum - 1; i >= nImageNum; i--)
                        {
                            // Before an entry is removed, its deletable sub-items are deleted, its
                            // ROI selectors are detached and their ROI lists cleared, and its
                            // hashed inputs are removed from the module.
                            SubData_EdgeInspGroup info = EnumEntrysA.ElementAt(i) as SubData_EdgeInspGroup;
                            if (info != null)
                            {
                                if (info.EnumEntrys != null)
                                {
                                    foreach (var val in info.EnumEntrys)
                                    {
                                        if (val is IDelete)
                                        {
                                            (val as IDelete).Delete();
                                        }
                                    }
                                }
                                foreach (ROISelecter ROIS in info.info.AlgorithmRoot.ROISelecters)
                                {
                                    ROIS.RemoveListen(false);
                                    ROIS.ImageView.ROIList.Clear();
                                }
                                DeleteIo(info.info.HashCode);
                            }
                            EnumEntrysA.RemoveAt(i);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure during resizing is only logged. Entries removed before the exception
                // stay removed.
                LogHelper.Error("UpdateRoiList error：" + e.Message);
            }
        }
        /// <summary>
        /// Reads the stored string under ComName and rebuilds the entries once. Later calls return
        /// 0 without rereading; a failure returns -1 and leaves isInit false, so the next call
        /// tries again.
        /// </summary>
        public override int GetParamUnit()
        {
            try
            {
                if (!isInit)
                {
                    IUserStringData data = GetModuleTagInfo();
                    Value = data[ComName];
                    LogHelper.objLog.Info("ComName：" + ComName + " Value--" + Value);
                    ParseValue();
                    this.isInit = true;
                }
                return 0;
            }
            catch (Exception e)
            {
                LogHelper.Error("获取参数：" + ComName + "失败：" + e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Parses the stored value as space-separated "index_hash" tokens. For example, "0_AB12CD34
        /// 1_XY98ZW76" restores entries 0 and 1 with those hashes. A token that does not split into
        /// exactly two parts goes through the new-entry path instead, which generates a hash and
        /// writes again.
        /// </summary>
        private void ParseValue()
        {
            if (string.IsNullOrEmpty(Value))
            {
                return;
            }
            string[] items = Value.Split(' ');
            foreach (var item in items)
            {
                string[] values = item.Split('_');
                if (values.Length != 2)
                {
                    DoAdd(item);
                    continue;
                }

                var value = values[0];
                var hashCode = values[1];
                DoAdd(value, hashCode);
            }

            //刷新模块的Io
            AlgorithmTabRoot root = GetTopBaseNode() as AlgorithmTabRoot;
            // After all entries are rebuilt, the module reloads its related IO once. This assumes
            // the owner is a VmModule whenever the top root exists.
            if (root != null)
            {
                VmModule usetVmModule = root.Owner as VmModule;
                usetVmModule.LoadModuleRelateIO();
            }
        }

        /// <summary>
        /// Writes val as UTF-8 bytes under ComName and returns 0, or returns -1 after marking the
        /// item as errored and showing and logging a localized error message.
        /// </summary>
        public int SetParamUnit(string val)
        {
            try
            {
                LogHelper.objLog.Info("ComName：" + ComName + " value--" + val);
                IUserBytesData data = GetModuleTagInfo();
                data[ComName] = Encoding.UTF8.GetBytes(val);
                return 0;
            }
            catch (VmException error)
            {
                MyItemState = ItemState.Error;
                string s = Apps.ErrorCode.ErrorCodeInfo.GetErrorInfo(error.errorCode);
                DorderixMessageBox.Show(s, MessageIcons.Error);
                LogHelper.Error("设置参数：" + ComName + "失败：" + s);
                return -1;
            }
            catch (Exception e)
            {
                MyItemState = ItemState.Error;
                int errCode = 0;
                try
                {
                    // The exception message is tried as a hexadecimal error code. If it does not
                    // parse, errCode stays 0 and that code is looked up instead.
                    errCode = Convert.ToInt32(e.Message, 16);
                }
                catch
                {
                }
                string s = Apps.ErrorCode.ErrorCodeInfo.GetErrorInfo(errCode);
                DorderixMessageBox.Show(s, MessageIcons.Error);
                LogHelper.Error("设置参数：" + ComName + "失败：" + e.Message + s);
                return -1;
            }
        }

        /// <summary>
        /// Builds a num-character code from a fresh GUID. Each character combines byte i with byte
        /// num + i, so num must be at most 8 to stay within the 16 GUID bytes.
        /// </summary>
        public static string GenerateUniqueText(int num = 8)
        {
            string UniqueText = String.Empty;
            string allowChar = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            char[] allowCharArr = allowChar.ToCharArray();
            char[] chars = new char[num];
            Guid guid = Guid.NewGuid();
            byte[] bytes = guid.ToByteArray();

            for (int i = 0; i < num; i++)
            {
                // Example: with bytes[0] = 200 and bytes[8] = 50, (200 + 50) % 35 = 5, which
                // selects '5'. The modulus is the alphabet length minus one, so indexes run from 0
                // to 34.
                chars[i] = allowCharArr[(bytes[i] + bytes[num + i]) % (allowCharArr.Length - 1)];
            }
            foreach (var val in chars)
            {
                UniqueText += val.ToString();
            }
            return UniqueText;
        }
    }

    /// <summary>
    /// Cell in an entry row. It reads its module info through the parent group, so it must be
    /// attached with SetParentNode before info, DisplayNameA or DisplayNameA_Btn1 return anything
    /// but null.
    /// </summary>
    public class SubModuleInfoItemEx : NameValueItem
    {
        public SubModuleInfo info
        {
            get
            {
                SubData_EdgeInspGroup node = GetParentNode() as SubData_EdgeInspGroup;
                if (node != null)
                {
                    return node.info;
                }
                return null;
            }
        }

        string _DisplayType;
        /// <summary>
        /// Set by AddItem to choose the label or button presentation. Changing it raises no
        /// property-change notification.
        /// </summary>
        public override string DisplayType
        {
            get
            {
                return _DisplayType;
            }
            set
            {
                if (_DisplayType != value)
                {
                    _DisplayType = value;
                }
            }
        }

        public override string DisplayNameA
        {
            get
            {
                if (info != null)
                {
                    return info.TypeNameA;
                }
                return null;
            }
            // The assigned value is discarded; setting only raises a change notification so
            // bindings re-read the name from the module info.
            set
            {
                this.OnPropertyChanged("DisplayNameA");
            }
        }


        /// <summary>
        /// Button caption: the NameA of the first tab of the entry's algorithm root, or null when
        /// there is no info, root, tab, or the first tab is not a Tab.
        /// </summary>
        public string DisplayNameA_Btn1
        {
            get
            {
                if (info != null)
                {
                    if (info.AlgorithmRoot != null)
                    {
                        if (info.AlgorithmRoot.Tabs.Count > 0)
                        {
                            var tab = info.AlgorithmRoot.Tabs[0] as Tab;
                            if (tab != null)
                            {
                                return tab.NameA;
                            }
                        }
                    }
                }

                return null;
            }
        }

        bool _Checked_Btn1;//选中状态
        public bool Checked_Btn1
        {
            get { return _Checked_Btn1; }
            set
            {
                if (_Checked_Btn1 != value)
                {
                    _Checked_Btn1 = value;
                    OnPropertyChanged("Checked_Btn1");
                }
            }
        }

        /// <summary>
        /// Handles a toggle of the button cell. obj must be a bool (the new checked state),
        /// otherwise nothing happens. Opening one entry first closes any other open entry, then
        /// shows source at index; closing clears the list source.
        /// </summary>
        void DoClick(object obj, SubModuleInfo source, int index)
        {
            if (obj is bool)
            {
                SubData_EdgeInspGroup node = GetParentNode() as SubData_EdgeInspGroup;
                if (node != null)
                {
                    node.IsOpenDetail = (bool)obj;
                    if (node.IsOpenDetail)
                    {
                        // The parent list is looked up by type. If it is missing, or an entry is
                        // not an edge group, the resulting exception is swallowed and the current
                        // entry still opens.
                        AddList_ImageStitch data = GetParentNode<AddList_ImageStitch>();
                        //关闭其他的Item展开
                        try
                        {
                            foreach (SubData_EdgeInspGroup item in data.EnumEntrysA)
                            {
                                if (item == node)
                                {
                                    continue;
                                }
                                else
                                {
                                    if (item.IsOpenDetail == true)
                                    {
                                        item.IsOpenDetail = false;
                                        (item.EnumEntrysA[1] as SubModuleInfoItemEx).Checked_Btn1 = false;
                                        item.SetListSource(null, index);
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                        node.SetListSource(source, index);
                    }
                    else
                    {
                        node.SetListSource(null, index);
                    }
                }
            }
        }
        ICommand _ClickCommand_1;
        public ICommand ClickCommand_1
        {
            get
            {
                if (this._ClickCommand_1 == null)
                    this._ClickCommand_1 = new DelegateCommand<object>(ClickCommandCmdExecute_1);
                return this._ClickCommand_1;
            }
        }
        void ClickCommandCmdExecute_1(object obj)
        {
            // The button always opens the first tab, index 0.
            DoClick(obj, info, 0);
        }

        /// <summary>
        /// Cells hold no parameter of their own, so reading and writing always report success
        /// without doing anything.
        /// </summary>
        public override int GetParamUnit()
        {
            return 0;
        }

        public override int SetParamUnit()
        {
            return 0;
        }

    }

    /// <summary>
    /// Checkbox parameter item. It keeps the current value, a default and the last successfully
    /// written value (OldValue), and skips writes when nothing has changed.
    /// </summary>
    public class Boolean : NameValueItem
    {
        public bool CurValue;
        public bool DefaultValue;

        public virtual bool CurValueA
        {
            get { return CurValue; }
            set
            {
                // Notifies only on a real change, so assigning the same value does not refresh
                // bindings.
                if (CurValue != value)
                {
                    CurValue = value;
                    OnPropertyChanged("CurValueA");
                }
            }
        }
        public bool DefaultValueA
        {
            get { return DefaultValue; }
            set
            {
                DefaultValue = value;
                OnPropertyChanged("DefaultValueA");
            }
        }

        public override string Value
        {
            get
            {
                return this.CurValueA.ToString();
            }
            set
            {
                // Null or empty text maps to false; any other text must be "True" or "False",
                // ignoring case, or bool.Parse throws.
                this.CurValueA = (!string.IsNullOrEmpty(value) && bool.Parse(value));
            }
        }
        DelegateCommand _ValueChangedCommand = null;
        public ICommand ValueChangedCommand
        {
            get
            {
                if (this._ValueChangedCommand == null)
                    this._ValueChangedCommand = new DelegateCommand(ValueChangedCmdExecute);
                return this._ValueChangedCommand;
            }
        }
        /// <summary>
        /// Bound to the checkbox change. It does nothing while IsUnConnect() is true, and otherwise
        /// writes only when the value differs from the last written one.
        /// </summary>
        void ValueChangedCmdExecute()
        {
            if (IsUnConnect())
            {
                return;
            }
            if (this.OldValue != this.Value)
            {
                int err = SetParamUnit();
                if (err == 0)
                {
                    // OldValue moves forward only on success, so a failed write is retried on the
                    // next change.
                    this.OldValue = this.Value;
                }
            }
        }
        /// <summary>
        /// Same write-if-changed step as the command, but without the connection check.
        /// </summary>
        public void SetParam()
        {
            if (this.OldValue != this.Value)
            {
                int err = SetParamUnit();
                if (err == 0)
                {
                    this.OldValue = this.Value;
                }
            }
        }

        public Thickness Margin = new Thickness(0);
        public Thickness MarginA
        {
            get { return Margin; }
            set
            {
                Margin = value;
                OnPropertyChanged("MarginA");
            }
        }
        /// <summary>
        /// After a successful read, the loaded value becomes the baseline, so the first change
        /// command does not rewrite an unchanged value.
        /// </summary>
        public override int GetParamUnit()
        {
            int errValue = base.GetParamUnit();
            if (errValue == 0)
            {
                this.OldValue = this.Value;
            }
            return errValue;
        }
    }
    public class Boolean_SaveImage : Boolean
    {
        DelegateCommand _ClickCommand = null;
        public ICommand ClickCommand
        {
            get
            {
                // The field is never assigned, so each read of this property creates a new
                // command.
                return _ClickCommand == null ? new DelegateCommand(ClickCommandExecute) : _ClickCommand;
            }
        }
        /// <summary>
        /// Tests the connection by reading the module's "TestFtp" parameter through the server SDK.
        /// Reaching the next line counts as success; a VmException is shown as a failure with its
        /// decoded error text, and other exception types are not caught here.
        /// </summary>
        void ClickCommandExecute()
        {
            VmModule module = GetVmModule();
            if (module != null)
            {
                try
                {
                    string strTestFtp = string.Empty;
                    ServerSDKManager.serverSDKManager.mModuleManager.GetParamValue(module.ID, "TestFtp", ref strTestFtp, true);
                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_ConnectSuccess"), MessageIcons.Success);
                }
                catch (VmException error)
                {
                    string message = $"{AppLocalizationService.GetLang("Lang_ConnectFailed")}{Environment.NewLine}({AppLocalizationService.GetLang("errInfo:")}{Apps.ErrorCode.ErrorCodeInfo.GetErrorInfo(error.errorCode)})";
                    DorderixMessageBox.Show(message, MessageIcons.Error);
                }
            }
            else
            {
                // Shown when no VmModule is found for this item.
                DorderixMessageBox.Show(AppLocalizationService.GetLang("模块不存在"), MessageIcons.Error);
            }


        }

    }
}
