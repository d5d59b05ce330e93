/*
 * Manages a list of edge-inspection steps, each cloned from an XML-defined template, and keeps the
 * platform module's input IOs and stored parameter string in step with that list. A step is
 * created in two ways. From a click, DoAdd generates a hash, adds the step's inputs and records
 * "Add:hash_Name". When stored parameters are read back, ParseValue replays "hash_Name" tokens
 * through DoAdd with the saved hash, so neither inputs nor the record are re-created. Each step is
 * shown as a row of a label and a two-button item, and at most one row at a time has a detail tab
 * open. Deleting a row records "Delete:hash" and drops the inputs whose names end with that hash.
 */
using Apps.Data;
using Apps.ErrorCode;
using Apps.Localization;
using Apps.UIHelper;
using Dorderix.Xml;
using Mvvm.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Xml;
using VM.Controls;
using VM.Core;
using VM.PlatformSDKCS;
using VMControls.Interface;
using VMControls.RenderInterface;
using Apps.XmlParser;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// List node whose entries are SubData_EdgeInspGroup rows; it also exposes the nested sub-info
    /// items of every step through ISubChild so they can be found by name.
    /// </summary>
    public class AddList_EdgeInspGroup : AddList, ISubChild, IUpdateGroupItems
    {
        #region Property
        /// <summary>
        ///  列表的数据源
        /// </summary>
        public List<SubModuleInfo> AddItemTemplates;

        /// <summary>
        /// 增加的数据源，每个项里都有该成员
        /// </summary>
        public IList Operators
        {
            get
            {
                // The template list itself is returned as the IList, so the UI shows the same
                // objects that DoAdd searches by Name.
                return AddItemTemplates;
            }
        }

        /// <summary>
        /// Backing field for the selected row; the setter has side effects on every other row.
        /// </summary>
        private SubData_EdgeInspGroup _CurItem;
        public SubData_EdgeInspGroup CurItem
        {
            get
            {
                return _CurItem;
            }

            set
            {
                // Assigning the same row again does nothing, so tabs and ROI listeners are only
                // reset on a real change of selection.
                if (_CurItem != value)
                {
                    if (value == null)
                    {
                        // Clearing the selection closes the detail tab of the row that was
                        // selected; a non-null assignment instead closes the others in the loop
                        // below.
                        if (_CurItem != null)
                        {
                            CloseTab(_CurItem);
                        }
                    }
                    _CurItem = value;
                    OnPropertyChanged("CurItem");
                    // With no row selected, no algorithm root is initialised and the result view
                    // is left untouched.
                    if (_CurItem == null)
                        return;

                    // Every row except the new selection has its detail tab closed and its ROI
                    // selectors stop listening, so only the selected step reacts to ROI input. The
                    // direct cast expects every entry to be a SubData_EdgeInspGroup, as AddItem
                    // creates them.
                    foreach(SubData_EdgeInspGroup a in EnumEntrysA)
                    {
                        if (a==_CurItem as SubData_EdgeInspGroup)
                        {
                            continue;
                        }
                        CloseTab(a);
                        foreach(ROISelecter s in a.info.AlgorithmRoot.ROISelecters)
                        {
                            s.RemoveListen();
                        }
                    }
                    // The selected step's algorithm root is initialised and its item values read
                    // before the result view is asked to refresh ROI visibility.
                    _CurItem.info.AlgorithmRoot.DoIniter();
                    _CurItem.info.AlgorithmRoot.GetItemsValueUnit();

                    IModuleResultView resultView = Ioc.Get<IModuleResultView>();
                    // Without a registered IModuleResultView the selection still takes effect and
                    // only the ROI refresh is skipped.
                    if (null == resultView)
                        return;
                    resultView.SetRoiVisible();
                }
            }
        }

        /// <summary>
        /// Closes a row's detail view only if it is open. It clears both toggle buttons on the
        /// row's second entry, which AddItem makes the button item, and clears its source tab; the
        /// SourceTab setter then calls DoFinish on the old tab.
        /// </summary>
        private void CloseTab(SubData_EdgeInspGroup item)
        {
            if(item?.IsOpenDetail??false)
            {
                item.IsOpenDetail = false;
                (item.EnumEntrysA[1] as SubModuleInfoItem).Checked_Btn1 = false;
                (item.EnumEntrysA[1] as SubModuleInfoItem).Checked_Btn2 = false;
                item.SetListSource(null,0);
            }

        }

        #endregion

        #region ListTemplate实现函数
        /// <summary>
        /// 初始化函数  1
        /// </summary>
        /// <param name="node">xml配置文件中对应的结点</param>
        /// <returns></returns>
        public override BaseNode Init(XmlNode node)
        {
            // The base class reads the XML node first; the list then swaps its headers for a fixed
            // two-column set.
            base.Init(node);

            // Headers is cleared and the columns go into HeadersA, the header collection used by
            // the list.
            Headers = null;

            string h1 = "Lang_Type";
            string h2 = "Lang_ParamSetting";

            // Column widths of 50 and 200 hold the type label and the parameter-setting buttons;
            // the display names are localisation keys.
            var header1 = new HeadItem { DisplayName = h1, Width = 50 };
            header1.SetParentNode(this);

            var header2 = new HeadItem { DisplayName = h2, Width = 200 };
            header2.SetParentNode(this);

            HeadersA = new ObservableCollection<HeadItem> { header1, header2 };

            return this;
        }

        /// <summary>
        /// 当清空时候执行的函数   2
        /// </summary>
        public override void InniterBusiness()
        {
            base.InniterBusiness();
        }

        public override void OnInniterBusinessFinish()
        {
            // After the base finish, each row's open source tab is finished, and then the
            // selection is cleared. Clearing it goes through the CurItem setter, so the selected
            // row's detail view is closed too.
            base.OnInniterBusinessFinish();
            foreach (var a in EnumEntrysA)
            {
                var b = (a as SubData_EdgeInspGroup);
                if (b != null)
                {
                    if (b.SourceTab != null)
                    {
                        b.SourceTab.DoFinish();
                    }
                }
            }
            CurItem = null;
        }



        /// <summary>
        /// 添加项目：Add时触发
        /// value 是指模块名称，如画圆模块名称是ROICircleAdd
        /// </summary>
        /// <param name="value"></param>
        public override void DoAdd(string value = null, string hashCode = null, int moduleInfo = -1)
        {
            // A null hashCode marks a user-initiated add. A non-null one means the step is being
            // restored from stored parameters and must keep its saved hash.
            bool isCreate = false;

            if (hashCode == null)
            {
                isCreate = true;
            }

            #region 检查边缘数

            // The owning module is taken from the top AlgorithmTabRoot. If either the root or its
            // owner is missing, nothing is added.
            AlgorithmTabRoot root = GetTopBaseNode() as AlgorithmTabRoot;

            if (root != null)
            {
                IVmModule vmModule = root.Owner as IVmModule;
                if (vmModule != null)
                {
                    // Only the line-find group module has a cap of three steps; other module types
                    // are only limited by the 32-entry check in SubModuleInfo's click command.
                    if (vmModule.ModuleTypeName.Equals("IMVSLineFindGroupModu"))
                    {
                        int num = 3;
                        if (EnumEntrysA.Count() >= num)
                        {
                            DorderixMessageBox.Show(AppLocalizationService.GetLang("添加") + AppLocalizationService.GetLang("超限") + ":" + num);
                            return;
                            
                        }
                    }
                    #region 添加
                    if (AddItemTemplates != null)
                    {
                        // The template is matched by its Name. An unknown name, or no template
                        // list at all, silently adds nothing.
                        SubModuleInfo template = AddItemTemplates.FirstOrDefault(p => p.Name == value);
                        if (template != null)
                        {
                            // Each step works on its own clone, so renaming parameters or setting
                            // owners never changes the shared template.
                            SubModuleInfo instance = template.Clone<SubModuleInfo>();
                            if (instance != null)
                            {
                                // Restored steps keep their stored hash; new ones get an
                                // 8-character code. The hash becomes the suffix on every input and
                                // item name of this step.
                                instance.HashCode = hashCode ?? GenerateUniqueText();
                                instance.SetParentNode(vmModule);
                                if (instance.ModuleParamRoot != null)
                                {
                                    // The owner must be set before AddIo runs, because AddIo takes
                                    // the module from ModuleParamRoot.Owner.
                                    instance.ModuleParamRoot.Owner = vmModule;
                                }

                                // Only new steps register inputs and record "Add:hash_Name".
                                // Restored steps rely on ParseValue's later LoadModuleRelateIO
                                // call.
                                if (isCreate)
                                {
                                    AddIo(instance);
                                    SetParamUnit("Add:" + instance.HashCode + "_" + instance.Name);
                                }

                                // The step's algorithm root is linked to the module, its parameter
                                // config, the image view and the top root. ChangeItemNames then
                                // tags every item with "_" + hash, so two steps from the same
                                // template do not clash.
                                if (instance.AlgorithmRoot != null)
                                {
                                    instance.AlgorithmRoot.Owner = vmModule;
                                    instance.AlgorithmRoot.UserStringData = vmModule.Params as Apps.Interface.IParamsConfig;
                                    instance.AlgorithmRoot.ImageViewObject = root.ImageViewObject;
                                    instance.AlgorithmRoot.HashCode = instance.HashCode;
                                    instance.AlgorithmRoot.Root = root;
                                    instance.AlgorithmRoot.ChangeItemNames(instance.HashCode);
                                }

                                AddItem(instance);
                            }
                        }
                    }
                    #endregion
                }
            }


            #endregion





        }
        /// <summary>
        /// 用于参数变化时
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="dicName"></param>
        public void UpdateIo(string moduleName,Dictionary<string,string> dicName)
        {
            // Each guard returns quietly, leaving the module's inputs unchanged, when the template
            // or its "Input" category is missing.
            if (AddItemTemplates == null)
                return;
            SubModuleInfo template = AddItemTemplates.FirstOrDefault(p => p.Name == moduleName);
            if (template == null)
                return;
            SubParamRoot instance = template.ModuleParamRoot;
            if (instance == null)
                return;
            Apps.XmlParser.Category category = instance.GetParamCategoryByName("Input");
            if (category == null)
                return;

            // Rebuilds inputs after a parameter change. dicName maps an old input base name to the
            // name of the template combination that should replace it.
            VmModule vmModule = Operation as VmModule;
            Dictionary<VM.Core.VmIO, Combination> NewInputs = new Dictionary<VM.Core.VmIO, Combination>();

            foreach (VmIO io in vmModule.Inputs)
            {
                string sName = io.Name;
                // Only names with exactly one underscore are considered. The first character of
                // the left part and the last character of the right part are dropped. For
                // "%Width_AB12CD34%", preName is "Width" and subName is "AB12CD34".
                string[] arrays = sName.Split('_');
                if (arrays.Length == 2)
                {
                    string tPre = arrays[0];
                    string tSub = arrays[1];
                    if (tPre.Length > 1 && tSub.Length > 1)
                    {
                        // subName is the old step's hash code, so the renamed copy of the template
                        // combination gets the same suffix the existing input already carries.
                        string preName = tPre.Substring(1, tPre.Length - 1);
                        string subName = tSub.Substring(0, tSub.Length - 1);
                        if (dicName.Keys.Contains(preName))
                        {
                            string newName = dicName[preName];
                            // The template is cloned again for each matching input, so one rename
                            // never carries into the next replacement.
                            var copyCategory = template.Clone<SubModuleInfo>()?.ModuleParamRoot?.GetParamCategoryByName("Input");
                            var combination = copyCategory?.ItemsA?.OfType<Combination>()?.FirstOrDefault(p=>p.Name==newName);
                            if (combination != null)
                            {
                                ChangeParamName(combination, subName);
                                // Replacements are gathered first and applied after the loop, so
                                // vmModule.Inputs is not changed while it is being enumerated.
                                NewInputs.Add(io, combination);
                            }
                        }
                    }
                }

            }
            foreach (var key in NewInputs.Keys)
            {
                // Each old IO is removed before its renamed combination is added back as a new
                // input.
                vmModule.RemoveIo("Input", key);
                VmModuleExtern.AddIO(vmModule, NewInputs[key], vmModule, vmModule.Inputs);
            }

        }

        /// <summary>
        /// Registers every item of a new step's "Input" category as a module input, after suffixing
        /// its name with the step hash.
        /// </summary>
        private void AddIo(SubModuleInfo newNode)
        {
            SubParamRoot instance = newNode.ModuleParamRoot;
            if (instance == null)
                return;
            Apps.XmlParser.Category category = instance.GetParamCategoryByName("Input");
            if (category == null)
                return;

            // The module comes from the owner DoAdd set just before this call.
            VmModule vmModule = instance.Owner as VmModule;

            foreach (var comObj in category.ItemsA)
            {
                ChangeParamName(comObj, newNode.HashCode);
                VM.Core.DynamicVmIO dynamicVmIO = VmModuleExtern.AddIO(vmModule, comObj, vmModule, vmModule.Inputs);
            }
        }
        /// <summary>
        /// Appends "_" + hash to a Combination and, recursively, to each of its Filters; any other
        /// object is left as is. With hash "AB12CD34", "Width" becomes "Width_AB12CD34".
        /// </summary>
        private void ChangeParamName(object obj, string hashCode)
        {
            Combination combination;
            if ((combination = obj as Combination) != null)
            {
                combination.Name = combination.Name + "_" + hashCode;
                foreach (object comObj in combination.Filters)
                {
                    ChangeParamName(comObj, hashCode);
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
        /// Removes the step's inputs by name suffix. Input names end in hash + "%", so the match
        /// uses EndsWith(hashCode + "%"), and matches are copied to a list before removal.
        /// </summary>
        internal void DeleteIo(string hashCode)
        {
            var root = GetTopBaseNode() as AlgorithmTabRoot;

            VmModule vm = root.Owner as VmModule;

            var vmIos = vm.Inputs.Where(p => p.Name.EndsWith(hashCode+"%")).ToList();
            foreach (var item in vmIos)
            {
                vm.RemoveIo("Input", item);
                
            }
        }


        /// <summary>
        /// Builds one row for a step: a label entry at index 0 and a button entry at index 1.
        /// CloseTab and DoClick rely on that index order.
        /// </summary>
        private void AddItem(SubModuleInfo node)
        {          
            SubModuleInfoItem item1 = new SubModuleInfoItem()
            { DisplayType = "Lable_EdgeInspGroup" };

            SubModuleInfoItem item2 = new SubModuleInfoItem()
            { DisplayType = "ButtonCommand_EdgeInspGroup" };


            SubData_EdgeInspGroup newNode = new SubData_EdgeInspGroup()
            {                
                info = node,
                EnumEntrysA = new ObservableCollection<object>
                {
                    item1,
                    item2
                }
            };


            // Parents are set so that each SubModuleInfoItem can reach its row and the row can
            // reach this list through GetParentNode.
            item1.SetParentNode(newNode);
            item2.SetParentNode(newNode);

            newNode.SetParentNode(this);
         
            EnumEntrysA.Add(newNode);

        }

        /// <summary>
        /// 获取ParamTab 数据  3
        /// 双击模块时会执行
        /// </summary>
        /// <returns></returns>
        private bool isInit = false;
        /// <summary>
        /// isInit makes the stored string be parsed only once per load. SetItemsNull resets it, so
        /// the next call rebuilds the rows from the module again.
        /// </summary>
        public override int GetParamUnit()
        {
            try
            {
                // 该步必须进行，否则读取参数一次之后，执行后续操作时，统一处理参数会把参数删除
                if (!isInit)
                {
                    IUserStringData dataUnit = this.GetModuleTagInfo();
                    // The stored value is read from the module's tag data under this node's
                    // ComName key.
                    Value = dataUnit[ComName];
                    Apps.Log.LogHelper.objLog.Info("ComName：" + ComName + " Value--" + Value);
                    ParseValue();
                    isInit = true;
                }


                return 0;
            }
            catch (Exception ex)
            {
                // Any failure while reading or parsing is logged and reported as -1; isInit stays
                // false, so the next call tries again.
                Apps.Log.LogHelper.Error($"获取参数：{ComName}失败：{ex.Message}");
                return -1;
            }
        }

        /// <summary>
        /// 解析从C++平台获取的参数并赋值
        /// </summary>
        private void ParseValue()
        {

            // An empty or missing value leaves the list empty.
            if (string.IsNullOrEmpty(Value))
                return;
            // Tokens are separated by spaces and each one is "hash_Name". For "AB12CD34_EdgeFind",
            // DoAdd runs with Name "EdgeFind" and the saved hash. Tokens that do not split into
            // exactly two parts, such as a name that contains an underscore, are skipped.
            string[] a = Value.Split(' ');
            foreach (var item in a)
            {
                string[] b = item.Split('_');
                if (b.Length != 2)
                    continue;
                string hashCode = b[0];
                string Name = b[1];
                DoAdd(Name, hashCode, -1);

            }
            // After all steps are rebuilt, the module reloads its related IO once, since restored
            // steps did not add their own inputs.
            AlgorithmTabRoot root = GetTopBaseNode() as AlgorithmTabRoot;

            if (root != null)
            {
                var m = root.Owner as VmModule;
                m.LoadModuleRelateIO();
            }


        }
        
        /// <summary>
        /// 生成参数字符串并保存到C++平台  4
        /// </summary>
        /// <returns></returns>
        public int SetParamUnit(string val)
        {
            try
            {
                // Writes val as UTF-8 bytes under ComName. Callers use it for incremental records
                // such as "Add:hash_Name" and "Delete:hash".
                Apps.Log.LogHelper.objLog.Info("ComName：" + ComName + " value--" + val);
                IUserBytesData dataUnit = this.GetModuleTagInfo();
                dataUnit[ComName] = Encoding.UTF8.GetBytes(val);

                return 0;
            }
            catch (VmException ex)
            {
                // A platform error code is mapped to a localised message, shown, logged, and the
                // node is marked ErrorUpload.
                MyItemState = ItemState.ErrorUpload;
                string a = ErrorCodeInfo.GetErrorInfo(ex.errorCode);
                string c = AppLocalizationService.GetLang(a);
                DorderixMessageBox.Show(c, MessageIcons.Error, false);
                Apps.Log.LogHelper.Error($"设置参数：" + ComName + "失败：" + c);

                return -1;
            }
            catch (Exception ex)
            {
                MyItemState = ItemState.ErrorUpload;
                int b = 0;
                // For other exceptions, the message is read as a hex error code ("1A" gives 26);
                // if it does not parse, code 0 is looked up.
                try { b = Convert.ToInt32(ex.Message, 16); } catch { }
                string a = ErrorCodeInfo.GetErrorInfo(b);
                string c = AppLocalizationService.GetLang(a);
                DorderixMessageBox.Show(c, MessageIcons.Error, false);
                Apps.Log.LogHelper.Error($"设置参数：" + ComName + "失败：" + ex.Message + c);

                return -1;
            }
        }
        #endregion
        /// <summary>
        /// Builds an id from a fresh GUID. Character i comes from bytes i and num + i; with the
        /// default 8 that is bytes 0–7 paired with 8–15. For example, bytes 10 and 30 sum to 40,
        /// and 40 % 35 = 5 picks '5'.
        /// </summary>
        public static string GenerateUniqueText(int num = 8)
        {
            string res = string.Empty;
            char[] allChar = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
            char[] _id = new char[num];
            Guid guid = Guid.NewGuid();
            byte[] array = guid.ToByteArray();
            for (int i = 0; i < num; i++)
            {
                _id[i] = allChar[(array[i] + array[num + i]) % 35];
            }
            foreach (char a in _id)
            {
                res += a;
            }
            return res;
        }


        /// <summary>
        /// Clears the rows and resets isInit, so the following GetParamUnit parses the stored value
        /// again.
        /// </summary>
        void IUpdateGroupItems.SetItemsNull()
        {
            isInit = false;
            SetEnumEntrysNull();
        }



        public IList<object> SubChildren
        {
            get
            {
                // Walks every row's algorithm tabs and their collections. ISubInfo items are added
                // directly, and ISubChild items add their own ISubInfo children, giving a flat
                // list two levels deep.
                var childList = new List<object>();
                EnumEntrysA.
                    SelectMany(p => (p as SubData_EdgeInspGroup).info.AlgorithmItems.Tabs).
                    SelectMany(q => (q as Tab).Collection).
                    Where(k => k is ISubChild || k is ISubInfo).
                    ToList().
                    ForEach(o =>
                    {
                        if (o is ISubInfo)
                        {
                            childList.Add(o as ISubInfo);
                        }
                        else if (o is ISubChild)
                        {
                            (o as ISubChild).SubChildren.Where(p => p is ISubInfo).ToList().ForEach(y => { childList.Add(y as ISubInfo); });
                        }


                    });
                return childList;
            }
        }

        public NameValueItem GetChildByName(string name)
        {
            // Returns the first NameValueItem with that Name among SubChildren, or null;
            // SubChildren is rebuilt on each call.
            return SubChildren.OfType<NameValueItem>().FirstOrDefault(p => p.Name == name);
        }

        public string CurrentParamName => "";
    }

    public class SubData_EdgeInspGroup : SubData
    {
        /// <summary>
        /// The cloned step this row shows; its HashCode identifies the step in stored records and
        /// input names.
        /// </summary>
        public SubModuleInfo info { get; set; }

        private bool _IsOpenDetail;
        /// <summary>
        /// True while one of the row's two buttons has its detail tab open; DoClick and CloseTab
        /// keep it in line with the button state.
        /// </summary>
        public bool IsOpenDetail
        {
            get => _IsOpenDetail;
            set
            {
                if(_IsOpenDetail!=value)
                {
                    _IsOpenDetail = value;
                    OnPropertyChanged("IsOpenDetail");
                }
            }
        }

        private  Tab _SourceTab;
        public Tab SourceTab
        {
            get => _SourceTab;
            set
            {
                // A new tab is initialised and its values loaded before it is stored. Clearing to
                // null finishes the previous tab, while replacing one tab with another does not
                // call DoFinish on the old one.
                if(_SourceTab!=value)
                {
                    if(value!=null)
                    {
                        value.DoIniter();
                        value.GetItemsValueUnit();
                    }
                    else
                    {
                        if (_SourceTab != null)
                        {
                            _SourceTab.DoFinish();
                        }
                    }
                    _SourceTab = value;
                    OnPropertyChanged("SourceTab");
                }
            }
        }

        protected override void DeleteCommandCmdExecute()
        {
            // After the base delete, each ROI selector stops listening and its image view's ROI
            // list is emptied, so the removed step leaves no shapes on screen.
            base.DeleteCommandCmdExecute();
            AddList_EdgeInspGroup p = GetParentNode() as AddList_EdgeInspGroup;

            foreach (ROISelecter a in info.AlgorithmRoot.ROISelecters)
            {

                a.RemoveListen();
                a.ImageView.ROIList.Clear();
            }
            // The inputs are dropped only if the "Delete:hash" record was stored; on failure they
            // stay in place.
            int b = p.SetParamUnit("Delete:" + info.HashCode);
            if (b == 0)
            {
                p.DeleteIo(info.HashCode);
            }
        }
        /// <summary>
        /// Null clears the tab. A step without tabs leaves the current tab unchanged. An index past
        /// the end clears it: with two tabs, index 1 picks Tabs[1] and index 2 gives null.
        /// </summary>
        public void SetListSource(SubModuleInfo source,int index)
        {
            if(source==null)
            {
                SourceTab = null;
                return;
            }

            if (source.AlgorithmItems == null || source.AlgorithmItems.Tabs == null)
                return;
            if(source.AlgorithmItems.Tabs.Count>index)
            {
                SourceTab = source.AlgorithmItems.Tabs[index] as Tab;
            }
            else
            {
                SourceTab = null;
            }
        }
    }
    public class SubModuleInfoItem : NameValueItem
    {
        /// <summary>
        /// Reads the step through the parent row; it is null until SetParentNode has been called.
        /// </summary>
        public SubModuleInfo info
        {
            get
            {
                SubData_EdgeInspGroup a = GetParentNode() as SubData_EdgeInspGroup;
                if (a != null)
                {
                    return a.info;
                }
                else return null;
            }
        }

        private string _DisplayType;
        /// <summary>
        /// The template key chosen for this entry; it is set once in AddItem and raises no change
        /// notification.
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

        /// <summary>
        /// The label shows the step's TypeNameA. The setter ignores its value and only raises the
        /// notification, so bindings read the getter again.
        /// </summary>
        public override string DisplayNameA
        {
            get
            {
                if (info != null)
                {
                    return info.TypeNameA;
                }
                else return null;
            }
            set
            {
                OnPropertyChanged("DisplayNameA");
            }
        }


        /// <summary>
        /// Caption of the first button: the name of tab 0, or null when the step has no tabs.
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
                            var tab0 = info.AlgorithmRoot.Tabs[0] as Tab;
                            if(tab0 != null)
                            {
                                return tab0.NameA;
                            }
                        }
                    }
                }
                return null;
            }
            
        }
        /// <summary>
        /// Caption of the second button: the name of tab 1, or null when there are fewer than two
        /// tabs.
        /// </summary>
        public string DisplayNameA_Btn2
        {
            get
            {
                if (info != null)
                {
                    if (info.AlgorithmRoot != null)
                    {
                        if (info.AlgorithmRoot.Tabs.Count > 1)
                        {
                            var tab0 = info.AlgorithmRoot.Tabs[1] as Tab;
                            if(tab0 != null)
                            {
                                return tab0.NameA;
                            }
                        }
                    }
                }
                return null;
            }
        }

        private bool _Checked_Btn1;
        public bool Checked_Btn1
        {
            get => _Checked_Btn1; 
            set
            {
                if (_Checked_Btn1 != value)
                {
                    _Checked_Btn1 = value;
                    OnPropertyChanged("Checked_Btn1");
                }
            }
        }

        private bool _Checked_Btn2;
        public bool Checked_Btn2
        {
            get => _Checked_Btn2;
            set
            {
                if (_Checked_Btn2 != value)
                {
                    _Checked_Btn2 = value;
                    OnPropertyChanged("Checked_Btn2");
                }
            }
        }

        private DelegateCommand<object> _ClickCommand_1 = null;

        /// <summary>
        /// obj is the button's toggle state, and anything other than a bool is ignored. Checking
        /// opens tab index of the step and unchecking clears it.
        /// </summary>
        private void DoClick(object obj, SubModuleInfo source,int index)
        {
            if(obj is bool)
            {
                SubData_EdgeInspGroup d = GetParentNode() as SubData_EdgeInspGroup;
                if (d != null)
                {
                    d.IsOpenDetail = (bool)obj;
                    if(d.IsOpenDetail)
                    {
                        // Before opening, every other row with an open detail view is closed and
                        // its buttons cleared, so one detail tab is open across the list. Any
                        // exception in that loop is swallowed and the tab still opens.
                        var root = GetParentNode<AddList_EdgeInspGroup>();
                        try
                        {
                            foreach (SubData_EdgeInspGroup c in root.EnumEntrysA)
                            {
                                if (c == d)
                                {
                                    continue;
                                }
                                if (c.IsOpenDetail)
                                {
                                    c.IsOpenDetail = false;
                                    (c.EnumEntrysA[1] as SubModuleInfoItem).Checked_Btn1 = false;
                                    (c.EnumEntrysA[1] as SubModuleInfoItem).Checked_Btn2 = false;
                                    c.SetListSource(null, index);
                                }
                            }
                        }
                        catch { }

                        d.SetListSource(source, index);
                    }
                    else
                    {
                        d.SetListSource(null, index);
                    }

                }
            }

        }

        /// <summary>
        /// Command for the first button; it is created on first access and opens tab 0.
        /// </summary>
        public ICommand ClickCommand_1
        {
            get
            {
                if (_ClickCommand_1 == null)
                    _ClickCommand_1 = new DelegateCommand<object>(ClickCommandCmdExecute_1);
                return _ClickCommand_1;
            }
        }
        private void ClickCommandCmdExecute_1(object obj)
        {
            DoClick(obj, info,0);
        }

        private DelegateCommand<object> _ClickCommand_2 = null;
        /// <summary>
        /// Command for the second button; it is created on first access and opens tab 1.
        /// </summary>
        public ICommand ClickCommand_2
        {
            get
            {
                if (_ClickCommand_2 == null)
                    _ClickCommand_2 = new DelegateCommand<object>(ClickCommandCmdExecute_2);
                return _ClickCommand_2;
            }
        }
        private void ClickCommandCmdExecute_2(object obj)
        {
            DoClick(obj, info,1);
        }

        /// <summary>
        /// This button entry has no parameter of its own, so reading and writing always succeed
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
    /// One inspection step defined in XML. It serves as a clickable template in the add list and,
    /// once cloned, as a live step carrying its own hash.
    /// </summary>
    public class SubModuleInfo : NameValueItem
    {
        #region Property
        /// <summary>
        /// 检测算法Name,没有名字的图标，要靠Name去获取
        /// </summary>
        [XmlMarkAttribute(true)]
        public string Name;

        /// <summary>
        /// 中文显示的名字
        /// </summary>
        public string TypeName;

        /// <summary>
        /// 英文显示的名字
        /// </summary>
        public string ItemName;

        /// <summary>
        /// 步骤的几个页面
        /// </summary>
        public SubAlgorithmTabRoot AlgorithmRoot;

        /// <summary>
        /// 步骤的几个参数显示
        /// </summary>
        public SubParamRoot ModuleParamRoot;

        /// <summary>
        /// 模块是否有下标
        /// </summary>
        public bool IsHasIndex { get; set; } = false;

        #endregion
        #region Method

        /// <summary>
        /// All fields are filled by the base XML initialisation; nothing extra happens here.
        /// </summary>
        public override BaseNode Init(XmlNode node)
        {
            base.Init(node);
            return this;
        }
        #endregion
        #region NProperty
        /// <summary>
        /// 检测项 英文
        /// </summary>
        public string NameA { get { return Name; } }

        /// <summary>
        /// 项目 类型 中文
        /// </summary>
        public string TypeNameA
        {
            get
            {
                // Indexed steps are shown as "%" + localised TypeName + IndexA + "%". A type that
                // localises to "Edge" with IndexA "2" gives "%Edge2%". Steps without an index
                // return TypeName untranslated.
                if (IsHasIndex)
                {
                    return "%" + AppLocalizationService.GetLang(TypeName) + IndexA + "%";
                }
                else
                {
                    return TypeName;
                }
            }
        }

        /// <summary>
        /// 项目 类型 英文
        /// </summary>
        public string ItemNameA { get { return AppLocalizationService.GetLang(ItemName); } }

        /// <summary>
        /// 获取AlgorithmItems
        /// </summary>
        public SubAlgorithmTabRoot AlgorithmItems { get { return AlgorithmRoot; } }

        /// <summary>
        /// 获取ModuleParams
        /// </summary>
        public SubParamRoot ModuleParams { get { return ModuleParamRoot; } }

        #endregion
        #region 其他
        /// <summary>
        /// 下拉框下标
        /// </summary>
        public string IndexA { get; set; }

        /// <summary>
        /// 唯一标识
        /// </summary>

        public string HashCode { get; set; }



        #endregion

        #region 点击事件
        private DelegateCommand<object> _ClickCommand = null;
        public ICommand ClickCommand
        {
            get
            {
                if (_ClickCommand == null)
                    _ClickCommand = new DelegateCommand<object>(ClickCommandCmdExecute);
                return _ClickCommand;
            }
        }

        /// <summary>
        /// Clicking a template passes its name to the parent AddList's DoAdd without a hash, so a
        /// new step is created. The parent must be an AddList and the argument a string.
        /// </summary>
        private void ClickCommandCmdExecute(object obj)
        {            
            var Node = GetParentNode();
            AddList con = Node as AddList;
            if (con != null && obj is string)
            {
                // A list with 32 or more entries refuses the add and shows the limit.
                int num = 32;
                if (con.EnumEntrysA.Count >= num)
                {
                    DorderixMessageBox.Show(AppLocalizationService.GetLang("最多添加") + ":" + num);
                    return;

                }
                con.DoAdd(obj as string);


            }
        }
        #endregion


    }


    /// <summary>
    /// 算法步骤
    /// </summary>
    public class SubAlgorithmTabRoot : AlgorithmTabRoot
    {
        /// <summary>
        /// The top algorithm root of the owning module, set in DoAdd.
        /// </summary>
        public AlgorithmTabRoot Root { get; set; }

        public string HashCode { get; set; }

        /// <summary>
        /// Sets ComTailName to "_" + hash on every NameValueItem in every tab's nodes; hash
        /// "AB12CD34" gives "_AB12CD34". Non-tab entries and non-item nodes are skipped.
        /// </summary>
        public void ChangeItemNames(string hashCode)
        {
            foreach(var n in Tabs)
            {
                Tab t = n as Tab;
                if (t != null)
                {
                    foreach(var a in t.AllNodes())
                    {
                        NameValueItem i = a as NameValueItem;
                        if (i != null)
                        {
                            i.ComTailName = "_" + hashCode;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 算法参数
    /// </summary>
    public class SubParamRoot : ParamRoot
    {

    }
}
