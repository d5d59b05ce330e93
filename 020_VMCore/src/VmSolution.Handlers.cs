/*
 * Static handlers for the server SDK's solution, module and process notifications, applied to the
 * static VmSolution instance. Ids are resolved with FindModule or FindProcedure, which return null
 * when no solution exists or the id is unknown, so notices for unknown objects are dropped. Load,
 * close, import and unregister notices rebuild or trim the module tables; run-status notices
 * update procedure flags and raise the procedure's begin and end events; export notices set the
 * export-end flag and error code; the dongle status is stored; the other notices only write a log
 * line.
 */
using System.Linq;
using Apps.Log;
using VM.PlatformSDKCS;

namespace VM.Core
{
    /// <summary>
    /// The handlers of the server's notifications (TempVmSolution subscribes them once). They
    /// bring the server's run states, results and imports into the solution's objects; the
    /// notices the front end only reports are written to the log.
    /// </summary>
    public partial class VmSolution
    {
        /// <summary>The last licence dongle status the server reported.</summary>
        public static int DongleStatus { get; private set; }

        /// <summary>
        /// Searches only the top-level Modules for a VmProcedure with this id; yields null when
        /// there is no solution or no match.
        /// </summary>
        private static VmProcedure FindProcedure(uint id)
        {
            return instance?.Modules.OfType<VmProcedure>().FirstOrDefault(p => p.ID == id);
        }

        /// <summary>
        /// Looks the id up as a key in AllModules first and falls back to the procedure scan, so a
        /// procedure absent from that dictionary is still found.
        /// </summary>
        private static VmModule FindModule(uint id)
        {
            if (instance == null) return null;
            VmModule module;
            return instance.AllModules.TryGetValue(id, out module) ? module : FindProcedure(id);
        }

        /// <summary>
        /// Writes one info line of name, colon, id and value, e.g. "Module status: 12 3".
        /// </summary>
        private static void LogNotice(string name, uint id, int value)
        {
            LogHelper.Info($"{name}: {id} {value}");
        }

        #region 方案加载保存
        internal static void MSolutionManager_OnSolutionLoadBeginCallBack(uint nObjectId, int nValue)
        {
            IsLoading = true;
        }

        internal static void MSolutionManager_OnSolutionLoadEndCallBack(uint nObjectId, int nValue)
        {
            // The flag is cleared before LoadModules, so anything reading IsLoading during that
            // rebuild already sees the load as finished.
            IsLoading = false;
            instance?.LoadModules();
        }

        internal static void MSolutionManager_OnSolutionLoadProgressCallBack(uint nObjectId, int nValue)
        {
            LogNotice("Solution load progress", nObjectId, nValue);
        }

        internal static void MSolutionManager_OnModelLoadWarn(uint nObjectId, int nValue)
        {
            // The code is logged in hexadecimal, unlike the decimal values LogNotice writes.
            LogHelper.Info($"Model load warning: module {nObjectId}, code {nValue:X}");
        }

        internal static void MSolutionManager_OnSolutionSaveBeginCallBack(uint nObjectId, int nValue)
        {
            LogNotice("Solution save begin", nObjectId, nValue);
        }

        internal static void MSolutionManager_OnSolutionSaveEndCallBack(uint nObjectId, int nValue)
        {
            LogNotice("Solution save end", nObjectId, nValue);
        }

        internal static void MSolutionManager_OnSolutionSaveProgressCallBack(uint nObjectId, int nValue)
        {
            LogNotice("Solution save progress", nObjectId, nValue);
        }

        internal static void MSolutionManager_OnCloseSolutionCallBack(uint nObjectId, int nValue)
        {
            if (instance == null) return;
            // Modules then gets a new empty collection rather than being cleared, so a holder of
            // the old collection still sees the old procedures.
            instance.AllModules.Clear();
            instance.Modules = new VmModuleCollection<VmModule>();
        }
        #endregion

        #region 运行状态与结果
        internal static void MModuleManager_OnModuleResultCallBack(ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX_Data data, bool isNewest)
        {
            if (data == null) return;
            // Results whose module id is unknown are dropped without logging.
            FindModule(data.nModuleID)?.OnModuleResult(data);
        }

        internal static void MModuleManager_OnReportModuleStatusCallBack(uint nObjectId, int nValue)
        {
            // Every status except succeeded and stopped is logged.
            if (nValue != (int)VmTaskStatus.SUCCEEDED && nValue != (int)VmTaskStatus.STOPPED)
                LogNotice("Module status", nObjectId, nValue);
        }

        /// <summary>Begin (1) or end (0) of one run of a procedure, with its execution count.</summary>
        internal static void MProcessManager_OnWorkStatusCallBack(uint nProcessId, int nWorkStatus, uint nExecuteCount)
        {
            var procedure = FindProcedure(nProcessId);
            if (procedure == null) return;
            // Only 1 is a begin; every other value is treated as an end.
            if (nWorkStatus == 1)
            {
                procedure.InvokeOnWorkBeginStatusCallBack(null, nExecuteCount);
            }
            else
            {
                // The count is stored before the end event so its handlers read the new value; a
                // begin passes the count to its event but leaves ExecuteCount unchanged.
                procedure.ExecuteCount = nExecuteCount;
                procedure.InvokeOnWorkEndStatusCallBack(null, nExecuteCount);
            }
        }

        internal static void MProcessManager_OnProcessExecuteStatusCallBack(uint nObjectId, int nValue)
        {
            // Exactly 1 marks the procedure as running; every other value marks it as stopped.
            FindProcedure(nObjectId)?.UpdateRunStatus(nValue == 1);
        }

        internal static void MProcessManager_OnProcessStartContinuousStatusCallBack(uint nObjectId, int nValue)
        {
            // nValue is ignored: this notice always sets continuous running, and the stop notice
            // below always clears it.
            FindProcedure(nObjectId)?.UpdateContinusRunStatus(true);
        }

        internal static void MProcessManager_OnModuleStopRunProcessStatusCallBack(uint nObjectId, int nValue)
        {
            FindProcedure(nObjectId)?.UpdateContinusRunStatus(false);
        }

        internal static void MSolutionManager_OnModuleContinousRunStatusCallBack(uint nObjectId, int nValue)
        {
            // Here the value decides: 1 sets continuous running, anything else clears it.
            FindProcedure(nObjectId)?.UpdateContinusRunStatus(nValue == 1);
        }

        /// <summary>A procedure joins (non-zero) or leaves (0) the solution-wide continuous run.</summary>
        internal static void MSolutionManager_OnUIGlobalProcessObjectIDCallBack(uint nObjectId, int nValue)
        {
            FindProcedure(nObjectId)?.UpdateGlobalRunStatus(nValue != 0);
        }

        internal static void MSolutionManager_OnExecuteAfterLoad(uint nObjectId, int nValue)
        {
            LogNotice("Execute after load", nObjectId, nValue);
        }

        internal static void MSolutionManager_OnSilentEnd(uint nObjectId, int nValue)
        {
            LogNotice("Silent run end", nObjectId, nValue);
        }
        #endregion

        #region 流程导入导出
        internal static void MProcessManager_OnProcessImportBeginCallBack(uint nObjectId, int nValue)
        {
            LogNotice("Process import begin", nObjectId, nValue);
        }

        internal static void MProcessManager_OnProcessImportProgressCallBack(uint nObjectId, int nValue)
        {
            LogNotice("Process import progress", nObjectId, nValue);
        }

        internal static void MProcessManager_OnProcessImportUiDataCallBack(uint nObjectId, byte[] data)
        {
            LogNotice("Process import UI data", nObjectId, data?.Length ?? 0);
        }

        /// <summary>An imported procedure joins the solution.</summary>
        internal static void MProcessManager_OnProcessImportEndCallBack(uint nObjectId, int nValue)
        {
            // An id already found in Modules is skipped, so a repeated end notice doesn't add the
            // procedure twice.
            if (instance == null || FindProcedure(nObjectId) != null) return;
            var processList = ServerSDKManager.serverSDKManager.mSolutionManager.GetAllProcessList();
            // A null list leaves the loop body unrun, so nothing is added.
            for (int i = 0; processList != null && i < processList.Value.nNum; i++)
            {
                // Each entry with a matching id goes through AddModuleByInfo and then
                // PreAddModuleTo; a null from AddModuleByInfo skips the second step.
                if (processList.Value.astProcessInfo[i].nProcID == nObjectId)
                    instance.AddModuleByInfo(processList.Value.astProcessInfo[i])?.PreAddModuleTo(instance);
            }
        }

        internal static void MProcessManager_OnProcessExportBeginCallBack(uint nObjectId, int nValue)
        {
            // Clearing the flag at begin keeps a previous export's end from being read as this
            // one's.
            mbExportProcedureEndFlag = false;
        }

        internal static void MProcessManager_OnProcessExportProgressCallBack(uint nObjectId, int nValue)
        {
            LogNotice("Process export progress", nObjectId, nValue);
        }

        internal static void MProcessManager_OnProcessExportEndCallBack(uint nObjectId, int nValue)
        {
            // The error code is stored before the flag is set, so code that sees the flag true
            // reads this export's code.
            miErrorCodeExportProcedureEnd = nValue;
            mbExportProcedureEndFlag = true;
        }

        internal static void MSolutionManager_OnProcedureUnRegister(uint nObjectId, int nValue)
        {
            var procedure = FindProcedure(nObjectId);
            if (procedure == null) return;
            // instance is non-null here, since FindProcedure only finds a procedure through it;
            // the procedure leaves AllModules first and then the top-level Modules.
            procedure.RemoveFromAllModules();
            instance.Modules.Remove(procedure);
        }
        #endregion

        #region 组合导入导出
        internal static void MModuleManager_OnImportGroupBeginCallBack(uint nObjectId, int nValue)
        {
            LogNotice("Group import begin", nObjectId, nValue);
        }

        internal static void MModuleManager_OnImportGroupProcessCallBack(uint nObjectId, int nValue)
        {
            LogNotice("Group import progress", nObjectId, nValue);
        }

        internal static void MModuleManager_OnImportGroupUiDataCallBack(uint nObjectId, byte[] data)
        {
            // Byte-array notices log only the payload length, with 0 for a null payload.
            LogNotice("Group import UI data", nObjectId, data?.Length ?? 0);
        }

        internal static void MModuleManager_OnImportGroupEndCallBack(uint nObjectId, int nValue)
        {
            LogNotice("Group import end", nObjectId, nValue);
        }

        internal static void MModuleManager_OnExportGroupBeginCallBack(uint nObjectId, int nValue)
        {
            LogNotice("Group export begin", nObjectId, nValue);
        }

        internal static void MModuleManager_OnExportGroupProcessCallBack(uint nObjectId, int nValue)
        {
            LogNotice("Group export progress", nObjectId, nValue);
        }

        internal static void MModuleManager_OnExportGroupEndCallBack(uint nObjectId, int nValue)
        {
            LogNotice("Group export end", nObjectId, nValue);
        }
        #endregion

        #region 服务、授权、通讯
        internal static void MSolutionManager_OnDongleCallBack(uint nObjectId, int nValue)
        {
            // Only the latest value is kept, and nothing is logged.
            DongleStatus = nValue;
        }

        internal static void MSolutionManager_OnProxyCrashNotice(uint nObjectId, int nValue)
        {
            // Logged at error level, unlike the other notices, which use info.
            LogHelper.Error($"Proxy crashed: {nObjectId} {nValue}");
        }

        internal static void MSolutionManager_OnServerStatusCallBack(uint nObjectId, int nValue)
        {
            LogNotice("Server status", nObjectId, nValue);
        }

        internal static void MSolutionManager_OnServerSeizedCallBack(uint nObjectId, int nValue)
        {
            LogHelper.Info($"Server seized by another client: {nObjectId} {nValue}");
        }

        internal static void MSolutionManager_OnGlobalScriptRecvDataCallBack(uint nObjectId, byte[] data)
        {
            LogNotice("Global script data", nObjectId, data?.Length ?? 0);
        }

        internal static void MSolutionManager_OnResourceUsagePushCallBack(uint nObjectId, byte[] data)
        {
            LogNotice("Resource usage", nObjectId, data?.Length ?? 0);
        }

        internal static void MSolutionManager_OnReportDataToVM(uint nObjectId, byte[] data)
        {
            LogNotice("Report data", nObjectId, data?.Length ?? 0);
        }

        internal static void MSolutionManager_OnReportProxyImageInfo(uint nObjectId, byte[] data)
        {
            LogNotice("Proxy image info", nObjectId, data?.Length ?? 0);
        }

        internal static void MSolutionManager_OnCommuRecvData(uint nObjectId, byte[] data)
        {
            LogNotice("Communication data", nObjectId, data?.Length ?? 0);
        }

        internal static void MSolutionManager_OnCommuStatus(uint nObjectId, int nValue)
        {
            LogNotice("Communication status", nObjectId, nValue);
        }

        internal static void MSolutionManager_OnCommuConnect(uint nObjectId, int nValue)
        {
            LogNotice("Communication connect", nObjectId, nValue);
        }

        internal static void MSolutionManager_OnCameraCollect(uint nObjectId, int nValue)
        {
            LogNotice("Camera collect", nObjectId, nValue);
        }

        internal static void MSolutionManager_OnGlobalCameraAdd(uint nObjectId, int nValue)
        {
            LogNotice("Global camera added", nObjectId, nValue);
        }
        #endregion
    }
}
