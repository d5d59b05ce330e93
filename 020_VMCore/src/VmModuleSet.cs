/*
 * Abstract base for a module that holds child modules. It builds its Modules collection lazily
 * from the server SDK's first-layer module tree, then attaches each child's source and target
 * index data, canvas position and enable state. Child instances are created by reflection from
 * per-module assemblies named {name}Cs.dll and {name}Control.dll, found through
 * VmSolution.ModulePathList or by scanning the Module(sp)\x64 subfolders. The names of unready
 * children are kept as a semicolon-joined list in UserData and set this set's IsReady. The class
 * also resolves modules by name or ID, pastes and imports modules, and sets run state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Apps.ErrorCode;
using Apps.Localization;
using VM.PlatformSDKCS;
using VMControls.Interface;
using VMControls.Interface.Attributes;
using VM.Core;
using VM.Utility;
using Dorderix.Util;
using Apps.Log;
using DaltaNor.Common;
using System.Reflection;
using StringUtil = VM.PlatformSDKCS.StringUtil;

namespace VM.Core
{
    /// <summary>
    /// The unready-module properties implement IVmModuleSet explicitly, so callers reach them only
    /// through that interface.
    /// </summary>
    public abstract class VmModuleSet : VmModule, IVmModuleSet
    {
        #region 变量

        /// <summary>
        /// Guards the first lazy load of Modules and the double-checked creation in
        /// CreateLinkModule, so both share one lock per set.
        /// </summary>
        readonly object syncObject = new object();
        /// <summary>
        /// Children created early by CreateLinkModule, keyed by their ID. LoadModules looks them up
        /// by SDK node ID and reuses the same instance instead of building a second one for that
        /// node. Once any were present, LoadModules replaces the dictionary with an empty one.
        /// </summary>
        private Dictionary<uint, VmModule> _preGenerateModules = new Dictionary<uint, VmModule>();
        #endregion 变量

        #region 构造

        public VmModuleSet() { }

        /// <summary>
        /// 创建模块集
        /// </summary>
        /// <param name="param"></param>
        /// <param name="typeName"></param>
        public VmModuleSet(object param, string typeName) : base(param, typeName)
        {
        }
        protected VmModuleSet(ImvsSdkDefine.IMVS_MODULE_INFO module) : base(module) { }

        #endregion 构造

        /// <summary>
        /// 刷新就绪状态
        /// </summary>
        public override void ReFlashReadyState()
        {
        }

        /// <summary>
        /// Cache of child names whose IsReady is false. It stays null until first use and is filled
        /// from UserData, so it survives a reload of the set.
        /// </summary>
        private List<string> _unReadyModuleNames;

        /// <summary>
        /// Every read goes through initUnReadyModuleNames, so callers never see null.
        /// </summary>
        private List<string> UnReadyModuleNames
        {
            get
            {
                if (_unReadyModuleNames == null) {
                    initUnReadyModuleNames();
                }
                return _unReadyModuleNames;
            }
        }

        /// <summary>
        /// Decodes the stored bytes as UTF-8, splits them on ';' and drops empty entries.
        /// Enumerable.Except also drops repeated names, so "A;A;B;" becomes ["A","B"]. It does
        /// nothing once the cache exists, so repeated calls are cheap.
        /// </summary>
        private void initUnReadyModuleNames()
        {
            if (_unReadyModuleNames == null)
            {
                // A missing record leaves the cache as an empty list rather than null.
                byte[] unReadyModuName = UserData["UnReadyModuleNames"];
                if (unReadyModuName == null)
                {
                    _unReadyModuleNames = new List<string>();
                    return;
                }
                _unReadyModuleNames = StringUtil.UTF8GetString(unReadyModuName).Split(';').Except(new[] { "" }).ToList();
            }
        }

        #region IVmModuleSet 成员

        /// <summary>
        /// 未就绪的模块ID
        /// </summary>
        [AttrCateg("DebugPro")]
        [AttrName("UnReadyModuleID")]
        [AttrDescription("UnReadyModuleID_Tip")]
        [AttrDesignType(DesignType.Display)]
        uint IVmModuleSet.UnReadyModuleID
        {
            // Maps the first unready name to the ID of the direct child with that Name. It returns
            // 0 when no name is recorded or no child carries it.
            get
            {
                var moduName = ((IVmModuleSet)this).UnReadyModuleName;
                if (!string.IsNullOrEmpty(moduName))
                {
                    // Reading Modules here can trigger the lazy load of the children.
                    var module = Modules.FirstOrDefault(p => p.Name == moduName);
                    return (uint)(module == null ? 0 : module.ID);
                }
                return 0;
            }
        }

        /// <summary>
        /// 未就绪的模块名称
        /// </summary>
        [AttrCateg("DebugPro")]
        [AttrName("UnReadyModuleName")]
        [AttrDescription("UnReadyModuleName_Tip")]
        [AttrDesignType(DesignType.Display)]
        string IVmModuleSet.UnReadyModuleName
        {
            get
            {
                // Only the first recorded name is shown, so the order of the list decides which
                // child is reported.
                return UnReadyModuleNames?.FirstOrDefault();
            }
        }

        #endregion

        /// <summary>
        /// Called after a child is renamed. It updates the stored entry only while that child is
        /// unready.
        /// </summary>
        internal void ReFlashReadyInfoOfName(VmModule node, string oldName)
        {
            initUnReadyModuleNames();
            // IsReady is a nullable bool, so both true and null return here. Only an explicit
            // false keeps the entry.
            if (node.IsReady != false) return;
            int index = -1;
            // The old name is replaced in place, so the child keeps its position and
            // UnReadyModuleName reports the same child under its new name. The list is then
            // written back to UserData and the change is raised.
            if ((index = UnReadyModuleNames.IndexOf(oldName)) >= 0)
            {
                UnReadyModuleNames[index] = node.Name;
                UserData["UnReadyModuleNames"] = StringUtil.UTF8GetBytesPadZero(string.Join(";", UnReadyModuleNames));
                OnPropertyChanged("UnReadyModuleName");
            }
        }

        /// <summary>
        /// Entry point for a child to report a change in its own ready state. This set's IsReady is
        /// then recomputed.
        /// </summary>
        internal void ReFlashReadyState(VmModule node)
        {
            RecordToUnReady(node);
        }

        /// <summary>
        /// Keeps the list in step with one child, then derives this set's IsReady. UserData is
        /// rewritten and UnReadyModuleName is raised only when the list actually changes.
        /// </summary>
        private void RecordToUnReady(VmModule node)
        {
            initUnReadyModuleNames();
            // A child that is ready, has no ready state (null), or is being disposed is taken out
            // of the list. Only an explicit false adds it, and only once.
            if (node.IsReady != false || node.IsOnDispose)
            {
                if (UnReadyModuleNames.Contains(node.Name))
                {
                    UnReadyModuleNames.Remove(node.Name);
                    UserData["UnReadyModuleNames"] = StringUtil.UTF8GetBytesPadZero(string.Join(";", UnReadyModuleNames));
                    OnPropertyChanged("UnReadyModuleName");
                }
            }
            else
            {
                if (!UnReadyModuleNames.Contains(node.Name))
                {
                    UnReadyModuleNames.Add(node.Name);
                    UserData["UnReadyModuleNames"] = StringUtil.UTF8GetBytesPadZero(string.Join(";", UnReadyModuleNames));
                    OnPropertyChanged("UnReadyModuleName");
                }

            }
            // IsReady becomes null when no child is left outside disposal. Otherwise it is true
            // only when no unready name remains. Example: three live children with one recorded
            // name gives false.
            if (Modules.Count(p => !p.IsOnDispose) == 0)
                IsReady = null;
            else
                IsReady = UnReadyModuleNames.Count() == 0;
        }


        #region 模块集合

        /// <summary>
        /// 所有下层模块集
        /// </summary>
        [PersistIndex]
        public VmModuleCollection<VmModule> Modules
        {
            // Lazy load on first read: children, then connections, then pending process imports.
            get
            {
                if (!modules_IsLoaded)
                {
                    // The flag is set before LoadModules runs. Reads of Modules made during
                    // loading therefore return _Modules as it stands instead of starting another
                    // load.
                    lock (syncObject)
                    {
                        LogHelper.Info($"当前流程的hash{this.GetHashCode()}当前方案的hash{this.GetHashCode()},当前堆栈{new StackTrace().ToString()}");
                        modules_IsLoaded = true;
                        // Marks the undo/redo service as lazy loading for the whole sequence,
                        // including connections and imports. The mark is cleared at the end.
                        Ioc.Get<IUnRedoService>()?.SetIsLaziLoading(true);
                        {
                            LoadModules();
                        }
                    }
                    // Runs after LoadModules has replaced _Modules through the setter, so it sees
                    // the new children. It runs outside the lock.
                    LoadConnections(_Modules);
                    foreach (var module in _Modules)
                    {
                        // Children flagged for import finish their import only after their
                        // connections and positions are loaded.
                        if (module.IsImportProcess)
                        {
                            module.ImportProcess();
                        }
                    }

                    Ioc.Get<IUnRedoService>()?.SetIsLaziLoading(false);
                }
                return _Modules;
            }
            // Also raises Children, because IChildren.Children exposes this same collection.
            set
            {
                this.SetProperty(ref _Modules, value);
                OnPropertyChanged("Children");
            }
        }
        /// <summary>
        /// Starts empty. It holds the loaded children only after the first read of Modules, or
        /// after a set through the property.
        /// </summary>
        VmModuleCollection<VmModule> _Modules = new VmModuleCollection<VmModule>();
        bool modules_IsLoaded = false;


        /// <summary>
        /// Reading Children goes through the Modules getter, so it can also trigger the lazy load.
        /// </summary>
        IList IChildren.Children => Modules;


        /// <summary>
        /// 删除内部模块
        /// </summary>
        public void DeleteInnerModules()
        {
            foreach (var module in Modules)
            {
                VmModule vmModule;
                VmSolution.Instance.AllModules.TryRemove(module.ID, out vmModule);
                if (module is VmModuleSet)
                {
                    (module as VmModuleSet).DeleteInnerModules();
                }
            }
        }



        /// <summary>
        /// 加载模块
        /// </summary>
        protected virtual void LoadModules()
        {
            // 1u is the object type passed for process nodes; GetLinkStackInner and
            // GetSolAllModule use 20u for group nodes.
            LoadModules(1u);
        }

        /// <summary>
        /// Asks the SDK for the direct children of this set's ID and builds a new collection. If
        /// the SDK returns no tree, Modules is left as it was. A VmException from the SDK is logged
        /// and not rethrown.
        /// </summary>
        protected void LoadModules(uint parentCode)
        {
            try
            {
                var childNodeInfo = ServerSDKManager.serverSDKManager.mProcessManager.
                                     GetFirstLayerModuleTree(ID, parentCode);
                var modules = new VmModuleCollection<VmModule>();
                if (childNodeInfo != null)
                {
                    for (int i = 0; i < childNodeInfo.Value.nChildNodeNum; i++)
                    {
                        var module = childNodeInfo.Value.astChildNodeInfo[i];
                        // A child that fails to build is logged with its node ID and display name
                        // and then skipped. The other children still load.
                        try
                        {
                            {
                                bool isPreGenerate = _preGenerateModules.ContainsKey(module.nNodeID);
                                var moduleObject = isPreGenerate ? _preGenerateModules[module.nNodeID] : CreatModuleByInfo(module);
                                // Pre-generated children already received PreAddModuleTo in
                                // CreateLinkModule, so only new instances are attached here.
                                if (!isPreGenerate) moduleObject.PreAddModuleTo(this);
                                modules.Add(moduleObject);
                            }
                        }
                        catch (Exception ex)
                        {
                            string errMsg = module.nNodeID.ToString() + " " + Dorderix.Util.StringUtil.UTF8GetString(module.strDisplayName) + ", " + ex.Message;
                            errMsg += "\r\n" + ex.StackTrace;
                            LogHelper.Error("Create module error: " + errMsg);
                        }
                    }
                    // After the loop, the early-created instances have been handed over, so the
                    // dictionary starts empty for later links.
                    if (_preGenerateModules.Count > 0)
                        _preGenerateModules = new Dictionary<uint, VmModule>();


                    // Running state is queried only outside solution loading and only for a
                    // non-empty set. The i-th returned status is applied to modules[i], so this
                    // relies on the SDK answering in the order of the ID array.
                    if (!VmSolution.IsLoading && modules.Count > 0)
                    {
                        var runningState = ServerSDKManager.serverSDKManager.mProcessManager.QueryModuleRunningState(modules.Select(p => p.ID).ToArray());
                        if (runningState != null)
                            for (int i = 0; i < runningState.Value.nNum; i++)
                            {
                                var state = runningState.Value.pstModuleStatuInfo[i];
                                modules[i].SetModuleState(state);
                            }

                    }

                    // Assigning through the property raises change events for both Modules and
                    // Children.
                    Modules = modules;
                }
            }
            catch (VmException ex)
            {
                // The error code is written in hexadecimal; 255 prints as "FF".
                string errMsg = AppLocalizationService.GetLang("errCode:") + string.Format("{0:X}", ex.errorCode) + "\r\n";
                errMsg += AppLocalizationService.GetLang("errInfo:") + ErrorCodeInfo.GetErrorInfo(ex.errorCode);
                LogHelper.Error("GetFirstLayerModuleTree error: " + errMsg);
            }
        }




        #region 连接关系


        /// <summary>
        /// 加载连接关系
        /// </summary>
        /// <param name="modules"></param>
        protected void LoadConnections(VmModuleCollection<VmModule> modules)
        {
            // Attaches index data, positions and enable state read from the SDK to the given
            // modules. An empty or null collection returns at once.
            if (modules == null || modules.Count == 0) return;
            // The SDK ID list has 1024 slots, so the collection must hold at most that many
            // modules.
            var list = new ImvsSdkDefine.IMVS_MODULE_ID_LIST() { anModuleId = new uint[1024], nReserved = new uint[4] };
            list.nNum = modules.Count;
            int index = 0;
            foreach (var module in modules)
            {
                list.anModuleId[index++] = module.ID;
            }

            try
            {
                //获取内部连接
                ImvsSdkDefine.IMVS_UIPARAM_INFO_LIST sourceLists = ServerSDKManager.serverSDKManager.mModuleManager.FuzzyQueryUIParamValue(list, "SourceIndex", true);
                for (int i = 0; i < sourceLists.nNum; i++)
                {
                    var paramInfo = sourceLists.astUiParamInfo[i];
                    var module = modules.FirstOrDefault(p => p.ID == (ulong)paramInfo.nObjectId);
                    if (module != null)
                    {
                        for (int j = 0; j < paramInfo.nValNum; j++)
                        {
                            var val = paramInfo.astParamVal[j];
                            var indexData = new IndexData { bIsLoad = true };
                            indexData.strParamKey = StringUtil.UTF8GetString(val.strParamName);
                            indexData.pParamValue = new byte[val.nLen];
                            System.Runtime.InteropServices.Marshal.Copy(val.pData, indexData.pParamValue, 0, (int)val.nLen);
                            module.SourceIndexList.Add(indexData);
                        }
                    }
                }
                //获取外部连接
                ImvsSdkDefine.IMVS_UIPARAM_INFO_LIST targetLists = ServerSDKManager.serverSDKManager.mModuleManager.FuzzyQueryUIParamValue(list, "TargetIndex", true);
                for (int i = 0; i < targetLists.nNum; i++)
                {
                    var paramInfo = targetLists.astUiParamInfo[i];
                    var module = modules.FirstOrDefault(p => p.ID == (ulong)paramInfo.nObjectId);
                    if (module != null)
                    {
                        for (int j = 0; j < paramInfo.nValNum; j++)
                        {
                            var val = paramInfo.astParamVal[j];
                            var indexData = new IndexData { bIsLoad = true };
                            indexData.strParamKey = StringUtil.UTF8GetString(val.strParamName);
                            indexData.pParamValue = new byte[val.nLen];
                            System.Runtime.InteropServices.Marshal.Copy(val.pData, indexData.pParamValue, 0, (int)val.nLen);
                            module.TargetIndexList.Add(indexData);
                        }
                    }
                }

                //获取位置
                ImvsSdkDefine.IMVS_UIPARAM_INFO_LIST positionLists = ServerSDKManager.serverSDKManager.mModuleManager.FuzzyQueryUIParamValue(list, "Position", false);
                for (int i = 0; i < positionLists.nNum; i++)
                {
                    var paramInfo = positionLists.astUiParamInfo[i];
                    var module = modules.FirstOrDefault(p => p.ID == (ulong)paramInfo.nObjectId);
                    if (module != null && paramInfo.nValNum > 0)
                    {
                        var val = paramInfo.astParamVal[0];
                        byte[] data = new byte[val.nLen];
                        System.Runtime.InteropServices.Marshal.Copy(val.pData, data, 0, (int)val.nLen);
                        module.Position = ExternalCallHelper.BytesToStruct<Point>(data, 0, data.Length);
                    }
                }
                // A second ID list leaves out IVmProcedure children, so enable state is queried
                // only for other modules. An empty list skips the SDK call.
                list = new ImvsSdkDefine.IMVS_MODULE_ID_LIST() { anModuleId = new uint[1024], nReserved = new uint[4] };
                int mIndex = 0;
                foreach (var module in modules)
                {
                    if (module is IVmProcedure) continue;
                    list.anModuleId[mIndex++] = module.ID;
                }
                list.nNum = mIndex;

                if (mIndex > 0)
                {
                    // Holds the solution-wide _silentObject lock for the query and the writes, so
                    // they run one at a time with other code that holds that lock.
                    lock (VmSolution._silentObject)
                    {
                        var states = ServerSDKManager.serverSDKManager.mModuleManager.GetMultiModuEnableState(list);
                        for (int i = 0; i < states.Value.nNum; i++)
                        {
                            var stateInfo = states.Value.astModuState[i];
                            var module = modules.FirstOrDefault(p => p.ID == stateInfo.nModuleId);
                            if (module != null)
                            {
                                // nEnable 0 marks the module forbidden; any other value clears it.
                                // bInitForbidden is reset in both cases.
                                module.isForbidden = stateInfo.nEnable == 0;
                                module.bInitForbidden = false;
                            }
                        }
                    }
                }
            }
            catch (VmException ex)
            {
                string errMsg = AppLocalizationService.GetLang("errCode:") + string.Format("{0:X}", ex.errorCode) + "\r\n";
                errMsg += AppLocalizationService.GetLang("errInfo:") + ErrorCodeInfo.GetErrorInfo(ex.errorCode);
                LogHelper.Error("LoadConnections error:" + errMsg);
            }
        }

        #endregion
        /// <summary>
        /// 通过模块类型及信息实例化模块
        /// </summary>
        /// <param name="proInfo"></param>
        /// <returns></returns>
        protected static VmModule CreatModuleByInfo(ImvsSdkDefine.IMVS_PROCESS_INFO proInfo)
        {
            // Every process uses the fixed name "ProcedureModule" for assembly lookup, whatever
            // its own name.
            var proName = "ProcedureModule";
            var module = CreateModuleToolRe(proName, proInfo);
            module.StrModuleName = proName;
            return module;
        }

        /// <summary>
        /// 通过模块类型及信息实例化模块
        /// </summary>
        /// <param name="proInfo"></param>
        /// <returns></returns>
        internal static VmModule CreatModuleByInfo(ImvsSdkDefine.IMVS_MODULE_INFO proInfo)
        {

            // The SDK's module type name selects the assemblies to load and is also stored as
            // StrModuleName.
            var name = StringUtil.UTF8GetString(proInfo.strModuleName);
            var module = CreateModuleToolRe(name, proInfo);
            module.StrModuleName = name;
            return module;
        }



        /// <summary>
        /// 根据模块类型添加模块
        /// </summary>
        /// <param name="proInfo"></param>
        /// <returns></returns>
        internal VmProcedure AddModuleByInfo(ImvsSdkDefine.IMVS_PROCESS_INFO proInfo, object calibData = null)
        {
            // The lazy-loading mark covers only creation and calibration setup; it is cleared
            // before the collection is touched.
            Ioc.Get<IUnRedoService>()?.SetIsLaziLoading(true);
            var module = CreatModuleByInfo(proInfo);
            // Calibration data is attached only when the new module is an IVmProcedure. The
            // procedure is then put in boot mode, and data that is an IParent gets the procedure
            // as its Parent.
            if (calibData != null && module as IVmProcedure is IVmProcedure ipro)
            {
                ipro.CalibrationData = calibData;
                ipro.IsBootMode = true;
                if (calibData is IParent cali)
                {
                    cali.Parent = ipro;
                }
            }
            Ioc.Get<IUnRedoService>()?.SetIsLaziLoading(false);
            // Reading Modules can trigger the lazy load. The new module is added unless a child
            // with the same Name and ID is already there. Either way the new instance is returned,
            // as a VmProcedure or null.
            List<VmModule> vmModules = Modules.ToList();
            if (vmModules.FirstOrDefault(x => x.Name == module.Name && x.ID == module.ID) == null)
            {
                vmModules.Add(module);
            }
            // A new collection is assigned instead of editing the old one, so the setter raises
            // Modules and Children.
            Modules = new VmModuleCollection<VmModule>(vmModules);
            Ioc.Get<IUnRedoService>()?.SetCopyStatus("true");
            return module as VmProcedure;
        }



        /// <summary>
        /// 根据模块类型添加模块
        /// </summary>
        /// <param name="proInfo"></param>
        /// <returns></returns>
        internal VmModule AddModuleByInfo(ImvsSdkDefine.IMVS_MODULE_INFO proInfo)
        {
            // Same add-if-absent rule as the procedure overload, without the calibration or
            // undo-service steps.
            var module = CreatModuleByInfo(proInfo);
            List<VmModule> vmModules = Modules.ToList();
            if (vmModules.FirstOrDefault(x => x.Name == module.Name && x.ID == module.ID) == null)
            {
                vmModules.Add(module);
            }
            Modules = new VmModuleCollection<VmModule>(vmModules);
            return module;
        }

        /// <summary>
        /// Resolves the module's Cs and Control assemblies and instantiates the first type in the
        /// Cs assembly that derives from VmModule, passing proInfo. When no Cs assembly can be
        /// found, it falls back to a plain VM.Core.VmModule built from (proInfo, moduleName).
        /// </summary>
        private static VmModule CreateModuleToolRe(string moduleName, object proInfo)
        {
            string dirPath = string.Empty;
            Assembly assemblyCs = null;
            Assembly assemblyControl = null;


            // A path already cached in ModulePathList is tried first, through
            // GetAssemblyByFileName.
            if (VmSolution.ModulePathList.Keys.Contains(moduleName))
            {
                assemblyCs = ActivatorWrap.GetAssemblyByFileName(string.Format(
                        "{0}\\{1}Cs.dll",
                         VmSolution.ModulePathList[moduleName],
                       moduleName));
                assemblyControl = ActivatorWrap.GetAssemblyByFileName(string.Format(
                        "{0}\\{1}Control.dll",
                         VmSolution.ModulePathList[moduleName],
                       moduleName));
            }
            if (assemblyCs == null || assemblyControl == null)
            {

                if (VmSolution.ModulePathList.Keys.Contains(moduleName))
                {
                    dirPath = VmSolution.ModulePathList[moduleName];
                }
                else
                {
                    // Scans each subfolder of Module(sp)\x64 under the current path for a child
                    // folder named moduleName. The first match is cached. Example: module "Blob"
                    // under x64\Vision\Blob gives dirPath x64\Vision\Blob. When nothing matches,
                    // dirPath stays empty and the File.Exists checks below find nothing to load.
                    DirectoryInfo di = new DirectoryInfo(Utility.SingleInstance.CurrentPathHelper.Instance.GetCurrentPath() + "\\Module(sp)\\x64");//新增 支持当前程序集的动态库
                    var directoryList = di.GetDirectories();
                    foreach (DirectoryInfo diChildren in directoryList)
                    {
                        if (diChildren.GetDirectories().Select(p => p.Name).Contains(moduleName))
                        {
                            dirPath = diChildren.FullName + "\\" + moduleName;
                            VmSolution.ModulePathList.Add(moduleName, dirPath);
                            break;
                        }
                    }

                }

                if (assemblyCs == null)
                {
                    if (File.Exists(string.Format("{0}\\{1}Cs.dll",
                        dirPath,
                        moduleName)))
                    {
                        ActivatorWrap.LoadAssembly(string.Format("{0}\\{1}Cs.dll",
                            dirPath,
                            moduleName), true);
                        // After loading, the assembly is fetched again by file name from the
                        // directory just cached in ModulePathList.
                        if (assemblyCs == null)
                            assemblyCs = ActivatorWrap.GetAssemblyByFileName(string.Format(
                       "{0}\\{1}Cs.dll",
                        VmSolution.ModulePathList[moduleName],
                      moduleName));
                    }
                }
                if (assemblyControl == null)
                {
                    // The libraries listed in Librarys.Config are loaded before the Control
                    // assembly, each only if the file exists.
                    string libsConfigPath = string.Format("{0}\\Librarys.Config", dirPath);
                    if (File.Exists(libsConfigPath))
                    {
                        var libs = GetLibs(libsConfigPath);
                        libs.ToList().ForEach(p =>
                        {
                            string fileName = string.Format("{0}\\{1}", dirPath, p);
                            if (File.Exists(fileName))
                            {
                                ActivatorWrap.LoadAssembly(fileName, true);
                            }
                        });
                    }
                    if (File.Exists(string.Format("{0}\\{1}Control.dll",
                              dirPath,
                              moduleName)))
                    {
                        ActivatorWrap.LoadAssembly(string.Format("{0}\\{1}Control.dll",
                       dirPath,
                       moduleName), true);
                    }

                }

            }
            if (assemblyCs == null)
            {
                //材料模块没有处理流程所以架构中要创建正常的流程
                return ActivatorWrap.CreateInstance("VM.Core.VmModule", new object[] { proInfo, moduleName }) as VmModule;
            }
            // Takes the first type GetTypes returns that is assignable to VmModule, so each Cs
            // assembly is expected to define one such type.
            var moduleType = assemblyCs.GetTypes().FirstOrDefault(p => typeof(VmModule).IsAssignableFrom(p));
            return ActivatorWrap.CreateInstance(moduleType, new object[] { proInfo }) as VmModule;
        }

        /// <summary>
        /// 根据模块名称创建模块
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="proInfo"></param>
        /// <returns></returns>
        private static VmModule CreateModuleTool(string moduleName, object proInfo)
        {
            string dirPath = string.Empty;
            Assembly assemblyCs = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(p => string.Equals(p.GetName().Name, string.Format("{0}Cs", moduleName)));
            Assembly assemblyControl = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(p => string.Equals(p.GetName().Name, string.Format("{0}Control", moduleName)));

            if (assemblyCs == null || assemblyControl == null)
            {

                if (VmSolution.ModulePathList.Keys.Contains(moduleName))
                {
                    dirPath = VmSolution.ModulePathList[moduleName];
                }
                else
                {
                    if (VmSolution.ModuleDireCache.ContainsKey(moduleName))
                    {
                        dirPath = string.Format("{0}", VmSolution.ModuleDireCache[moduleName]);
                        VmSolution.ModulePathList.Add(moduleName, dirPath);
                    }
                    else
                    {
                        DirectoryInfo di = new DirectoryInfo(Utility.SingleInstance.CurrentPathHelper.Instance.GetCurrentPath() + "\\Module(sp)\\x64");//新增 支持当前程序集的动态库
                        var directoryList = di.GetDirectories();
                        foreach (DirectoryInfo diChildren in directoryList)
                        {
                            if (diChildren.GetDirectories().Select(p => p.Name).Contains(moduleName))
                            {
                                dirPath = diChildren.FullName + "\\" + moduleName;
                                VmSolution.ModulePathList.Add(moduleName, dirPath);
                                break;
                            }
                        }
                    }
                }
                //先加载运行库
                if (assemblyCs == null)
                {
                    if (File.Exists(string.Format("{0}\\{1}Cs.dll",
                        dirPath,
                        moduleName)))
                    {
                        ActivatorWrap.LoadAssembly(string.Format("{0}\\{1}Cs.dll",
                            dirPath,
                            moduleName), true);
                        // After LoadAssembly, the AppDomain is searched again, so the Cs assembly
                        // must load under the simple name {name}Cs.
                        if (assemblyCs == null)
                            assemblyCs = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(p => string.Equals(p.GetName().Name, string.Format("{0}Cs", moduleName)));
                    }
                }


                if (assemblyControl == null)
                {
                    if (File.Exists(string.Format("{0}\\{1}Control.dll",
                              dirPath,
                              moduleName)))
                    {
                        ActivatorWrap.LoadAssembly(string.Format("{0}\\{1}Control.dll",
                       dirPath,
                       moduleName), true);
                    }
                    string libsConfigPath = string.Format("{0}\\Librarys.Config", dirPath);
                    if (File.Exists(libsConfigPath))
                    {
                        var libs = GetLibs(libsConfigPath);
                        libs.ToList().ForEach(p =>
                        {
                            string fileName = string.Format("{0}\\{1}", dirPath, p);
                            if (File.Exists(fileName))
                            {
                                ActivatorWrap.LoadAssembly(fileName, true);
                            }
                        });
                    }
                }
            }
            if (assemblyCs == null)
            {
                //材料模块没有处理流程所以架构中要创建正常的流程
                return ActivatorWrap.CreateInstance("VM.Core.VmModule", new object[] { proInfo, moduleName }) as VmModule;
            }


            var moduleType = assemblyCs.GetTypes().FirstOrDefault(p => typeof(VmModule).IsAssignableFrom(p));
            return ActivatorWrap.CreateInstance(moduleType, new object[] { proInfo }) as VmModule;
        }
        /// <summary>
        /// Reads the whole config file. Any read error is rethrown as an Exception carrying the
        /// message and the file path. Entries must be separated by CR or CRLF.
        /// </summary>
        internal static string[] GetLibs(string libPath)
        {
            TextReader reader = null;
            string text = null;
            try
            {
                reader = File.OpenText(libPath);
                text = reader.ReadToEnd();
            }
            catch (Exception ex)
            {
                throw new Exception("加载动态库配置文件异常:" + ex.Message + "\r\n配置文件:" + libPath);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

            }
            // Example: "a.dll\r\nb.dll\r\n" trims to "a.dll\r\nb.dll", loses '\n', and splits on
            // '\r' into ["a.dll","b.dll"].
            text = text.Trim().Replace("\n", "");
            return text.Split('\r');
        }



        /// <summary>
        /// 取消某一个模块的订阅关系
        /// </summary>
        /// <param name="preModule"></param>
        internal void UnSubInnerModule(VmModule preModule)
        {
            Outputs.GetAllLeafIO().ToList().ForEach(io =>
            {
                if (io.RelateIO != null && preModule == io.RelateIO.Root)
                {
                    io.RelateIO = null;
                }
            });
        }

        /// <summary>
        /// 导出模块
        /// </summary>
        /// <returns></returns>
        protected internal override object Export()
        {
            return null;
        }

        /// <summary>
        /// 导入模块
        /// </summary>
        /// <param name="info">数据</param>
        /// <param name="moduset">所属模块集</param>
        /// <returns></returns>
        public override object Import(ImvsSdkDefine.IMVS_IMPORT_MODULE_DATA_INFO info, ModelBase moduset)
        {
            return null;
        }

        /// <summary>
        /// 导入模块
        /// </summary>
        /// <param name="moduDataInfo"></param>
        public void ImportModule(VmModuleDataInfo moduDataInfo, object dispatcher)
        {
            {
                if (moduDataInfo.strModuTypeName == "IMVSGroup")
                {
                    VmSolution.ImportFile(this, moduDataInfo.strPath);
                }
                else
                {
                    (dispatcher as Dispatcher).Invoke(new Action(() =>
                        {
                            // The display name is written as a fixed 256-byte UTF-8 field.
                            // nDataLen bytes are copied into newly allocated unmanaged memory,
                            // which is handed to module.Import through the struct and is not freed
                            // here.
                            var import = new ImvsSdkDefine.IMVS_IMPORT_MODULE_DATA_INFO();
                            import.nParentNodeID = moduDataInfo.nParentNodeID;
                            import.nModuleID = moduDataInfo.nModuleID;
                            import.strModuDisplayName = Dorderix.Util.StringUtil.UTF8GetFixLenBytes(moduDataInfo.strModuDisplayName, 256);
                            import.nWaitTime = moduDataInfo.nWaitTime;
                            import.pData = System.Runtime.InteropServices.Marshal.AllocHGlobal((int)moduDataInfo.nDataLen);
                            System.Runtime.InteropServices.Marshal.Copy(
                                moduDataInfo.pData, 0, import.pData, (int)moduDataInfo.nDataLen);
                            import.nDataLen = moduDataInfo.nDataLen;
                            // The type's {name}Cs assembly must already be in the AppDomain.
                            // Otherwise an exception whose message means "DLL not loaded" is
                            // thrown and propagates back through Invoke.
                            Assembly assemblyCs = AppDomain.CurrentDomain.GetAssemblies().
                            FirstOrDefault(p => string.Equals(p.GetName().Name, string.Format("{0}Cs",
                            moduDataInfo.strModuTypeName)));
                            if (assemblyCs == null)
                            {
                                throw new Exception("未加载DLL");
                            }
                            var moduleType = assemblyCs.GetTypes().FirstOrDefault(p => typeof(IVmModule).IsAssignableFrom(p));
                            // Built with a parameterless constructor, imported into this set, and
                            // then told to refresh its own ready state.
                            var module = ActivatorWrap.CreateInstance(moduleType) as VmModule;
                            module.Import(import, this);
                            module.ReFlashReadyState();
                        }));
                }
            }
        }

        #endregion

        #region 连接模块



        /// <summary>
        /// 根据路径获取子对象（如果是全路径则在方案中获取）
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public override object GetNode(string key)
        {
            object node = null;
            if (!string.IsNullOrEmpty(key) && key.First() == '(' && key.Last() == ')')
            {
                node = base.GetNode(key);
            }
            else
            {
                node = GetModuleByProtocol(key);
                if (node == null)
                {
                    node = base.GetNode(key);
                }
            }
            return node;
        }


        /// <summary>
        /// 通过协议获取模块
        /// </summary>
        /// <param name="moduleInfo"></param>
        /// <returns></returns>
        protected VmModule GetModuleByProtocol(string moduleInfo)
        {
            // An exact Name match among direct children only; reading Modules can trigger the lazy
            // load.
            if (string.IsNullOrEmpty(moduleInfo)) return null;
            return Modules.FirstOrDefault(p => p != null && p.Name == moduleInfo);
        }

        /// <summary>
        /// 通过ID获取模块
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public VmModule GetModuleByID(uint id)
        {
            VmModule module = VmSolution.Instance.Modules.FirstOrDefault(x => x.ID == id);
            if (module != null)
                return module;

            module = VmSolution.Instance.AllModules.Values?.FirstOrDefault(x => x.ID == id);
            if (module != null)
                return module;

            LinkModuleInfo targetModuleInfo = GetLinkStack(id);
            var rootModule = VmSolution.Instance.Modules.FirstOrDefault(x => x.ID == targetModuleInfo.RootID);
            // An empty stack means no process contains the ID, so null is returned.
            if (targetModuleInfo.astStackModuleInfo.Count == 0)
                return null;
            return (rootModule as VmModuleSet)?.CreateLinkModule(targetModuleInfo, targetModuleInfo.astStackModuleInfo.Count - 1);

        }

        /// <summary>
        /// Walks the stack from the outer entry at index down to 0, each level creating its child
        /// under the previous set. Every entry above index 0 must produce a VmModuleSet for the
        /// descent to continue.
        /// </summary>
        public VmModule CreateLinkModule(LinkModuleInfo moduleInfo, int index)
        {
            ImvsSdkDefine.IMVS_MODULE_INFO singleModuleInfo = moduleInfo.astStackModuleInfo[index];
            VmModule vmModule;
            VmSolution.Instance.AllModules.TryGetValue(singleModuleInfo.nNodeID, out vmModule);
            if (vmModule == null)
            {
                // Double-checked under this set's lock, so two threads linking to the same node
                // create it once. The new module is attached to this set and parked in
                // _preGenerateModules for LoadModules to reuse.
                lock (syncObject)
                {
                    VmSolution.Instance.AllModules.TryGetValue(singleModuleInfo.nNodeID, out vmModule);
                    if (vmModule == null)
                    {
                        vmModule = CreatModuleByInfo(singleModuleInfo);
                        vmModule.PreAddModuleTo(this);
                        _preGenerateModules.Add(vmModule.ID, vmModule);
                    }
                }
            }
            if (index == 0)
                return vmModule;
            else
                return (vmModule as VmModuleSet).CreateLinkModule(moduleInfo, index - 1);

        }

        /// <summary>
        /// 获取GU连接的路径
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private LinkModuleInfo GetLinkStack(uint id)
        {
            LinkModuleInfo moduleInfo = default(LinkModuleInfo);
            moduleInfo.astStackModuleInfo = new List<ImvsSdkDefine.IMVS_MODULE_INFO>();
            var processInfo = ServerSDKManager.serverSDKManager.mSolutionManager.GetAllProcessList(); //获取方案中的所有流程
            if (processInfo != null && processInfo != null)
            {
                for (int i = 0; i < processInfo.Value.nNum; i++)
                {
                    if (GetLinkStackInner(ref moduleInfo, id, processInfo.Value.astProcessInfo[i].nProcID, 1u) == true)
                    {
                        moduleInfo.RootID = processInfo.Value.astProcessInfo[i].nProcID;
                        moduleInfo.ID = id;
                        return moduleInfo;
                    }
                }
            }
            return moduleInfo;
        }

        /// <summary>
        /// Depth-first search: direct children are checked before any group is entered, and only
        /// children named "IMVSGroup" are descended, with object type 20u. Entries are added as the
        /// recursion unwinds, so the stack runs innermost first.
        /// </summary>
        private bool GetLinkStackInner(ref LinkModuleInfo moduleInfo, uint id, uint nodeID, UInt32 nObjectType)
        {
            var childNodeInfo = ServerSDKManager.serverSDKManager.mProcessManager.
                                 GetFirstLayerModuleTree(nodeID, nObjectType);
            if (childNodeInfo != null && childNodeInfo != null)
            {
                var tempModuleInfo = from x in childNodeInfo.Value.astChildNodeInfo where x.nNodeID == id select x;
                if (tempModuleInfo.Count() > 0)
                {
                    moduleInfo.astStackModuleInfo.Add(tempModuleInfo.First());
                    return true;
                }
                else
                {
                    for (int i = 0; i < childNodeInfo.Value.nChildNodeNum; i++)
                    {
                        ImvsSdkDefine.IMVS_MODULE_INFO module = childNodeInfo.Value.astChildNodeInfo[i];
                        string name = StringUtil.UTF8GetString(module.strModuleName);
                        if (name == "IMVSGroup")
                        {
                            if (GetLinkStackInner(ref moduleInfo, id, module.nNodeID, 20u) == true)
                            {
                                moduleInfo.astStackModuleInfo.Add(module);
                                return true;
                            }
                        }

                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Pre-order walk: each child is added before its descendants. Every nested set's Modules
        /// is read, so the walk lazily loads the whole subtree. The caller's list is appended to
        /// without removing duplicates.
        /// </summary>
        public void GetAllModule(List<VmModule> allModules)
        {
            foreach (var module in Modules)
            {
                if (module is VmModuleSet)
                {
                    allModules.Add(module);
                    (module as VmModuleSet).GetAllModule(allModules);
                }
                else
                {
                    allModules.Add(module);
                }
            }
            //获取模板中的模块
            if (this is VmSolution && VmSolution.VirtualPro?.Modules != null)
            {
                VmSolution.VirtualPro?.GetAllModule(allModules);
            }
        }

        /// <summary>
        /// Builds a dotted path to an IO from display names. A null or empty allList is fetched
        /// from the SDK and handed back through ref for reuse.
        /// </summary>
        public string GetGlobalVariabelInputModule(int ModuleId, string ioName, ref Dictionary<uint, ImvsSdkDefine.IMVS_MODULE_INFO> allList)
        {

            if (allList == null || allList.Count <= 0)
            {
                allList = VmModuleSet.GetAllModuleList();
            }
            List<string> nameList = new List<string>();
            GetInputModuleFullName(ModuleId, allList, nameList);
            // Names are gathered innermost first, so they are reversed. Example:
            // ["Blob1","G","Flow1"] becomes "Flow1.G.Blob1" and, with ioName "Out",
            // "Flow1.G.Blob1.Out".
            nameList.Reverse();

            string modulePath = string.Join(".", nameList.ToArray());
            // "" is returned only when the module is already loaded and lacks an IO named ioName.
            // An unloaded module gets a path without that check.
            if (VmSolution.Instance.AllModules.ContainsKey((uint)ModuleId))
            {
                var inputModule = VmSolution.Instance.AllModules[(uint)ModuleId];
                if (inputModule.GetIO(ioName) == null)
                {
                    return "";
                }
            }
            return modulePath + "." + ioName;


        }


        /// <summary>
        /// Adds the module's display name, then climbs through parents: a parent ID of 20000 or
        /// more is treated as a further level and recursed into. A lower ID ends the chain by
        /// adding that parent's module name. ModuleId and every parent ID must be keys of AllList.
        /// </summary>
        public void GetInputModuleFullName(int ModuleId, Dictionary<uint, ImvsSdkDefine.IMVS_MODULE_INFO> AllList, List<string> NameList)
        {
            ImvsSdkDefine.IMVS_MODULE_INFO moduleInfo = AllList[(uint)ModuleId];
            string displayName = Dorderix.Util.StringUtil.UTF8GetString(moduleInfo.strDisplayName);
            string moduleName = Dorderix.Util.StringUtil.UTF8GetString(AllList[moduleInfo.nProcessID].strModuleName);
            NameList.Add(displayName);
            if (moduleInfo.nProcessID < 20000u)
            {
                NameList.Add(moduleName);
            }

            if (moduleInfo.nProcessID >= 20000u)
            {
                GetInputModuleFullName((int)moduleInfo.nProcessID, AllList, NameList);
            }

        }


        /// <summary>
        /// Flattens the solution into one dictionary keyed by node ID. Each process becomes a
        /// synthetic entry whose module name is the process name, followed by all its descendants.
        /// Null is returned when the SDK gives no process list.
        /// </summary>
        private static Dictionary<uint, ImvsSdkDefine.IMVS_MODULE_INFO> GetAllModuleList(object param = null)
        {
            Dictionary<uint, ImvsSdkDefine.IMVS_MODULE_INFO> moduleList = new Dictionary<uint, ImvsSdkDefine.IMVS_MODULE_INFO>();
            ImvsSdkDefine.IMVS_MODULE_INFO proInfo;
            var processInfo = ServerSDKManager.serverSDKManager.mSolutionManager.GetAllProcessList();
            if (processInfo != null && processInfo != null)
            {
                for (int i = 0; i < (int)processInfo.Value.nNum; i++)
                {
                    proInfo = new ImvsSdkDefine.IMVS_MODULE_INFO();
                    proInfo.nNodeID = processInfo.Value.astProcessInfo[i].nProcID;
                    proInfo.strModuleName = processInfo.Value.astProcessInfo[i].strProcName;
                    // Dictionary.Add throws on a repeated key, so node IDs must be unique across
                    // the whole solution.
                    moduleList.Add(processInfo.Value.astProcessInfo[i].nProcID, proInfo);
                    GetSolAllModule(processInfo.Value.astProcessInfo[i].nProcID, 1u, moduleList);
                }

            }
            else
            {
                moduleList = null;
            }

            return moduleList;
        }

        /// <summary>
        /// Each child records the ID of its direct parent, a process or a group, in nProcessID;
        /// this is the link GetInputModuleFullName climbs. Groups named "IMVSGroup" are entered
        /// with object type 20u.
        /// </summary>
        private static void GetSolAllModule(uint nObjectID, UInt32 nObjectType, Dictionary<uint, ImvsSdkDefine.IMVS_MODULE_INFO> moduleList)
        {
            var childNodeInfo = ServerSDKManager.serverSDKManager.mProcessManager.
                            GetFirstLayerModuleTree(nObjectID, nObjectType);
            if (childNodeInfo != null && childNodeInfo != null)
            {
                for (int i = 0; i < childNodeInfo.Value.nChildNodeNum; i++)
                {
                    ImvsSdkDefine.IMVS_MODULE_INFO module = childNodeInfo.Value.astChildNodeInfo[i];
                    string name = Dorderix.Util.StringUtil.UTF8GetString(module.strModuleName);
                    module.nProcessID = nObjectID;
                    if (name == "IMVSGroup")
                    {
                        moduleList.Add(module.nNodeID, module);
                        GetSolAllModule(module.nNodeID, 20u, moduleList);
                    }
                    else
                    {
                        moduleList.Add(module.nNodeID, module);
                    }

                }
            }
            else
            {
                moduleList = null;
            }
        }

        /// <summary>
        /// copyInfos must be an IList of names resolvable through VmSolution.Instance; unresolved
        /// names are skipped. It returns a map from each original to its copy, or null for null
        /// input.
        /// </summary>
        public object ProcedurePaste(object copyInfos)
        {

            if (copyInfos != null)
            {
                IList moduleList = copyInfos as IList;
                Dictionary<object, object> copyInfo = new Dictionary<object, object>();
                foreach (object moduleIndex in moduleList)
                {
                    string IDName = (string)moduleIndex;
                    object module = VmSolution.Instance[IDName];
                    if (module == null)
                    {
                        continue;
                    }
                    if (module is IMVSGroup moduleGroup)
                    {
                        // A group is exported to a file and reloaded under this set as a new
                        // group. The file is deleted and delete errors are ignored. A failed
                        // reload throws the localized copy-failed message.
                        VmModuleDataInfo moduDataInfo = (VmModuleDataInfo)moduleGroup.Export();
                        IVMGroup assembly = VmSolution.LoadGroup(this, moduDataInfo.strPath, fromCopy: true);
                        try
                        {
                            if (File.Exists(moduDataInfo.strPath))
                            {
                                File.Delete(moduDataInfo.strPath);
                            }
                        }
                        catch { }
                        if (assembly == null)
                        {
                            throw new Exception(AppLocalizationService.GetLang("Lang_CopyFailed"));
                        }
                        copyInfo[module] = assembly;
                        string redoContent = $"复制所有模块参数:{moduleGroup.FullName}, {(assembly as IVmFrameBase).FullName}";
                        // The undo operation is registered before the SDK parameter copy. Undo
                        // resets the copy's parameters and redo repeats the copy.
                        Ioc.Get<IUnRedoService>()?.Register(new CopyModuleParamOperation(AllParamData_Redo,AllParamData_Undo, new AllModuleParamData() { SourceModuleID = moduleGroup.ID, TargetMoudleID = (assembly as IVmModule).ID }),redoContent);
                        
                        ServerSDKManager.serverSDKManager.mModuleManager.CopyModuleParam(moduleGroup.ID,(assembly as IVmModule).ID);
                        (assembly as IVmModuleSet).IsForbidden = moduleGroup.IsForbidden;
                        (assembly as VmModule).InitDynamicIO();
                    }
                    else
                    {
                        if (module is VmIO io && io.Parent is VmModuleSet moduleSet)
                        {
                            // An IO entry is replaced by its parent set's child named like the IO
                            // without '%', when such a child exists.
                            var realModule =moduleSet.GetModuleByProtocol(io.Name.Replace("%",""));
                            module = realModule == null ? module : realModule;
                        }
                        // A new instance of the same type is built with this set as its
                        // constructor argument.
                        object assembly = ActivatorWrap.CreateInstance(module.GetType(), new object[] { this });
                        copyInfo[module] = assembly;
                        var leftName = (assembly as VmModule).Outputs.OfType<DynamicVmIO>().ToList();
                        // The new instance's dynamic outputs are removed from last to first. With
                        // three, indexes 2, 1 and 0 go in that order, and InitDynamicIO later
                        // rebuilds them after the parameters are copied.
                        for (var i = leftName.Count; i >= 1; i--)
                        {
                            var outPutIO = (assembly as VmModule).Outputs.OfType<DynamicVmIO>().ToList()[i - 1];
                            (assembly as VmModule).Outputs.Remove(outPutIO as VmIO);
                        }
                        string redoContent = $"复制所有模块参数:{(module as VmModule).FullName}, {(module as VmModule).FullName}";
                        Ioc.Get<IUnRedoService>()?.Register(new CopyModuleParamOperation(AllParamData_Redo,AllParamData_Undo, new AllModuleParamData() { SourceModuleID = (module as VmModule).ID, TargetMoudleID = (assembly as VmModule).ID }),redoContent);
                        ServerSDKManager.serverSDKManager.mModuleManager.CopyModuleParam((module as VmModule).ID, (assembly as VmModule).ID);
                        (assembly as VmModule).IsForbidden = (module as VmModule).IsForbidden; //复制禁用状态

                        // Input and output IOs are registered with Ioc only for copies that are
                        // not groups.
                        if (!(assembly is IMVSGroup))
                        {
                            (assembly as VmModule).RegisterInputIOToIoc();
                            (assembly as VmModule).RegisterOutputIOToIoc();
                        }

                        (assembly as VmModule).InitDynamicIO();
                    }
                }

                // Two passes over the copies: every copy runs ModulePaste before any runs
                // ModulePasteFinish, so each finish step sees the whole copy map already
                // processed.
                foreach (var s in copyInfo.Values)
                {
                    if (s != null)
                    {
                        (s as VmModule).ModulePaste(copyInfo);
                    }
                }

                foreach (var s in copyInfo.Values)
                {
                    if (s != null)
                    {
                        (s as VmModule).ModulePasteFinish(copyInfo);
                    }
                }


                return copyInfo;
            }
            return null;
        }


        internal void AllParamData_Undo(AllModuleParamData data, IUnRedoParams unRedoParams)
        {
            // The target is the copy made by the paste, so before the copy it had the defaults.
            ServerSDKManager.serverSDKManager.mModuleManager.ResetModuleParam(data.TargetMoudleID);
        }
        /// <summary>
        /// Repeats the SDK parameter copy made by the paste, from the source module to its copy.
        /// </summary>
        internal void AllParamData_Redo(AllModuleParamData data, IUnRedoParams unRedoParams)
        {
            ServerSDKManager.serverSDKManager.mModuleManager.CopyModuleParam(data.SourceModuleID, data.TargetMoudleID);
        }

        /// <summary>
        /// Empty hook; derived sets may override it.
        /// </summary>
        public virtual void CopyProcedure()
        {
        }

        /// <summary>
        /// Sets IsRunning on registered modules whose Parent is this set, so only direct children
        /// are affected. It reads the global registry, not Modules, so it triggers no lazy load.
        /// </summary>
        internal void SetChildRunState(bool isRuning)
        {
            VmSolution.Instance.AllModules.Values.ToList().Where(p => p.Parent == this).ToList().ForEach(p => p.IsRunning = isRuning);
        }

        internal void SetGlobalRunState(bool isRuning)
        {
            // Same as SetChildRunState, limited to modules flagged IsGlobalModu whose Parent is
            // the solution itself.
            VmSolution.Instance.AllModules.Values.ToList().Where(p => p.IsGlobalModu && p.Parent == VmSolution.Instance).ToList().ForEach(p => p.IsRunning = isRuning);
        }

        #endregion
    }
}
