using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using Apps.Log;
using VM.PlatformSDKCS;
using VMControls.Interface;

namespace VM.Core
{
    /// <summary>
    /// A module of the solution, as the vision server knows it: its ID and names, its inputs and
    /// outputs (built from the server's IO lists), its parameters and user data (kept on the
    /// server), its links to the modules before and after it, and its latest results. Plug-in
    /// modules derive from it; a module without a plug-in is a plain VmModule.
    /// </summary>
    public class VmModule : VmFrameTreeBase, IVmModule, IVmExternPath, IDisposable
    {
        #region 变量
        protected ImvsSdkDefine.IMVS_MODULE_INFO moduleInfo;
        protected string _StrModuleName;
        protected bool disposedValue;
        internal bool isForbidden;
        internal bool bInitForbidden = true;
        private bool? isReady;
        private bool isRunning;
        private uint executeCount;
        private float processTime;
        private Point position;
        private VmIOCollection inputs;
        private VmIOCollection outputs;
        // Snapshots of the dynamic IO lists as last sent, the old state of the next undo record.
        private List<IOSnapshot> lastInputs;
        private List<IOSnapshot> lastOutputs;

        /// <summary>Names of the time stamp outputs every module has besides its own outputs.</summary>
        public static List<string> fTimeStamp = new List<string> { "fArrivalTimeStampLow", "fArrivalTimeStampHigh", "fLeaveTimeStampLow", "fLeaveTimeStampHigh" };
        #endregion

        #region 构造
        public VmModule()
        {
            InitBase();
        }

        public VmModule(ImvsSdkDefine.IMVS_MODULE_INFO moduleInfo) : this((object)moduleInfo, null)
        {
        }

        /// <summary>
        /// param is the server's record of an existing module (IMVS_MODULE_INFO) or procedure
        /// (IMVS_PROCESS_INFO), or the module set a new module of type typeName is created in.
        /// </summary>
        public VmModule(object param, string typeName)
        {
            InitBase();
            if (param is ImvsSdkDefine.IMVS_MODULE_INFO info)
            {
                moduleInfo = info;
                name = StringUtil.UTF8GetString(info.strDisplayName);
                if (typeName != null) _StrModuleName = typeName;
            }
            else if (param is ImvsSdkDefine.IMVS_PROCESS_INFO proc)
            {
                if (this is VmProcedure procedure)
                {
                    procedure.Init(proc);
                }
                else
                {
                    moduleInfo.nNodeID = proc.nProcID;
                    name = StringUtil.UTF8GetString(proc.strProcName);
                    _StrModuleName = typeName;
                }
            }
            else if (param is ModelBase moduleSet)
            {
                CreateToModuleSet(moduleSet, typeName, 1u, 0u);
            }
        }

        /// <summary>Creates the parts every module has.</summary>
        protected void InitBase()
        {
            if (inputs != null) return;
            inputs = new VmIOCollection(this);
            outputs = new VmIOCollection(this);
            Params = new ModuleParam(this);
            ParamSubManager = new VmParamSubManager(this);
        }

        /// <summary>
        /// Creates this module on the server inside vmModuleSet (under mID when that ID is free)
        /// and adds it to the set.
        /// </summary>
        protected virtual void CreateToModuleSet(ModelBase vmModuleSet, string typeName, uint SetNodeType, uint mID)
        {
            var moduleSet = (VmModuleSet)vmModuleSet;
            // The set's modules are loaded first, so the new one is not loaded a second time.
            var modules = moduleSet.Modules;
            moduleInfo = ServerSDKManager.serverSDKManager.mModuleManager.SyncAddModule(moduleSet.ID, typeName, mID);
            name = StringUtil.UTF8GetString(moduleInfo.strDisplayName);
            _StrModuleName = typeName;
            PreAddModuleTo(moduleSet);
            modules.Add(this);
        }

        /// <summary>Puts the module under its set and into the solution's ID index.</summary>
        internal void PreAddModuleTo(VmModuleSet moduleSet)
        {
            Parent = moduleSet;
            VmSolution.Instance.AllModules[ID] = this;
            InitIO();
        }
        #endregion

        #region 属性
        public virtual uint ID
        {
            get => moduleInfo.nNodeID;
            set => moduleInfo.nNodeID = value;
        }

        public override string Name
        {
            get => name;
            set
            {
                if (name == value) return;
                string oldName = name;
                name = value;
                OnPropertyChanged("Name");
                (Parent as VmModuleSet)?.ReFlashReadyInfoOfName(this, oldName);
                ((IVmSolution)VmSolution.Instance).OnModuleActionChanged("ReName", oldName, name);
            }
        }

        public override string UniqueName => Name;

        /// <summary>The module set (procedure, group or solution) the module is in.</summary>
        public new VmModule Parent
        {
            get => base.Parent as VmModule;
            set => base.Parent = value;
        }

        /// <summary>Type name of the module, such as "IMVSGroup".</summary>
        public virtual string StrModuleName
        {
            get => _StrModuleName ?? StringUtil.UTF8GetString(moduleInfo.strModuleName);
            set => SetProperty(ref _StrModuleName, value, "StrModuleName");
        }

        public string ModuleTypeName => StrModuleName;

        /// <summary>The procedure the module is in (the procedure itself for a procedure).</summary>
        public VmProcedure Root
        {
            get
            {
                object node = this;
                while (node != null && !(node is VmProcedure))
                    node = (node as VmFrameTreeBase)?.Parent;
                return node as VmProcedure;
            }
        }

        object IVmModule.Root => Root;

        public virtual bool IsForbidden
        {
            get => isForbidden;
            set
            {
                ServerSDKManager.serverSDKManager.mModuleManager.EnableModule(ID, value ? 0u : 1u);
                SetProperty(ref isForbidden, value, "IsForbidden");
            }
        }

        public virtual bool? IsReady
        {
            get => isReady;
            set
            {
                if (SetProperty(ref isReady, value, "IsReady"))
                    (Parent as VmModuleSet)?.ReFlashReadyState(this);
            }
        }

        public bool IsRunning
        {
            get => isRunning;
            set => SetProperty(ref isRunning, value, "IsRunning");
        }

        public virtual bool ContinuousRunEnable { get; set; }

        public uint ExecuteCount
        {
            get => executeCount;
            set => SetProperty(ref executeCount, value, "ExecuteCount");
        }

        public virtual float ProcessTime
        {
            get => processTime;
            internal set => SetProperty(ref processTime, value, "ProcessTime");
        }

        public Point Position
        {
            get => position;
            set => SetProperty(ref position, value, "Position");
        }

        /// <summary>True for modules whose IOs the user edits (procedures, groups).</summary>
        public virtual bool IsDynamicModu => false;

        /// <summary>Global modules (global variables and the like) sit directly under the solution.</summary>
        public bool IsGlobalModu => Parent is VmSolution;

        public bool IsOnDispose { get; private set; }

        /// <summary>Set on a module loaded from an import: its import finishes once its links are loaded.</summary>
        public virtual bool IsImportProcess { get; set; }

        /// <summary>True for modules that keep a model (GetModel/ImportModel) besides their parameters.</summary>
        public virtual bool IsContainsModel => false;

        /// <summary>The module's display page root, set by the front end that builds it; reached by the path "[Display]".</summary>
        public object DisplayRoot { get; set; }

        public string FullPath => FullName;

        public bool NeedConfirm { get; set; }

        public int SubscribeCount { get; set; }

        public string ModuleFilePath { get; set; }

        public string ModuleFilePassword { get; set; }

        public ModuleParam Params { get; private set; }

        object IVmModule.Params => Params;

        public VmParamSubManager ParamSubManager { get; private set; }

        /// <summary>Binary data the front end keeps with the module on the server.</summary>
        public virtual UserData UserData => userData ?? (userData = new UserData(ID));
        private UserData userData;

        public VmIOCollection Inputs => inputs;

        public VmIOCollection Outputs => outputs;

        public VmIOCollection GetIntputs() => Inputs;

        public VmIOCollection GetOutputs() => Outputs;

        /// <summary>Whether the module's configuration may be opened (the access list of the modules).</summary>
        public bool ConfigAvailable { get; set; } = true;

        public List<IndexData> SourceIndexList { get; } = new List<IndexData>();

        public List<IndexData> TargetIndexList { get; } = new List<IndexData>();

        /// <summary>Modules whose outputs this one reads.</summary>
        public List<VmModule> PreModules { get; } = new List<VmModule>();

        /// <summary>Modules that read this one's outputs.</summary>
        public List<VmModule> NextModules { get; } = new List<VmModule>();

        /// <summary>The modules that run before this one in its set: earlier siblings and the set itself.</summary>
        public IList<VmModule> FrontModules
        {
            get
            {
                var list = new List<VmModule>();
                if (Parent is VmModuleSet set)
                {
                    list.Add(set);
                    list.AddRange(set.Modules.TakeWhile(p => p != this));
                }
                return list;
            }
        }

        /// <summary>The leaf IOs keyed by full name, without the time stamp outputs (fTimeStamp).</summary>
        internal Dictionary<string, VmIO> leafIOsWithoutTimeStamp
        {
            get
            {
                var dict = new Dictionary<string, VmIO>();
                foreach (var io in Inputs.GetAllLeafIO().Concat(Outputs.GetAllLeafIO()).Where(p => !fTimeStamp.Contains(p.Name)))
                    dict[io.FullName ?? io.Name] = io;
                return dict;
            }
        }

        public event EventHandler ModuleResultCallBackArrived;
        #endregion

        /// <summary>Sets a property and raises PropertyChanged when its value changes.</summary>
        protected bool SetProperty<T>(ref T storage, T value, string propertyName = null)
        {
            return ModelBaseExtern.SetProperty(this, ref storage, value, propertyName);
        }

        #region IO
        /// <summary>The input or output of this name at the top level.</summary>
        public VmIO GetIO(string ioName)
        {
            return Inputs.GetIO(ioName) ?? Outputs.GetIO(ioName);
        }

        /// <summary>The leaf input or output of this name at any depth.</summary>
        public VmIO GetLeafIO(string ioName)
        {
            return Inputs.GetLeafIO(ioName) ?? Outputs.GetLeafIO(ioName);
        }

        /// <summary>Removes the IO from the inputs ("Input") or the outputs (any other type).</summary>
        public void RemoveIo(string ioType, VmIO io)
        {
            (ioType == "Input" ? Inputs : Outputs).Remove(io);
        }

        public void RemoveIo(string ioType, string ioName)
        {
            var collection = ioType == "Input" ? Inputs : Outputs;
            var io = collection.GetIO(ioName);
            if (io != null) collection.Remove(io);
        }

        /// <summary>Builds the inputs and outputs from the server's IO lists.</summary>
        internal void InitIO()
        {
            LoadIOList(Inputs, true);
            LoadIOList(Outputs, false);
            lastInputs = Snapshot(Inputs);
            lastOutputs = Snapshot(Outputs);
        }

        /// <summary>Rebuilds the dynamic IOs from the server, as after a paste or import.</summary>
        internal void InitDynamicIO()
        {
            if (!IsDynamicModu) return;
            // Marked as loading, the removed IOs leave the server's lists as they are.
            foreach (var io in Inputs.OfType<DynamicVmIO>().ToList()) { io.IsLoading = true; Inputs.Remove(io); }
            foreach (var io in Outputs.OfType<DynamicVmIO>().ToList()) { io.IsLoading = true; Outputs.Remove(io); }
            InitIO();
        }

        /// <summary>The global variable module (13000) adds the outputs of variables the server holds and it lacks yet.</summary>
        public void InitGlobalIo()
        {
            LoadIOList(Outputs, false);
        }

        private void LoadIOList(VmIOCollection collection, bool isInput)
        {
            IntPtr ptr = IntPtr.Zero;
            int nRet = isInput
                ? ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, ID, ref ptr)
                : ServerSDKAPI.IMVS_GetModuOutputIOInfo(CVmObjectBase.mhandle, ID, ref ptr);
            if (nRet != 0 || ptr == IntPtr.Zero)
                return;
            var list = (ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST)Marshal.PtrToStructure(ptr, typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST));
            foreach (var io in ReadIOInfos(list.pstModuIoInfo, list.nNum))
            {
                if (collection.GetIO(io.Name) == null)
                    collection.Add(io);
                SetLoaded(io);
            }
        }

        private IEnumerable<VmIO> ReadIOInfos(IntPtr array, int num)
        {
            int size = Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
            for (int i = 0; i < num; i++)
            {
                var info = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(array + i * size, typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                string name = StringUtil.UTF8GetString(info.szParamName);
                // A dynamic IO's name is wrapped in '%' (its setter wraps any other); the rest are the module's own IOs.
                bool isDynamic = IsDynamicModu && name.Length > 1 && name.StartsWith("%") && name.EndsWith("%");
                VmIO io = isDynamic ? new DynamicVmIO { IsLoading = true } : new VmIO();
                io.Name = name;
                io.TypeName = StringUtil.UTF8GetString(info.szParamType);
                io.Root = this;
                ApplyExtraData(io, StringUtil.UTF8GetString(info.szExtraData));
                if (info.nDataType == 2 && info.nNum > 0)
                {
                    foreach (var child in ReadIOInfos(info.pstCombInfo, info.nNum))
                        io.Children.Add(child);
                }
                yield return io;
            }
        }

        private static void SetLoaded(VmIO io)
        {
            if (io is DynamicVmIO dynamicIO) dynamicIO.IsLoading = false;
            foreach (var child in io.Children) SetLoaded(child);
        }

        /// <summary>Reads the "Key=Value" flags the IO list carries (see DynamicVmIO.GetDynamicIOInfo).</summary>
        private static void ApplyExtraData(VmIO io, string extraData)
        {
            foreach (var pair in (extraData ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=');
                bool flag;
                if (kv.Length != 2 || !bool.TryParse(kv[1], out flag)) continue;
                switch (kv[0])
                {
                    case "CustomVisible": io.CustomVisibleA = flag; break;
                    case "IsForce": (io as DynamicVmIO)?.SetIsForce(flag); break;
                    case "CanSubscribe": io.CanSubscribeA = flag; break;
                    case "IsPrefer": io.IsPrefer = flag; break;
                    case "Visible": io.Visible = flag; break;
                    case "VisibleInResultTree": io.VisibleInResultTree = flag; break;
                    case "IsPrivate": io.IsPrivate = flag; break;
                    case "IsReturnRelateValue": io.IsReturnRelateValue = flag; break;
                    case "AllowAutoSubscribe": io.AutoSubscribe = flag; break;
                    case "AutoSubscribeByOther": io.AutoSubscribeByOther = flag; break;
                    case "IsResultShow": io.IsResultShow = flag; break;
                }
            }
        }

        /// <summary>Links each input to the output it is subscribed to on the server.</summary>
        public void LoadModuleRelateIO()
        {
            foreach (var input in Inputs.GetAllLeafIO())
            {
                if (input.RelateIO?.Root != null && !PreModules.Contains(input.RelateIO.Root))
                {
                    PreModules.Add(input.RelateIO.Root);
                    if (!input.RelateIO.Root.NextModules.Contains(this))
                        input.RelateIO.Root.NextModules.Add(this);
                }
            }
        }

        /// <summary>The modules this module may read from: those its inputs read and those that run before it in its set.</summary>
        public IList<VmModule> GetPreModules()
        {
            return PreModules.Union(FrontModules.Where(p => p != Parent)).ToList();
        }

        /// <summary>Adds every module upstream of this one, depth first, each once.</summary>
        public void DeGetFrontOutputItems(System.Collections.IList allInputDiagramItem)
        {
            foreach (var item in GetPreModules())
            {
                if (allInputDiagramItem.Contains(item)) continue;
                allInputDiagramItem.Add(item);
                item.DeGetFrontOutputItems(allInputDiagramItem);
            }
        }

        /// <summary>The modules this module may read from: everything upstream, and its set.</summary>
        public List<VmModule> GetFrontParamItems()
        {
            var result = new List<VmModule>();
            DeGetFrontOutputItems(result);
            if (Parent is VmModule parent && !result.Contains(parent))
                result.Add(parent);
            return result;
        }

        /// <summary>Folder of the module's plug-in, when it was found.</summary>
        public string ModuleDir
        {
            get
            {
                string dir;
                return VmSolution.ModulePathList.TryGetValue(StrModuleName ?? "", out dir) ? dir : null;
            }
        }

        /// <summary>True when an output of type sourceType may feed an input of type targetType.</summary>
        internal bool IsSuitable(string targetType, string sourceType)
        {
            return string.Equals(targetType, sourceType, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region 撤销
        /// <summary>One IO as the server's IO list describes it.</summary>
        internal class IOSnapshot
        {
            public string Name;
            public string TypeName;
            public bool Visible;
            public List<IOSnapshot> Children;
        }

        private static List<IOSnapshot> Snapshot(IEnumerable<VmIO> ios)
        {
            return ios.OfType<DynamicVmIO>().Select(p => new IOSnapshot { Name = p.Name, TypeName = p.TypeName, Visible = p.Visible, Children = Snapshot(p.Children) }).ToList();
        }

        /// <summary>Records the change of the dynamic inputs since the last record as an undo step.</summary>
        internal void RegisterInputIOToIoc()
        {
            RegisterIOToIoc(true);
        }

        internal void RegisterOutputIOToIoc()
        {
            RegisterIOToIoc(false);
        }

        private void RegisterIOToIoc(bool isInput)
        {
            var now = Snapshot(isInput ? Inputs : Outputs);
            var old = isInput ? lastInputs : lastOutputs;
            if (isInput) lastInputs = now; else lastOutputs = now;
            string desc = $"{Apps.Localization.AppLocalizationService.GetLang("修改")}{FullName}";
            Ioc.Get<IUnRedoService>()?.Register(new DynamicIOUnRedoOperation(DynamicIO_Redo, DynamicIO_Undo,
                new UnRedo_DynamicIOData { ModuleID = ID, IsAllIO = true, OldValue = old, NewValue = now, IsInput = isInput, FullName = FullName },
                DynamicIO_Update), desc);
        }

        private void DynamicIO_Undo(UnRedo_DynamicIOData data, IUnRedoParams unRedoParams)
        {
            ApplyIOSnapshot(data.IsInput, data.OldValue as List<IOSnapshot>);
        }

        private void DynamicIO_Redo(UnRedo_DynamicIOData data, IUnRedoParams unRedoParams)
        {
            ApplyIOSnapshot(data.IsInput, data.NewValue as List<IOSnapshot>);
        }

        private void DynamicIO_Update(UnRedo_DynamicIOData data)
        {
            data.NewValue = Snapshot(data.IsInput ? Inputs : Outputs);
        }

        /// <summary>Gives the dynamic IOs the names, types and visibility of the snapshot; each change resends the list.</summary>
        private void ApplyIOSnapshot(bool isInput, List<IOSnapshot> snapshot)
        {
            if (snapshot == null) return;
            var collection = isInput ? Inputs : Outputs;
            var ios = collection.OfType<DynamicVmIO>().ToList();
            for (int i = ios.Count - 1; i >= snapshot.Count; i--)
                collection.Remove(ios[i]);
            for (int i = 0; i < snapshot.Count; i++)
            {
                if (i < ios.Count)
                {
                    ios[i].Name = snapshot[i].Name;
                    ios[i].TypeName = snapshot[i].TypeName;
                    ios[i].Visible = snapshot[i].Visible;
                }
                else
                {
                    collection.Add(new DynamicVmIO { Name = snapshot[i].Name, TypeName = snapshot[i].TypeName, Root = this });
                }
            }
            if (isInput) lastInputs = snapshot; else lastOutputs = snapshot;
        }

        /// <summary>Each leaf input with the output and index IO it is linked to.</summary>
        internal List<Tuple<string, VmIO, VmIO>> GetModuleAllSubscribe()
        {
            return Inputs.GetAllLeafIO().Select(p => Tuple.Create(p.Name, p.RelateIO, p.RelateIndex)).ToList();
        }

        internal void SetModuleAllSubscribe(List<Tuple<string, VmIO, VmIO>> subscribes)
        {
            if (subscribes == null) return;
            foreach (var sub in subscribes)
            {
                var input = Inputs.GetLeafIO(sub.Item1);
                if (input == null) continue;
                input.RelateIO = sub.Item2;
                input.RelateIndex = sub.Item3;
            }
        }
        #endregion

        #region 运行与结果
        /// <summary>Runs the module once on the server.</summary>
        public virtual void Run()
        {
            IsRunning = true;
            try
            {
                ServerSDKManager.serverSDKManager.mModuleManager.SyncSelfRun(ID);
            }
            finally
            {
                IsRunning = false;
            }
        }

        /// <summary>Applies a server status record (running or not).</summary>
        internal void SetModuleState(ImvsSdkDefine.IMVS_MODULE_STATUS_INFO state)
        {
            IsRunning = state.nRunningState != 0;
        }

        /// <summary>Stores a result of this module in its leaf IOs and tells the listeners.</summary>
        internal void OnModuleResult(ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX_Data result)
        {
            foreach (var info in result.pInfo)
            {
                var io = Outputs.GetLeafIO(info.strParamName) ?? Inputs.GetLeafIO(info.strParamName);
                io?.SetValue(ToValueArray(ModuleManager.GetValueFromServer(info)), result.nExecuteCount);
            }
            ExecuteCount = result.nExecuteCount;
            ModuleResultCallBackArrived?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A result value as int[], float[], string[] or one byte[] per value.</summary>
        private static object ToValueArray(object value)
        {
            if (value is ImvsSdkDefine.IMVS_MODULE_STRING_VALUE_EX[] strings)
                return strings.Select(p => p.strValue).ToArray();
            if (value is ImvsSdkDefine.IMVS_MODULE_CHUNK_VALUE_EX_Data[] chunks)
                return chunks.Select(p => p.GetData()).ToArray();
            return value;
        }

        internal virtual void RefreshResult()
        {
        }

        internal virtual void UpdateContinusRunStatus(bool isRun)
        {
            IsRunning = isRun;
        }

        internal virtual void OnModuleParamChanged(string key)
        {
        }

        public virtual void ReFlashReadyState()
        {
            (Parent as VmModuleSet)?.ReFlashReadyState(this);
        }

        public virtual void InvokeOnModuleIONameChanged(string oldName, string newName)
        {
        }

        public virtual void InvokeOnModuleDisplayParamNameChanged(string oldName, string newName)
        {
        }
        #endregion

        #region 形状结果
        /// <summary>
        /// The values of a composite output as rows: row i takes the i-th value of every leaf of
        /// the IO, in depth-first leaf order. Null when there is no such IO or no result.
        /// </summary>
        private List<object[]> GetCompositeRows(string ioName)
        {
            var io = Outputs.GetIO(ioName) ?? Outputs.GetLeafIO(ioName);
            if (io == null) return null;
            var columns = io.GetAllLeafIO().Select(p => p.Value as Array).ToList();
            if (columns.Count == 0 || columns.Any(p => p == null)) return null;
            int rows = columns.Min(p => p.Length);
            var result = new List<object[]>();
            for (int i = 0; i < rows; i++)
                result.Add(columns.Select(p => p.GetValue(i)).ToArray());
            return result;
        }

        private static float F(object[] row, int i) => Convert.ToSingle(row[i]);

        public IVmImageData GetVmIOImageValue(string ioName)
        {
            var rows = GetCompositeRows(ioName);
            if (rows == null || rows.Count == 0) return null;
            return VmImageData.FromRow(rows[0]);
        }

        public IVmPoint[] GetVmIOPointValue(string ioName)
        {
            return GetCompositeRows(ioName)?.Select(r => (IVmPoint)new VmPoint(F(r, 0), F(r, 1))).ToArray();
        }

        public IVmROIPolygon[] GetVmIOROIPolygonValue(string ioName)
        {
            // Leaves: point X, point Y; every row is one vertex of the one polygon.
            var rows = GetCompositeRows(ioName);
            if (rows == null) return null;
            return new IVmROIPolygon[] { new VmROIPolygon(rows.Select(r => (IVmPoint)new VmPoint(F(r, 0), F(r, 1))).ToArray()) };
        }

        public IVmLine[] GetVmIOLineValue(string ioName)
        {
            return GetCompositeRows(ioName)?.Select(r => (IVmLine)new VmLine(new VmPoint(F(r, 0), F(r, 1)), new VmPoint(F(r, 2), F(r, 3)))).ToArray();
        }

        public IVmCircle[] GetVmIOCircleValue(string ioName)
        {
            return GetCompositeRows(ioName)?.Select(r => (IVmCircle)new VmCircle(new VmPoint(F(r, 0), F(r, 1)), F(r, 2))).ToArray();
        }

        public IVmROIBox[] GetVmIORoiBoxValue(string ioName)
        {
            return GetCompositeRows(ioName)?.Select(r => (IVmROIBox)new VmROIBox(new VmPoint(F(r, 0), F(r, 1)), F(r, 2), F(r, 3), F(r, 4))).ToArray();
        }

        public IVmRect[] GetVmIORectValue(string ioName)
        {
            return GetCompositeRows(ioName)?.Select(r => (IVmRect)new VmRect(new VmPoint(F(r, 0), F(r, 1)), F(r, 2), F(r, 3))).ToArray();
        }

        public IVmFixture[] GetVmIOFixtureValue(string ioName)
        {
            return GetCompositeRows(ioName)?.Select(r => (IVmFixture)new VmFixture(
                new VmFixturePointInfo(new VmPoint(F(r, 0), F(r, 1)), F(r, 2), F(r, 3), F(r, 4)),
                new VmFixturePointInfo(new VmPoint(F(r, 5), F(r, 6)), F(r, 7), F(r, 8), F(r, 9)))).ToArray();
        }

        public IVmROIAnnulus[] GetVmIOROIAnnulusValue(string ioName)
        {
            return GetCompositeRows(ioName)?.Select(r => (IVmROIAnnulus)new VmROIAnnulus(new VmPoint(F(r, 0), F(r, 1)), F(r, 2), F(r, 3), F(r, 4), F(r, 5))).ToArray();
        }

        public IVmClassInfo[] GetVmIOClassInfoValue(string ioName)
        {
            return GetCompositeRows(ioName)?.Select(r => (IVmClassInfo)new VmClassInfo(Convert.ToString(r[0]), Convert.ToInt32(r[1]))).ToArray();
        }

        public IVmPixelImageData GetVmIOPixelImageValue(string ioName)
        {
            var io = Outputs.GetIO(ioName);
            if (io == null) return null;
            var image = io.Children.FirstOrDefault(p => p.TypeName == "IMAGE");
            var classInfo = io.Children.FirstOrDefault(p => p.TypeName == "CLASSINFO");
            if (image == null) return null;
            return new VmPixelImageData(GetVmIOImageValue(ioName + "." + image.Name) ?? ImageOf(image),
                classInfo == null ? new IVmClassInfo[0] : ClassInfosOf(classInfo));
        }

        private static IVmImageData ImageOf(VmIO image)
        {
            var columns = image.GetAllLeafIO().Select(p => p.Value as Array).ToList();
            if (columns.Count == 0 || columns.Any(p => p == null || p.Length == 0)) return null;
            return VmImageData.FromRow(columns.Select(p => p.GetValue(0)).ToArray());
        }

        private static IVmClassInfo[] ClassInfosOf(VmIO classInfo)
        {
            var columns = classInfo.GetAllLeafIO().Select(p => p.Value as Array).ToList();
            if (columns.Count < 2 || columns.Any(p => p == null)) return new IVmClassInfo[0];
            int rows = columns.Min(p => p.Length);
            return Enumerable.Range(0, rows).Select(i => (IVmClassInfo)new VmClassInfo(Convert.ToString(columns[0].GetValue(i)), Convert.ToInt32(columns[1].GetValue(i)))).ToArray();
        }

        public IVmPosture[] GetVmIOPostureValue(string ioName)
        {
            return GetCompositeRows(ioName)?.Select(r => (IVmPosture)new VmPosture(new VmPoint(F(r, 0), F(r, 1)), F(r, 2))).ToArray();
        }
        #endregion

        #region 复制、导入导出
        /// <summary>Finishes a copy: copyInfo maps every copied module to its copy (this one).</summary>
        internal void ModulePaste(Dictionary<object, object> copyInfo)
        {
            var source = copyInfo.FirstOrDefault(p => p.Value == this).Key as VmModule;
            if (source == null) return;
            Paste(source, copyInfo);
        }

        /// <summary>Links the copy's inputs like the source's, mapping sources that were copied too.</summary>
        protected virtual void Paste(VmModule oldMode, object moduMap)
        {
            PasteIO(oldMode.Inputs, Inputs, moduMap as Dictionary<object, object>);
        }

        internal void ModulePasteFinish(Dictionary<object, object> copyInfo)
        {
            LoadModuleRelateIO();
            ReFlashReadyState();
        }

        /// <summary>
        /// Links each target IO like the source IO of the same name. A link to a module that
        /// was copied too goes to the copy's IO of that name.
        /// </summary>
        internal void PasteIO(VmIOCollection source, VmIOCollection target, Dictionary<object, object> copyInfo)
        {
            foreach (var sourceIO in source.GetAllLeafIO())
            {
                var targetIO = target.GetLeafIO(sourceIO.Name);
                if (targetIO == null) continue;
                targetIO.RelateIO = Map(sourceIO.RelateIO, copyInfo);
                targetIO.RelateIndex = Map(sourceIO.RelateIndex, copyInfo);
            }
        }

        private static VmIO Map(VmIO io, Dictionary<object, object> copyInfo)
        {
            if (io?.Root != null && copyInfo.TryGetValue(io.Root, out var copy) && copy is VmModule module)
                return module.GetLeafIO(io.Name) ?? io;
            return io;
        }

        /// <summary>Exports the module for a copy or an undo snapshot; plain modules have no export.</summary>
        protected internal virtual object Export()
        {
            return null;
        }

        public virtual object Import(ImvsSdkDefine.IMVS_IMPORT_MODULE_DATA_INFO info, ModelBase moduset)
        {
            return null;
        }

        /// <summary>The module's model, for modules that keep one.</summary>
        public virtual byte[] GetModel()
        {
            return null;
        }

        public virtual void ImportModel(object model)
        {
        }

        /// <summary>Finishes the import of a module loaded from a file.</summary>
        public virtual void ImportProcess()
        {
            IsImportProcess = false;
            LoadModuleRelateIO();
        }

        public virtual string ExportFile(string path = null, string password = null, bool isExportAs = false, string initDir = null)
        {
            return null;
        }

        public virtual string SaveAs(string strPath, string strPassword = null)
        {
            return null;
        }
        #endregion

        #region 节点
        /// <summary>An IO of this module by name; "(a.b)" is a path through composite IOs.</summary>
        public override object GetNode(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;
            if (key.First() == '(' && key.Last() == ')')
            {
                var parts = key.Substring(1, key.Length - 2).Split('.');
                VmIO io = GetIO(parts[0]);
                for (int i = 1; i < parts.Length && io != null; i++)
                    io = io.Children.GetIO(parts[i]);
                return io;
            }
            return GetIO(key);
        }

        /// <summary>"[Display]" is the module's display page root; further segments are looked up in it.</summary>
        public object GetExternNode(string path)
        {
            if (!path.StartsWith("[Display]")) return null;
            object node = DisplayRoot;
            foreach (var key in path.Split('.').Skip(1))
                node = (node as IGetNode)?.GetNode(key);
            return node;
        }
        #endregion

        #region 释放
        /// <summary>Removes the module and its children from the solution's ID index.</summary>
        internal void RemoveFromAllModules()
        {
            VmModule removed;
            VmSolution.Instance.AllModules.TryRemove(ID, out removed);
            if (this is VmModuleSet set)
                set.DeleteInnerModules();
        }

        /// <summary>Drops the module's IO links and tells its set that it is gone.</summary>
        internal void CommonDispose()
        {
            IsOnDispose = true;
            foreach (var io in Inputs.ToList().Concat(Outputs.ToList()))
                io.Dispose();
            foreach (var pre in PreModules) pre.NextModules.Remove(this);
            foreach (var next in NextModules) next.PreModules.Remove(this);
            (Parent as VmModuleSet)?.UnSubInnerModule(this);
            ReFlashReadyState();
        }

        protected virtual void CloseModuleInterface()
        {
        }

        /// <summary>Deletes the module: its server side, its links and its place in its set.</summary>
        public virtual void Dispose()
        {
            if (disposedValue) return;
            CloseModuleInterface();
            RemoveFromAllModules();
            CommonDispose();
            (Parent as VmModuleSet)?.Modules.Remove(this);
            disposedValue = true;
        }
        #endregion
    }
}
