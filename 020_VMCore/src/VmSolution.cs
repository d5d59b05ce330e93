using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Apps.Log;
using VM.PlatformSDKCS;
using VMControls.Interface;

namespace VM.Core
{
    /// <summary>
    /// The solution: the root of the procedures (and global modules) the server holds. It keeps
    /// the index of every module by ID, imports and exports procedures and groups, and receives
    /// the server's notifications (TempVmSolution subscribes the static handlers).
    /// </summary>
    public partial class VmSolution : VmModuleSet, IVmSolution
    {
        private static readonly object instanceLock = new object();
        private static VmSolution instance;

        /// <summary>Lock taken while enable states are read, so they are not read during a silent run.</summary>
        internal static readonly object _silentObject = new object();

        /// <summary>Plug-in folder by module type name, filled as plug-ins are found.</summary>
        public static Dictionary<string, string> ModulePathList { get; } = new Dictionary<string, string>();

        /// <summary>Plug-in folders known before any search, by module type name.</summary>
        public static Dictionary<string, string> ModuleDireCache { get; } = new Dictionary<string, string>();

        /// <summary>True between the server's solution-load begin and end notifications.</summary>
        public static bool IsLoading { get; internal set; }

        /// <summary>True when the front end took over a server that was already running a solution.</summary>
        public static bool IsTakeOver { get; set; }

        /// <summary>The template procedure whose modules count as the solution's too.</summary>
        public static VmProcedure VirtualPro { get; set; }

        /// <summary>The pseudo IO an input is bound to when it reads from external communication.</summary>
        public static VmIO ExternIO { get; } = new VmIO { Name = "ExternIO", TypeName = "string" };

        internal static bool mbExportProcedureEndFlag;
        internal static int miErrorCodeExportProcedureEnd;

        private bool isContinuousSelfExecute;

        private VmSolution()
        {
            name = "";
            moduleInfo.nNodeID = 10999;
            // The server's notifications reach the solution from its creation on.
            TempVmSolution.Init();
            // The program's undo service; the jobs register their operations through Ioc.
            if (Ioc.Get<IUnRedoService>() == null)
                Ioc.Register<IUnRedoService>(new UnRedoService());
        }

        public static VmSolution Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (instanceLock)
                    {
                        if (instance == null)
                            instance = new VmSolution();
                    }
                }
                return instance;
            }
        }

        /// <summary>Every module of the solution by ID.</summary>
        public ConcurrentDictionary<uint, VmModule> AllModules { get; } = new ConcurrentDictionary<uint, VmModule>();

        /// <summary>Whatever the front end keeps as the solution's custom module.</summary>
        public object CustomModule { get; set; }

        /// <summary>True while any procedure runs.</summary>
        public new bool IsRunning => Modules.OfType<VmProcedure>().Any(p => p.IsRunning || p.ContinuousRunEnable || p.IsGlobalRuning);

        public bool IsContinuousSelfExecute
        {
            get => isContinuousSelfExecute;
            set => SetProperty(ref isContinuousSelfExecute, value, "IsContinuousSelfExecute");
        }

        /// <summary>Raised for a user action on a module ("ReName", "DeleteProcedure"...), with the old and new values.</summary>
        public event Action<string, string, string> ModuleActionChanged;

        /// <summary>Loads the procedures the server holds.</summary>
        protected override void LoadModules()
        {
            var processList = ServerSDKManager.serverSDKManager.mSolutionManager.GetAllProcessList();
            var modules = new VmModuleCollection<VmModule>();
            if (processList == null) return;
            for (int i = 0; i < processList.Value.nNum; i++)
            {
                try
                {
                    var module = CreatModuleByInfo(processList.Value.astProcessInfo[i]);
                    module.PreAddModuleTo(this);
                    modules.Add(module);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("Create procedure error: " + ex.Message);
                }
            }
            // The global variable module (type 5, ID 13000) sits beside the procedures.
            try
            {
                var globalList = ServerSDKManager.serverSDKManager.mGlobalModuleManager.GetModuleListByType(5u).Value;
                for (int i = 0; i < globalList.nNum; i++)
                {
                    var info = globalList.astModuleInfo[i];
                    var module = CreatModuleByInfo(new ImvsSdkDefine.IMVS_MODULE_INFO { nNodeID = info.nModuleID, strModuleName = info.strModuleName, strDisplayName = info.strDisplayName });
                    module.PreAddModuleTo(this);
                    modules.Add(module);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("Create global variable module error: " + ex.Message);
            }
            Modules = modules;
        }

        #region IVmSolution
        void IVmSolution.OnModuleActionChanged(string action, string oldValue, string newValue)
        {
            ModuleActionChanged?.Invoke(action, oldValue, newValue);
        }

        /// <summary>Tells every procedure that the all-modules callback setting changed.</summary>
        void IVmSolution.ResetAllModulesCallBackStatus()
        {
            foreach (var procedure in Modules.OfType<VmProcedure>())
                procedure.OnPropertyChanged("NeedGetAllModulesCallBack");
        }

        /// <summary>Creates a new, empty procedure on the server and adds it.</summary>
        void IVmSolution.CreateProcedure()
        {
            new VmProcedure(this);
        }

        IEnumerable<IVmModule> IVmSolution.GetAllModule()
        {
            var list = new List<VmModule>();
            GetAllModule(list);
            return list;
        }

        #endregion

        /// <summary>The modules of every procedure, as the server lists them.</summary>
        public ModuleInfoList GetAllModuleList()
        {
            var result = new ModuleInfoList { astModuleInfo = new ModuInfo[1024] };
            foreach (var procedure in Modules.OfType<VmProcedure>())
            {
                var list = procedure.GetAllModuleList();
                for (int i = 0; i < list.nNum && result.nNum < 1024; i++)
                    result.astModuleInfo[result.nNum++] = list.astModuleInfo[i];
            }
            return result;
        }

        /// <summary>The exception to throw for ex: a VmException as it is, anything else wrapped with its message.</summary>
        public static VmException GetVmException(Exception ex)
        {
            return ex as VmException ?? new VmException(-536870911, ex.Message);
        }

        #region 导入导出
        /// <summary>A free file name N.ext in the TempFiles folder beside the program.</summary>
        private static string GetTempFilePath(string extension)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TempFiles");
            Directory.CreateDirectory(dir);
            for (int i = 0; ; i++)
            {
                string path = Path.Combine(dir, i + extension);
                if (!File.Exists(path)) return path;
            }
        }

        /// <summary>Exports the procedure to a temporary file and returns its path.</summary>
        internal static string Export_Procedure(VmProcedure procedure)
        {
            string path = GetTempFilePath(".prcx");
            ServerSDKManager.serverSDKManager.mCollectionManager.SyncExportProcess(procedure.ID, path, "");
            mbExportProcedureEndFlag = true;
            return path;
        }

        /// <summary>
        /// Imports a procedure file into the solution and returns the new procedure. Calibration
        /// data, when given, is attached to it.
        /// </summary>
        internal static object ImportProFile(ref string path, object point, bool isUndo, int index, bool isCopy, bool isSilent, object calibData)
        {
            var info = ServerSDKManager.serverSDKManager.mProcessManager.SyncImportProcess(path, "");
            if (info == null) return null;
            var processList = ServerSDKManager.serverSDKManager.mSolutionManager.GetAllProcessList();
            for (int i = 0; processList != null && i < processList.Value.nNum; i++)
            {
                var procInfo = processList.Value.astProcessInfo[i];
                if (procInfo.nProcID == info.Value.nProcID)
                {
                    var existing = Instance.Modules.FirstOrDefault(p => p.ID == procInfo.nProcID) as VmProcedure;
                    if (existing != null) return existing;
                    var procedure = Instance.AddModuleByInfo(procInfo, calibData);
                    procedure?.PreAddModuleTo(Instance);
                    return procedure;
                }
            }
            return null;
        }

        /// <summary>Imports a group file into the module set and returns the new group.</summary>
        public static IVMGroup LoadGroup(VmModuleSet moduleSet, string path, bool fromCopy = false, string password = "")
        {
            var info = ServerSDKManager.serverSDKManager.mModuleManager.SyncImportGroupModule(moduleSet.ID, path, password);
            if (info == null) return null;
            var group = moduleSet.AddModuleByInfo(info.Value);
            group?.PreAddModuleTo(moduleSet);
            return group as IVMGroup;
        }

        /// <summary>Imports a group file into the module set.</summary>
        internal static void ImportFile(VmModuleSet moduleSet, string path)
        {
            LoadGroup(moduleSet, path);
        }

        /// <summary>Imports a group file as a group of its own under the solution.</summary>
        public static IVMGroup LoadIndependentGroup(string path, string password = "")
        {
            return LoadGroup(Instance, path, false, password);
        }
        #endregion
    }
}
