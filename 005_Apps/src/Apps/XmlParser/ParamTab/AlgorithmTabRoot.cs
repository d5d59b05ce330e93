/*
 * Parses an algorithm parameter-page XML into a tree of tabs and bottom buttons and acts as the
 * root through which the rest of the editor reads, searches and updates those parameters.
 * Construction or Load parses the XML; Init then clears the parent link and, while the static
 * NeedNotifyLoaded flag is set, raises XmlLoaded and calls OnXmlLoaded, which forwards the loaded
 * step to every tab and bottom command. Before each run DoIniter is called, and DoFinish
 * afterwards; name lookups walk the tabs first and then the bottom buttons. The IUpdateItemRoot
 * members walk every subscription item (ISubInfo, including those nested under ISubChild) to
 * clear, copy, rebind or list run-parameter subscriptions. For each subscribed value they register
 * a binding on a VmModule's ParamSubManager as a constant, an external input, or an IO with an
 * optional array index.
 */
using Apps.Data;
using Apps.Interface;
using Apps.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using VM.Controls;
using VM.Core;
using VM.PlatformSDKCS;
using VM.Utility;
using VMControls.Interface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// Tabs holds Tab objects and the bottom collections hold buttons. Most members cast each
    /// element of Tabs to Tab, so any other element type makes them throw.
    /// </summary>
    public class AlgorithmTabRoot : Dorderix.Xml.BaseNode, INotifyPropertyChanged, IOwner, IRoot, IUpdateItemRoot, IGetNode, IDisposable
    {
        public float ENCustomTabWidth = 0;
        public float ENCustomTabHeight = 0;
        public float ZHCustomTabWidth = 0;
        public float ZHCustomTabHeight = 0;
        private float configWindowWidth = 0;
        private float configWindowHeight = 0;
        private bool configMaxButtonVisibility = false;

        /// <summary>
        /// Filled by XML parsing. OnXmlLoaded, DoIniter, DoFinish, the name lookups and all the
        /// subscription walks read from it.
        /// </summary>
        public ObservableCollection<object> Tabs;
        private ObservableCollection<object> VisibleTabs;
        public ObservableCollection<object> BottomExcuteButtons;
        public ObservableCollection<object> BottomExcuteButtonsLeft;
        /// <summary>
        /// Upper limit on the length of a subscription text. A 65-character value is rejected with
        /// an error box before any binding is tried, and a 64-character one passes.
        /// </summary>
        private const int filterStrLen = 64;
        #region 属性

        private object _owner;

        /// <summary>
        /// 所属模块
        /// </summary>
        public object Owner
        {
            get { return _owner; }
            set
            {
                // Only a change of reference counts. Owner_Set is raised before the two
                // PropertyChanged notifications, so its handlers already see the new owner.
                if (_owner != value)
                {
                    _owner = value;
                    if (Owner_Set != null)
                        Owner_Set(this, new EventArgs());
                    OnPropertyChanged("Owner");
                    OnPropertyChanged("OwnerType");
                }
            }
        }

        public bool CustomMaxButtonVisibility = false;
        public bool CustomMinButtonVisibility = false;
        public bool CustomShowInTaskbar = false;
        public float CustomTabWidth = 380;
        public float CustomTabCHWidth = 380;
        public float CustomTabENWidth = 460;
        public float CustomTabHeight = 420;
        public bool IsFullScreen = true;

        public float ConfigWindowWidth
        {
            get
            {
                // Always returns CustomTabWidth and copies it into the backing field first. A
                // value written through the setter is replaced on the next read, so the setter
                // mostly serves to raise the change notification.
                configWindowWidth = CustomTabWidth;
                return configWindowWidth;
            }
            set
            {
                if (configWindowWidth != value)
                {
                    configWindowWidth = value;
                    OnPropertyChanged("ConfigWindowWidth");
                }
            }
        }

        public float ConfigWindowHeight
        {
            get
            {
                // Same pattern as ConfigWindowWidth: the getter always reflects CustomTabHeight,
                // and the setter mainly raises ConfigWindowHeight.
                configWindowHeight = CustomTabHeight;
                return configWindowHeight;
            }
            set
            {
                if (configWindowHeight != value)
                {
                    configWindowHeight = value;
                    OnPropertyChanged("ConfigWindowHeight");
                }
            }
        }

        public bool ConfigMaxButtonVisibility
        {
            get
            {
                // Always reports CustomMaxButtonVisibility, overwriting whatever the setter
                // stored.
                configMaxButtonVisibility = CustomMaxButtonVisibility;
                return configMaxButtonVisibility;
            }
            set
            {
                if (configMaxButtonVisibility != value)
                {
                    configMaxButtonVisibility = value;
                    OnPropertyChanged("ConfigMaxButtonVisibility");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes a snapshot of the handler in a null check, so no notification is sent when nobody
        /// has subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(string proName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(proName));
            }
        }

        /// <summary>
        /// 本算法修改或运行时，依赖的图片显示窗体参数
        /// </summary>
        public VMControls.RenderInterface.IImageViewBox ImageViewObject
        {
            get;
            set;
        }
        /// <summary>
        /// 本算法相关参数数据类型，当运行光源算法时会用到
        /// </summary>
        public IParamsConfig UserStringData { get; set; }

        #endregion


        #region 私有方法
        /// <summary>
        /// 解析Xml节点
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override Dorderix.Xml.BaseNode Init(System.Xml.XmlNode node)
        {
            // The default namespace is a static value shared by every BaseNode. It is switched to
            // this parser's namespace only for the base parse and then given back its previous
            // value, so other parsers keep their own.
            var defaultnamespace = Dorderix.Xml.BaseNode.defaultNameSpace;
            Dorderix.Xml.BaseNode.defaultNameSpace = "Apps.XmlParser.ParamTab";
            base.Init(node);
            Dorderix.Xml.BaseNode.defaultNameSpace = defaultnamespace;

            SetParentNode(null);

            // NeedNotifyLoaded is static, so clearing it turns off the loaded notifications for
            // every root parsed afterwards, not just this one. XmlLoaded subscribers run before
            // the tabs and buttons get their own loaded step.
            if (NeedNotifyLoaded)
            {
                if (XmlLoaded != null)
                    XmlLoaded(this, new EventArgs());
                OnXmlLoaded();
            }
            return this;
        }

        /// <summary>
        ///  加载
        /// </summary>
        /// <param name="fileData"></param>
        internal void Load(byte[] fileData)
        {
            // Parses from an in-memory buffer instead of a path, with the second loadXml argument
            // set to false where the path constructor passes true.
            loadXml(fileData, false);
        }

        /// <summary>
        /// 是否是初始化阶段
        /// </summary>
        public bool IsOnInit
        {
            get;
            set;

        }
        public void OnXmlLoaded()
        {
            // IsOnInit stays true for the whole loaded pass, so code the tabs and buttons call
            // into can tell the loaded pass apart from user edits.
            IsOnInit = true;
            if (Tabs != null)
            {
                // Tabs are processed first, then the right-hand bottom buttons, then the left-hand
                // ones. Buttons that are not BottomCommand are skipped without error.
                foreach (Tab tab in Tabs)
                {
                    tab.OnXmlLoaded();
                }
            }

            if (BottomExcuteButtons != null)
            {
                foreach (var btn in BottomExcuteButtons)
                {
                    (btn as BottomCommand)?.XmlLoadedTask();
                }
            }
            if (BottomExcuteButtonsLeft != null)
            {
                foreach (var btn in BottomExcuteButtonsLeft)
                {
                    (btn as BottomCommand)?.XmlLoadedTask();
                }
            }
            IsOnInit = false;
        }
        #endregion

        /// <summary>
        /// 算法相关的图像ROI选择窗体列表，用来处理多个实时图片窗体互斥, list里第一个为对象实体
        /// </summary>
        public List<ROISelecter> ROISelecters
        {
            get;
            set;
        } = new List<ROISelecter>();


        #region 高级算法业务数据存储字段，为了方便调用
        // <!-- 算法业务数据的存储容器 -->
        private Dictionary<string, object> InOutPutObjectData = new Dictionary<string, object>();

        #endregion

        #region 常规方法
        public AlgorithmTabRoot() { }

        /// <summary>
        /// Derives the XML path from userStringData.XmlPath and the owner from its IParent.Parent,
        /// when it implements IParent. A null userStringData gives a null path, so nothing is
        /// loaded and the root stays empty.
        /// </summary>
        public AlgorithmTabRoot(IParamsConfig userStringData) : this(userStringData?.XmlPath, (userStringData as VMControls.Interface.IParent)?.Parent, userStringData) { }


        public AlgorithmTabRoot(string path, object owner, IParamsConfig userStringData)
        {
            // UserStringData and Owner are assigned before parsing, so they are already in place
            // while the XML is read and the loaded notifications fire.
            UserStringData = userStringData;
            Owner = owner;
            try
            {
                // An empty or null path skips loading entirely. Any exception thrown while loading
                // is caught here, so a failed load does not escape the constructor.
                if (!string.IsNullOrEmpty(path))
                {
                    loadXml(path, true);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 获得原始输入图片数据源
        /// </summary>
        /// <param name="paramName">获得文件的DisplayName</param>
        /// <param name="obj">设置信息值</param>
        /// <returns></returns>
        public object GetInOutputByName(string paramName, object obj = null)
        {

            // Works as get-or-add. A new key is stored only when obj is non-null, and an existing
            // key keeps its first value. For example, ("Img", a) stores a, then ("Img", b) still
            // returns a, and ("Other") with no obj returns null and stores nothing.
            if (!InOutPutObjectData.ContainsKey(paramName))
            {
                if (obj == null)
                {
                    return null;
                }
                InOutPutObjectData.Add(paramName, obj);
            }
            return InOutPutObjectData[paramName];
        }


        #endregion

        public event EventHandler Owner_Set;

        /// <summary>
        /// Xml文件加载完成事件
        /// </summary>
        public event EventHandler XmlLoaded;

        
        /// <summary>
        /// 所属算法模块类型
        /// </summary>
        public string OwnerTypeName
        {
            // Null when Owner is not an IVmModule.
            get { return (Owner as IVmModule)?.ModuleTypeName; }
        }

        /// <summary>
        /// Wraps the public Tabs field so bindings get a notification when the whole collection is
        /// replaced. Changes made straight to the field raise nothing.
        /// </summary>
        public ObservableCollection<object> TabsA
        {
            get { return Tabs; }
            set
            {
                if (Tabs != value)
                {
                    Tabs = value;
                    OnPropertyChanged("TabsA");
                }
            }
        }

        public ObservableCollection<object> VisibleTabsA
        {
            get
            {
                // Built once, on first read, from the tabs whose IsVisible is true, and cached.
                // Later changes to Tabs or to a tab's visibility are not seen until a new
                // collection is assigned through the setter. When Tabs is null, an empty
                // collection is cached.
                if (VisibleTabs == null)
                {
                    VisibleTabs = new ObservableCollection<object>();
                    if (Tabs == null)
                        return VisibleTabs;
                    foreach (Tab tab in Tabs)
                    {
                        if (tab.IsVisible)
                            VisibleTabs.Add(tab);
                    }
                }
                return VisibleTabs;
            }
            set
            {
                VisibleTabs = value;
                OnPropertyChanged("VisibleTabsA");
            }
        }



        public ObservableCollection<object> BottomExcuteButtonsA
        {
            get { return BottomExcuteButtons; }
            set
            {
                if (BottomExcuteButtons != value)
                {
                    BottomExcuteButtons = value;
                    OnPropertyChanged("BottomExcuteButtonsA");
                }
            }
        }

        public ObservableCollection<object> BottomExcuteButtonsLeftA
        {
            get { return BottomExcuteButtonsLeft; }
            set
            {
                if (BottomExcuteButtonsLeft != value)
                {
                    BottomExcuteButtonsLeft = value;
                    OnPropertyChanged("BottomExcuteButtonsLeftA");
                }
            }
        }


        #region 初始化Load時執行
        /// <summary>
        /// Stops at the first tab that reports false and returns false without visiting the rest.
        /// It returns true when there are no tabs.
        /// </summary>
        public bool InitItemsValueUnit()
        {
            if (Tabs != null)
            {
                foreach (Tab tab in Tabs)
                {
                    if (!tab.InitItemsValueUnit())
                        return false;
                }
            }
            return true;
        }

        #endregion

        #region 编辑界面鼠标Up执行

        /// <summary>
        /// 获取框架的所有数据
        /// </summary>
        /// <returns></returns>
        public bool GetItemsAllValueUnit()
        {
            // 特殊模块需要提前获取
            if (!(Owner is IVmModuleSet))
                (Owner as IParamsOperator)?.GetParamsForConfig();
            // Owners that are not IVmModuleSet first pull their parameters for configuration, so
            // the tabs read current module values. Any owner that does not implement
            // IParamsOperator skips that step.
            return GetItemsValueUnit(false);
        }

        /// <summary>
        /// Needs UserStringData, and throws ArgumentNullException when it is missing. Every tab is
        /// visited whatever each tab returns, and the method returns true whenever it completes.
        /// </summary>
        public bool GetItemsValueUnit(bool isGetFromModule = false)
        {
            if (UserStringData == null)
                throw new ArgumentNullException("UserStringData");
            if (Tabs != null)
            {
                foreach (Tab tab in Tabs)
                {
                    if (!tab.GetItemsValueUnit(isGetFromModule))
                    {
                    }
                }
            }

            return true;
        }
        #endregion

        #region 执行中需要用到的方法

        /// <summary>
        ///  每次运行执行的代码，在这里进行运行前的初始化操作
        /// </summary>
        public void DoIniter()
        {
            // Called at the start of each run. Tabs are prepared first, then both rows of bottom
            // buttons. Buttons that are not NameValueItem are skipped.
            if (Tabs != null)
            {
                foreach (Tab tab in Tabs)
                {
                    tab.DoIniter();
                }
            }
            // 执行底部按钮的初始化
            if (BottomExcuteButtons != null)
            {
                foreach (var btn in BottomExcuteButtons)
                {
                    (btn as NameValueItem)?.InniterBusiness();
                }
            }
            if (BottomExcuteButtonsLeft != null)
            {
                foreach (var btn in BottomExcuteButtonsLeft)
                {
                    (btn as NameValueItem)?.InniterBusiness();
                }
            }
        }

        /// <summary>
        /// 每次结束执行的代码，在这里进行运行后的释放操作
        /// </summary>
        public void DoFinish()
        {
            // Counterpart of DoIniter after a run. Only the tabs take part; the bottom buttons get
            // no finish call.
            if (Tabs != null)
            {
                foreach (Tab tab in Tabs)
                {
                    tab.DoFinish();
                }
            }
        }


        /// <summary>
        /// Returns the first match in tab order, so when two tabs hold the same name the earlier
        /// tab wins. Among the bottom buttons, only BottomExcuteButtons is searched by Name;
        /// BottomExcuteButtonsLeft is not.
        /// </summary>
        public Dorderix.Xml.BaseNode FindBaseNodeByName(string Name)
        {
            if (Tabs != null)
            {
                foreach (Tab tab in Tabs)
                {
                    Dorderix.Xml.BaseNode node = tab.FindBaseNodeByName(Name);
                    if (node != null)
                    {
                        return node;
                    }
                }
            }
            if (BottomExcuteButtons != null)
            {
                foreach (var bn in BottomExcuteButtons)
                {
                    var btn = bn as NameValueItem;
                    if (btn != null && btn.Name == Name)
                    {
                        return btn;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Explicit IGetNode entry point, which gives the same result as FindBaseNodeByName.
        /// </summary>
        object IGetNode.GetNode(string name)
        {
            return FindBaseNodeByName(name);
        }

        /// <summary>
        /// Searches only the tabs and returns the first category any tab reports, or null.
        /// </summary>
        internal Category FindCategoryByName(string Name)
        {
            if (Tabs != null)
            {
                foreach (Tab tab in Tabs)
                {
                    Category category = tab.FindCategoryByName(Name);
                    if (category != null)
                    {
                        return category;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the text value and then calls SetParamUnit so the item applies it. Unknown names
        /// and nodes that are not NameValueItem are ignored.
        /// </summary>
        public void SetParamByName(string Name, string Value)
        {
            NameValueItem item = FindBaseNodeByName(Name) as NameValueItem;
            if (item != null)
            {
                item.Value = Value;
                item.SetParamUnit();
            }
        }

        /// <summary>
        /// Returns null both for an unknown name and for a node that is not a NameValueItem, so
        /// callers cannot tell those cases apart.
        /// </summary>
        public string GetParamByName(string Name)
        {
            NameValueItem item = FindBaseNodeByName(Name) as NameValueItem;
            if (item != null)
            {
                return item.Value;
            }
            else
                return null;
        }


        /// <summary>
        /// 获取模块选择器枚举类
        /// </summary>
        public IEnumerable<NameValueItem> GetModuleSelector()
        {
            try
            {
                // The query is deferred: it runs only when the caller enumerates it, and the catch
                // covers only building it. The result is null when Tabs is null.
                return this.Tabs?.SelectMany(p => (p as Tab)?.Collection)?.OfType<NameValueItem>()?.Where(p => p is Enumeration_ModuleSelector);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 获取子项
        /// </summary>
        public IEnumerable<NameValueItem> GetItem(Func<NameValueItem, bool> predicate)
        {
            try
            {
                // Same flattening as GetModuleSelector, over all items of all tabs, with the
                // caller's filter. It is also deferred, so predicate exceptions surface during the
                // caller's enumeration.
                return this.Tabs?.SelectMany(p => (p as Tab)?.Collection)?.OfType<NameValueItem>()?.Where(predicate);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取算法运行参数
        /// </summary>
        /// <returns></returns>
        public IList<Holder> GetRunParamsTree()
        {
            // Looks only in the tab named "Tab_Run Params". SingleOrDefault throws if more than
            // one tab has that name, and the result is an empty list when there is no such tab.
            var RunParams = (Tabs.SingleOrDefault(p => (p as Tab)?.Name == "Tab_Run Params") as Tab)?.Collection;
            var runParamsTree = new List<Holder>();
            if (RunParams != null)
            {
                foreach (var param in RunParams)
                {
                    // Items without a display name are left out of the tree. Each element here is
                    // treated as a NameValueItem.
                    if (!string.IsNullOrEmpty((param as NameValueItem).DisplayNameA))
                    {
                        switch (param)
                        {
                            // A between-range item contributes its child values instead of itself.
                            // For example, an IntegerBettween whose IntegersA holds two entries
                            // adds two Holders and none for the parent.
                            case IntegerBettween integerBettween:
                                // integer参数比较特殊，子参数为好几个，所以需要添加子参数节点
                                AddBetweenRunParamsTree(ref runParamsTree, integerBettween.IntegersA);
                                break;

                            case FloatBettween floatBettween:
                                // float参数比较特殊，子参数为好几个，所以需要添加子参数节点
                                AddBetweenRunParamsTree(ref runParamsTree, floatBettween.FloatsA);
                                break;
                            // Any other item becomes one Holder, labelled with its multi-language
                            // display name.
                            default:
                                AddRunParamsTree(ref runParamsTree, param);
                                break;
                        }
                    }
                }
            }

            return runParamsTree;
        }
        /// <summary>
        /// 添加Between运行参数
        /// </summary>
        /// <param name="runParamsTree"></param>
        /// <param name="betweenParams"></param>
        private void AddBetweenRunParamsTree(ref List<Holder> runParamsTree, List<object> betweenParams)
        {
            // Each child becomes its own Holder, in list order, through the same helper used for
            // plain items.
            foreach (var item in betweenParams)
            {
                AddRunParamsTree(ref runParamsTree, item);
            }
        }
        /// <summary>
        /// 添加运行参数
        /// </summary>
        /// <param name="runParamsTree"></param>
        /// <param name="param"></param>
        private static void AddRunParamsTree(ref List<Holder> runParamsTree, object param)
        {
            // DisplayNameA is null when the entry is not a NameValueItem, but the Holder is still
            // added with the object as its target.
            runParamsTree.Add(new Holder()
            {
                DisplayNameA = (param as NameValueItem)?.MultiLanguageDisplayNameA,
                HolderTarget = param
            });
        }
        #endregion
        /// <summary>
        /// Re-points bridge items at live display objects after the display list changes. The key
        /// argument is not used in the lookup.
        /// </summary>
        void IUpdateItemRoot.UpdateRootItem(string key)
        {
            // The display ParamRoot is found through the solution index at the owner's full path
            // plus ".[Display]". This requires Owner to implement IVmFullPath.
            ParamRoot paramRoot = VmSolution.Instance[(Owner as IVmFullPath).FullPath + ".[Display]"] as ParamRoot;

            Tabs.SelectMany(p => (p as Tab).Collection).Where(q => q is BridgeItemBase)?.ToList().ForEach(x =>
            {

                var XX = x as BridgeItemBase;
                // Object bridges are matched again by Name in the current display list. The result
                // becomes null when no object with that name remains.
                if (XX.BridgeObjA is Object bObject)
                {
                    XX.BridgeObjA = paramRoot.GetDisplayList().OfType<Object>().FirstOrDefault(p => p.Name == bObject.Name);
                }
                else if (XX.BridgeObjA is Feature feature)
                {
                    // Feature bridges are rebound only when OperationParams holds at least two
                    // ';'-separated parts. For example, "Circle;Center" looks up the object
                    // "Circle" and then its feature "Center"; a single part leaves the old feature
                    // in place.
                    if (XX.BrigdgeSetter.OperationParams?.Split(';').Length > 1)
                    {
                        
                        var names = XX.BrigdgeSetter.OperationParams.Split(';');
                        var objectName = names[0];
                        var childName = names[1];
                        XX.BridgeObjA = paramRoot.GetDisplayList().OfType<Object>().FirstOrDefault(p => p.Name == objectName)?.GetFeatureByName(childName);
                    }
                }
            });
        }

        /// <summary>
        /// Clears cached item lists after dynamic IO changes.
        /// </summary>
        void IUpdateItemRoot.UpdatDynamicIO(string name)
        {
            var Nameitems = this.Tabs.SelectMany(p => (p as Tab).Collection);
            foreach (var x in Nameitems)
            {
                if (x is IUpdateGroupItems item)
                {
                    // Group items are cleared when their current parameter matches name, or always
                    // when they are ISubChild.
                    if (item.CurrentParamName == name || x is ISubChild)
                        item.SetItemsNull();
                }
                if (x is BridgeItemBase bBase)
                {
                    // Bridge targets that are groups are cleared whatever name is given.
                    if (bBase.BridgeObjA is IUpdateGroupItems g)
                        g.SetItemsNull();
                }
            }
        }

       
        /// <summary>
        /// Turns off the subscribed flag on every subscription item: top-level ones directly, and
        /// nested ones through each ISubChild's children.
        /// </summary>
        public void ResetRunParamBind()
        {
            Tabs.SelectMany(p => (p as Tab).Collection).Where(q => q is ISubChild || q is ISubInfo)?.ToList().ForEach(x =>
            {
                ISubInfo info;
                // The assignment inside the condition binds info only when x is an ISubInfo. An
                // ISubInfo that is not subscribed falls to the ISubChild branch, which runs only
                // if it is also an ISubChild.
                if (x is ISubInfo && (info = x as ISubInfo).IsSubA)
                {
                    info.IsSubA = false;
                }
                else if (x is ISubChild)
                {
                    // A copy of the children is iterated, so flag changes cannot disturb the
                    // enumeration. A null SubChildren here throws.
                    foreach (var subChild in (x as ISubChild).SubChildren?.ToList())
                    {
                        if (subChild is ISubInfo && (subChild as ISubInfo).IsSubA)
                        {
                            (subChild as ISubInfo).IsSubA = false;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Clears the subscriptions that point at outputs of a module being deleted. Does nothing
        /// unless module is a VmModule.
        /// </summary>
        void IUpdateItemRoot.DeleteRunParamBind(object module, object curModule, Expression<Action<object>> expression)
        {
           
            VmModule delModu = module as VmModule;
            if (delModu is null)
                return;
            // The counter is passed by reference through every item, so the callback expression
            // runs at most once for the whole call, on the first cleared subscription, however
            // many items referred to the deleted module.
            int registeCount = 0;

            Tabs.SelectMany(p => (p as Tab).Collection).Where(q => q is ISubChild || q is ISubInfo)?.ToList().ForEach(x =>
            {
                ISubInfo info;
                if (x is ISubInfo && (info = x as ISubInfo).IsSubA)
                {
                    DeleteRunParamBind(info, delModu, curModule, expression, ref registeCount);
                }
                else if (x is ISubChild)
                {
                    foreach (var subChild in (x as ISubChild).SubChildren?.ToList())
                    {
                        if (subChild is ISubInfo && (subChild as ISubInfo).IsSubA)
                        {
                            DeleteRunParamBind(subChild as ISubInfo, delModu, curModule, expression, ref registeCount);
                        }
                    }
                }
            });
        }

        private void DeleteRunParamBind(ISubInfo info, VmModule module,object curModule, Expression<Action<object>> expression,ref int registCount)
        {
            // Subscriptions with no value have nothing to clear.
            string value = info.SubData.CurValueA;
            if (string.IsNullOrEmpty(value))
                return;
            string comType = info.SubData.DropOpenSetterA.OperationParamsA; //订阅类型
            // Only outputs of the deleted module whose TypeName equals this subscription's type
            // are compared.
            var bindData = module.Outputs.GetAllLeafIO(null).Where(q => q.TypeName.Equals(comType));

            foreach (var data in bindData)
            {
                // Matches by substring, so a value that contains an output's ModulePathName
                // anywhere counts as bound to it.
                if (value.Contains(data.ModulePathName))
                {
                    // The expression is compiled and invoked against curModule only on the first
                    // match across the whole call, as counted by registCount.
                    if (registCount== 0)
                    {
                        expression.Compile().Invoke(curModule);
                        ++registCount;
                    }
                    // Clearing the value, not IsSubA, is how the binding is removed here. The flag
                    // stays as it was.
                    info.SubData.CurValueA = null;
                }
            }
        }

        void IUpdateItemRoot.UpdateSingleParamBind(object oldModule, object newModule)
        {
            // The branch depends on whether the new module already has a parsed parameter tree.
            // Without one, every binding in this root is pushed as is; with one, only the
            // differences are pushed.
            if ((newModule as VmModule).Params.Data == null)
                CopyParamsNoOpen(oldModule as VmModule, newModule as VmModule);
            else
                CopyParamsWithOpen(oldModule as VmModule, newModule as VmModule);
        }

        private void CopyParamsNoOpen(VmModule oldModule,VmModule newModule)
        {
            var oldSubInfos = new Dictionary<string, ISubInfo>(); 
            // Collects every ISubInfo in this root, subscribed or not, keyed by ComName.
            DirectForValue(this, oldSubInfos);
            oldSubInfos.Keys.ToList().ForEach(x =>
            {
                // Each one is pushed to the new module. Unsubscribed items reach
                // SignalBindOperation with an empty value, which removes that parameter's binding
                // on the new module.
                SignalBindOperation(oldSubInfos[x], oldModule, newModule);
            });
        }

        internal void SignalBindOperation(ISubInfo info, VmModule oldModule, VmModule newModule)
        {
            ButtonSelecter buttonSelecer = info.SubData;
            string comType = buttonSelecer.DropOpenSetterA.OperationParamsA; //订阅类型
            // An unsubscribed item uses an empty value, which leads to removing the binding
            // instead of setting one.
            string value = info.IsSubA ? info.SubData.CurValueA : "";
            string paramName = (info as NameValueItem).ComName;
            // Items without a ComName are skipped because there is no parameter to bind. An empty
            // ComName passes this check but does nothing in the length check below.
            if (paramName is null)
                return;
            if (newModule is VmModule module)
            {
                if (paramName.Length > 0)
                {
                    bool hasSussess = true;
                    if (string.IsNullOrEmpty(value))
                    {
                        module.ParamSubManager.DelModuleParamBinding(paramName, comType);//解除订阅绑定
                    }
                    else
                    {
                        // The limit is checked before any parsing. Over-long text shows the
                        // localized error with the limit and leaves the existing binding
                        // untouched.
                        if (value.Length > filterStrLen)
                        {
                            var info1 = new string[] { AppLocalizationService.GetLang("Lang_ContentTooLarge"), AppLocalizationService.GetLang("长度上限"), filterStrLen.ToString() };
                            DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_Err"), info1, MessageIcons.Error);
                            return;
                        }
                        // A numeric or constant value is bound as a constant, except for the
                        // literal tokens "TRIGGER_STRING" and "TRIGGER_STRING[]", which go on to
                        // the IO branches.
                        bool isValueConst = MathHelper.IsNumber(value) || MathHelper.IsConst(value); //是常量
                        bool isVariable = (value != "TRIGGER_STRING" && value != "TRIGGER_STRING[]"); //不是变量
                        // Constant bindings carry the value text and no source module or index.
                        if (isValueConst && isVariable)//常量类型
                        {
                            hasSussess = module.ParamSubManager.SetModuleParamBinding(paramName, comType, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_SUBSCRIBE_VAR_TYPE_CONST, value, 0,
                                                                                 "", ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_SUBSCRIBE_INDEX_TYPE_NONE, "", 0, "");
                        }
                        else if (value.Equals(VmSolution.ExternIO.Name + "[]") || value == VmSolution.ExternIO.Name)
                        {
                            // 输入框
                            hasSussess = module.ParamSubManager.SetModuleParamBinding(paramName, comType, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_SUBSCRIBE_VAR_TYPE_EXT_IO, "", 0,
                                                                                 VmSolution.ExternIO.Name, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_SUBSCRIBE_INDEX_TYPE_NONE, "", 0, "");
                        }
                        else
                        {
                            // ### 增加arriary[num]的形式
                            string numberText = "";
                            // Splits an array suffix off the IO path. For example, "X.Out[3]"
                            // becomes the path "X.Out" with numberText "3", and "X.Out[Y.Idx]"
                            // gives numberText "Y.Idx". A '[' at position 0 is not treated as a
                            // suffix.
                            int index = value.IndexOf('[');
                            if (index > 0)
                            {
                                numberText = value.Substring(index);
                                numberText = numberText.Replace("[", "").Replace("]", "");
                                value = value.Remove(value.IndexOf('['));
                            }

                            //查询是否能找到算子及io
                            VmIO io = VmModuleExtern.GetIoByPathFromAround(module, value);
                            // The IO is first resolved relative to the target module, and only
                            // then through the solution index by full path.
                            if (io == null)
                            {
                                io = VmSolution.Instance[value] as VmIO;
                            }
                            if (io == null)//nodata
                            {
                                DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_Err"), AppLocalizationService.GetLang("Lang_Subscribe_Nodata"), MessageIcons.Error, true);//订阅出错
                                return;
                            }

                            // A dot in the index text means the index is itself an IO. It is
                            // resolved around the module and bound as a variable index with its
                            // own module ID and name.
                            if (numberText.Contains('.'))
                            {
                                VmIO arrayIo = VmModuleExtern.GetIoByPathFromAround(module, numberText);//查询是否能找到算子及io
                                if (arrayIo == null)
                                {
                                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_Err"), AppLocalizationService.GetLang("Lang_Subscribe_Nodata"), MessageIcons.Error, true);//订阅出错
                                    return;
                                }
                                hasSussess = module.ParamSubManager.SetModuleParamBinding(paramName, comType, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_SUBSCRIBE_VAR_TYPE_IO, "", io.Root.ID,
                                                                                     io.Name, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_SUBSCRIBE_INDEX_TYPE_VAR,
                                                                                     "", arrayIo.Root.ID, arrayIo.Name);
                            }
                            else if (MathHelper.IsNumber(numberText))
                            {
                                // A numeric index binds to that single element, passing the index
                                // text.
                                hasSussess = module.ParamSubManager.SetModuleParamBinding(paramName, comType, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_SUBSCRIBE_VAR_TYPE_IO, "", io.Root.ID,
                                                                                     io.Name, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_SUBSCRIBE_INDEX_TYPE_NUM,
                                                                                     numberText, 0, "");//with Array Index
                            }
                            else
                            {
                                // An empty or non-numeric index binds the whole IO with the "All"
                                // index.
                                hasSussess = module.ParamSubManager.SetModuleParamBinding(paramName, comType, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_SUBSCRIBE_VAR_TYPE_IO, "", io.Root.ID,
                                                                                     io.Name, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_SUBSCRIBE_INDEX_TYPE_ALL, "All", 0, "");//with Array Index
                            }
                        }
                    }
                    // A rejected binding shows a warning, but the flag below is still written.
                    if (!hasSussess)
                    {
                        DorderixMessageBox.Show(AppLocalizationService.GetLang("订阅失败"), MessageIcons.Warning, false);
                    }
                    // Saves the subscribed flag into the module's user data under "@" plus the
                    // parameter name, as the UTF-8 bytes of "True" or "False" padded with zeros.
                    // Early returns above skip this write.
                    module.UserData["@" + paramName] = StringUtil.UTF8GetBytesPadZero(info.IsSubA.ToString());
               
                }
               
            }

        }


        /// <summary>
        /// Used when the new module already has its own tree. Only the subscriptions that differ
        /// between the two trees are pushed.
        /// </summary>
        private void CopyParamsWithOpen(VmModule oldModule, VmModule newModule)
        {
            var oldSubInfos = new Dictionary<string, ISubInfo>(); 
            var newSubInfos = new Dictionary<string, ISubInfo>();
            DirectForValue(this, oldSubInfos);
            DirectForValue(newModule.Params.Data as AlgorithmTabRoot, newSubInfos);
            // Both trees are keyed by ComName. A key present here but missing from the new tree
            // throws KeyNotFoundException.
            foreach (var m in oldSubInfos.Keys)
            {
                // Not subscribed here means the new tree's subscription is switched off as well.
                // No binding call is made for it.
                if (!oldSubInfos[m].IsSubA)
                { 
                    if (newSubInfos[m].IsSubA)
                        newSubInfos[m].IsSubA=false;
                }
                else
                {
                    // Newly subscribed items, and subscribed items whose text differs, are pushed
                    // and then SetInit is called on the new item. Identical subscriptions are left
                    // alone.
                    if (!newSubInfos[m].IsSubA)
                    {
                        SignalBindOperation(oldSubInfos[m], oldModule, newModule);
                        newSubInfos[m].SetInit();
                    }
                    else 
                    {
                        if (newSubInfos[m].SubData.CurValueA != oldSubInfos[m].SubData.CurValueA)
                        {
                            SignalBindOperation(oldSubInfos[m], oldModule, newModule);
                            newSubInfos[m].SetInit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills dict with every ISubInfo in root, top-level or nested under an ISubChild, keyed by
        /// ComName. Tabs whose TabType is 1 are skipped. Dictionary.Add throws on a repeated
        /// ComName, so names must be unique across the included tabs.
        /// </summary>
        private void DirectForValue(AlgorithmTabRoot root, Dictionary<string,ISubInfo> dict)
        {
            root.Tabs.Where(t => !((t as Tab).TabType == 1)).SelectMany(p => (p as Tab).Collection).Where(q => q is ISubChild || q is ISubInfo).ToList().ForEach(
                    x =>
                    {
                        ISubInfo info;
                        if ((info = x as ISubInfo) != null)
                        {
                            // Top-level ISubInfo items are added whether subscribed or not.
                            dict.Add((info as NameValueItem).ComName, info);
                        }
                        else if (x is ISubChild)
                        {
                            (x as ISubChild).SubChildren.Where(p => p is ISubInfo)?.ToList().ForEach(
                                y =>
                                {
                                    var subInfo = y as ISubInfo;
                                    dict.Add((subInfo as NameValueItem).ComName, subInfo);
                                });

                        }
                    });
        }

        /// <summary>
        /// Calls SetInit on the subscribed items whose ComName is listed. A null or empty list
        /// returns at once.
        /// </summary>
        void IUpdateItemRoot.UpdateRunParamStatus(IList<string> comNames)
        {
            if (comNames == null) return;
            if (comNames.Count == 0) return;
            var dict = new Dictionary<string, ISubInfo>();
            // Unlike DirectForValue, only subscribed items are collected here, again excluding
            // tabs whose TabType is 1. A repeated ComName makes Add throw.
            Tabs.Where(t => !((t as Tab).TabType == 1)).SelectMany(p => (p as Tab).Collection).Where(q => q is ISubChild || q is ISubInfo).ToList().ForEach(
                x =>
                {
                    ISubInfo info;
                    if (x is ISubInfo && (info = x as ISubInfo).IsSubA)
                    {
                        dict.Add((info as NameValueItem).ComName, info);
                    }
                    else if (x is ISubChild)
                    {
                        foreach (var subChild in (x as ISubChild).SubChildren?.ToList())
                        {
                            if (subChild is ISubInfo && (subChild as ISubInfo).IsSubA)
                            {
                                dict.Add((subChild as NameValueItem).ComName, subChild as ISubInfo);
                            }
                        }

                    }
                });
            // Listed names that match no subscribed item are ignored.
            comNames.ToList().ForEach(
                   x =>
                   {
                       if (dict.ContainsKey(x))
                           dict[x].SetInit();
                   }
                );
        }

        /// <summary>
        /// Re-applies every subscribed binding in this tree onto the module named moduleName.
        /// moduleMap pairs original modules with their replacements, so references can be moved to
        /// the new modules.
        /// </summary>
        void IUpdateItemRoot.UpdateRunParamBind(string moduleName,Dictionary<object,object> moduleMap)
        {
            Tabs.SelectMany(p => (p as Tab).Collection).Where(q => q is ISubChild || q is ISubInfo)?.ToList().ForEach(x =>
            {
                ISubInfo info;
                if (x is ISubInfo && (info = x as ISubInfo).IsSubA)
                {
                    BridgeBinding(info, moduleName, moduleMap);
                }
                else if (x is ISubChild)
                {
                    foreach (var subChild in (x as ISubChild).SubChildren?.ToList())
                    {
                        if (subChild is ISubInfo && (subChild as ISubInfo).IsSubA)
                        {
                            BridgeBinding(subChild as ISubInfo, moduleName,moduleMap);
                        }
                    }

                }
            });
        }

        /// <summary>
        /// Hands one subscription's type, value and ComName to SetBindingOperate. Items without a
        /// ComName or without a value are skipped.
        /// </summary>
        private void BridgeBinding(ISubInfo subInfo,string moduleName, Dictionary<object, object> moduleMap)
        {
            ButtonSelecter buttonSelecer = subInfo.SubData;
            string comType = buttonSelecer.DropOpenSetterA.OperationParamsA; //订阅类型
            string value = subInfo.SubData.CurValueA;
            string paramName = (subInfo as NameValueItem).ComName;
            if (paramName is null ||string.IsNullOrEmpty(value))
                return;
            SetBindingOperate(comType, value, paramName, moduleName, moduleMap);
        }

        /// <summary>
        /// Same binding rules as SignalBindOperation, applied to the module found by name through
        /// the solution index. ExtraParams carries the parameter's ComName. Nothing happens when
        /// that name does not resolve to a VmModule or ExtraParams is empty.
        /// </summary>
        private void SetBindingOperate(string typeName, string value, string ExtraParams, string moduleName,Dictionary<object,object> moduleMap)
        {
            var procModule = VmSolution.Instance[moduleName] as VmModule;
            var comType = typeName; //订阅类型
            if (procModule is VmModule module)
            {
                if (ExtraParams.Length > 0)
                {
                    bool hasSussess = true;
                    if (string.IsNullOrEmpty(value))
                    {
                        hasSussess = module.ParamSubManager.DelModuleParamBinding(ExtraParams, comType);//解除订阅绑定
                    }
                    else
                    {
                        // The same 64-character limit as SignalBindOperation, with the same error
                        // box.
                        if (value.Length > filterStrLen)
                        {
                            var info1 = new string[] { AppLocalizationService.GetLang("Lang_ContentTooLarge"), AppLocalizationService.GetLang("长度上限"), filterStrLen.ToString() };
                            DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_Err"), info1, MessageIcons.Error);
                            return;
                        }
                        bool isValueConst = MathHelper.IsNumber(value) || MathHelper.IsConst(value); //是常量
                        bool isVariable = (value != "TRIGGER_STRING" && value != "TRIGGER_STRING[]"); //不是变量
                        if (isValueConst && isVariable)//常量类型
                        {
                            hasSussess = module.ParamSubManager.SetModuleParamBinding(ExtraParams, comType, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_SUBSCRIBE_VAR_TYPE_CONST, value, 0,
                                                                                 "", ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_SUBSCRIBE_INDEX_TYPE_NONE, "", 0, "");
                        }
                        else if (value.Equals(VmSolution.ExternIO.Name + "[]") || value == VmSolution.ExternIO.Name)
                        {
                            // 输入框
                            hasSussess = module.ParamSubManager.SetModuleParamBinding(ExtraParams, comType, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_SUBSCRIBE_VAR_TYPE_EXT_IO, "", 0,
                                                                                 VmSolution.ExternIO.Name, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_SUBSCRIBE_INDEX_TYPE_NONE, "", 0, "");
                        }
                        else
                        {
                            // ### 增加arriary[num]的形式
                            string numberText = "";
                            // Splits off an array suffix in the same way as SignalBindOperation,
                            // before the source IO is looked up.
                            int index = value.IndexOf('[');
                            if (index > 0)
                            {
                                numberText = value.Substring(index);
                                numberText = numberText.Replace("[", "").Replace("]", "");
                                value = value.Remove(value.IndexOf('['));
                            }

                            //查询是否能找到算子及io
                            var io = VmModuleExtern.GetIoByPath(VmSolution.Instance, value);
                            // The first lookup is solution-wide, not relative to the target
                            // module. An unresolvable path returns without a message, unlike the
                            // later failures.
                            if (io == null)
                            {
                                io = VmSolution.Instance[value] as VmIO;
                            }
                            if (io == null)//nodata
                            {
                                return;
                            }

                            // A source module is matched to a map key only when both ID and
                            // FullName agree. Its replacement then takes the place of the old
                            // module in the path.
                            if (moduleMap.Keys.Where(p => (p as VmModule).ID == io.Root.ID && (p as VmModule).FullName == io.Root.FullName)?.FirstOrDefault() is object id)
                            {
                                var newIoModule = moduleMap[id] as VmModule;
                                // The ID is replaced only where it is followed by a space, but the
                                // name is replaced wherever it appears. For example, with old ID 3
                                // named "Blob1" mapped to ID 7 named "Blob2", "3 " becomes "7 "
                                // and every "Blob1" becomes "Blob2". The rewritten path is then
                                // resolved relative to the target module.
                                value = value.Replace($"{io.Root.ID} ", $"{newIoModule.ID} ");
                                value = value.Replace($"{io.Root.Name}", $"{newIoModule.Name}");
                                //查询是否能找到算子及io
                                io = VmModuleExtern.GetIoByPathFromAround(module, value);
                                if (io == null)
                                {
                                    io = VmSolution.Instance[value] as VmIO;
                                }
                                if (io == null)//nodata
                                {
                                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_Err"), AppLocalizationService.GetLang("Lang_Subscribe_Nodata"), MessageIcons.Error, true);//订阅出错
                                    return;
                                }
                            }

                            // The same three index forms as SignalBindOperation: a variable index
                            // given as an IO path, a numeric element index, or the whole array.
                            if (numberText.Contains('.'))
                            {
                                VmIO arrayIo = VmModuleExtern.GetIoByPathFromAround(module, numberText);//查询是否能找到算子及io
                                if (arrayIo == null)
                                {
                                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_Err"), AppLocalizationService.GetLang("Lang_Subscribe_Nodata"), MessageIcons.Error, true);//订阅出错
                                    return;
                                }
                                hasSussess = module.ParamSubManager.SetModuleParamBinding(ExtraParams, comType, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_SUBSCRIBE_VAR_TYPE_IO, "", io.Root.ID,
                                                                                     io.Name, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_SUBSCRIBE_INDEX_TYPE_VAR,
                                                                                     "", arrayIo.Root.ID, arrayIo.Name);
                            }
                            else if (MathHelper.IsNumber(numberText))
                            {
                                hasSussess = module.ParamSubManager.SetModuleParamBinding(ExtraParams, comType, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_SUBSCRIBE_VAR_TYPE_IO, "", io.Root.ID,
                                                                                     io.Name, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_SUBSCRIBE_INDEX_TYPE_NUM,
                                                                                     numberText, 0, "");//with Array Index
                            }
                            else
                            {
                                hasSussess = module.ParamSubManager.SetModuleParamBinding(ExtraParams, comType, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_SUBSCRIBE_VAR_TYPE_IO, "", io.Root.ID,
                                                                                     io.Name, ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_SUBSCRIBE_INDEX_TYPE_ALL, "All", 0, "");//with Array Index
                            }
                        }
                    }
                    // Only a warning is shown for a failed binding. No user-data flag is written
                    // on this path.
                    if (!hasSussess)
                    {
                        DorderixMessageBox.Show(AppLocalizationService.GetLang("订阅失败"), MessageIcons.Warning,false);
                    }
                }

            }
        }


        /// <summary>
        /// Returns one SubscribeParam per subscribed item, top-level or nested, in tab order.
        /// Unsubscribed items are left out. The moduleName argument is not used in building the
        /// list.
        /// </summary>
        IList<ISubParam> IUpdateItemRoot.GetAllRunParamBind(string moduleName)
        {
            IList<ISubParam> returnValue = new List<ISubParam>();

            Tabs.SelectMany(p => (p as Tab).Collection).Where(q => q is ISubChild || q is ISubInfo)?.ToList().ForEach(x =>
            {
                ISubInfo info;
                if (x is ISubInfo && (info = x as ISubInfo).IsSubA)
                {
                    BuildSingleParamData(info, returnValue);
                }
                else if (x is ISubChild)
                {
                    foreach (var subChild in (x as ISubChild).SubChildren?.ToList())
                    {
                        if (subChild is ISubInfo && (subChild as ISubInfo).IsSubA)
                        {
                            BuildSingleParamData(subChild as ISubInfo,returnValue);
                        }
                    }
                }
            });
            return returnValue;
        }

        /// <summary>
        /// Copies the subscription type, current value and ComName into a new SubscribeParam and
        /// appends it to targetList.
        /// </summary>
        private void BuildSingleParamData(ISubInfo info,IList<ISubParam> targetList)
        {
            ISubParam param = new SubscribeParam();
            param.Type = info.SubData.DropOpenSetterA.OperationParamsA;
            param.CurValue = info.SubData.CurValueA;
            param.ParamName = (info as NameValueItem).ComName;
            targetList.Add(param);
        }
        /// <summary>
        /// Static and shared by all instances. It is read in Init to decide whether XmlLoaded and
        /// OnXmlLoaded run after parsing.
        /// </summary>
        public static bool NeedNotifyLoaded = true;

        public void Dispose()
        {
            // Cleanup runs only while an image view is attached. Each ROI selecter stops
            // listening, the raw ROI is released on the view, and the reference is dropped, so a
            // second Dispose does nothing. The ROISelecters list itself is kept.
            if (ImageViewObject != null)
            {
                foreach (var x in this.ROISelecters)
                {
                    x.RemoveListen(true);
                }
                ImageViewObject.UnPrepareRawRoi();
                ImageViewObject = null;
            }
        }
    }
}
