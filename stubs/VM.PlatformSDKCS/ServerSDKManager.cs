// Stand-in for the vision platform server SDK (VM.PlatformSDKCS): ServerSDKManager and its managers,
// the calls the front end makes on the server. They act on the in-memory Host (Host.cs) and raise
// the callbacks the front end subscribes to when the host does the matching work.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using static VM.PlatformSDKCS.ImvsSdkDefine;

namespace VM.PlatformSDKCS
{
    /// <summary>A callback about one object (process, module, solution...) and a status or progress value.</summary>
    public delegate void ServerStatusCallBack(uint nObjectId, int nValue);

    /// <summary>A callback that carries data sent to or from an object.</summary>
    public delegate void ServerDataCallBack(uint nObjectId, byte[] data);

    /// <summary>A module result: the result record, and whether it is the newest one.</summary>
    public delegate void ModuleResultCallBack(IMVS_MODULE_RESULT_INFO_LIST_EX_Data data, bool isNewest);

    /// <summary>Begin (nWorkStatus 1) or end (0) of a run of a process, with its execute count.</summary>
    public delegate void WorkStatusCallBack(uint nProcessId, int nWorkStatus, uint nExecuteCount);

    public class ServerSDKManager
    {
        internal static readonly Host Host = new Host();

        public static ServerSDKManager serverSDKManager = new ServerSDKManager();

        public ModuleManager mModuleManager = new ModuleManager();
        public ProcessManager mProcessManager = new ProcessManager();
        public SolutionManager mSolutionManager = new SolutionManager();
        public CollectionManager mCollectionManager = new CollectionManager();
        public GlobalModuleManager mGlobalModuleManager = new GlobalModuleManager();
        public VmInterfaceManager mVmInterfaceManager = new VmInterfaceManager();
        public ModuleResultManager mModuleResultManager = new ModuleResultManager();

        public class ProcessManager
        {
            public event WorkStatusCallBack OnWorkStatusCallBack;
            public event ServerStatusCallBack OnModuleStartContinuouslyProcessStatusCallBack;
            public event ServerStatusCallBack OnProcessExecuteStatusCallBack;
            public event ServerStatusCallBack OnModuleStopRunProcessStatusCallBack;
            public event ServerStatusCallBack OnProcessImportBeginCallBack;
            public event ServerStatusCallBack OnProcessImportProgressCallBack;
            public event ServerDataCallBack OnProcessImportUiDataCallBack;
            public event ServerStatusCallBack OnProcessImportEndCallBack;
            public event ServerStatusCallBack OnProcessExportBeginCallBack;
            public event ServerStatusCallBack OnProcessExportProgressCallBack;
            public event ServerStatusCallBack OnProcessExportEndCallBack;

            internal void RaiseWorkStatus(uint id, int status, uint count)
            {
                OnWorkStatusCallBack?.Invoke(id, status, count);
            }

            internal void RaiseExecuteStatus(uint id, int status)
            {
                OnProcessExecuteStatusCallBack?.Invoke(id, status);
            }

            internal void RaiseContinuous(uint id, bool running)
            {
                if (running)
                    OnModuleStartContinuouslyProcessStatusCallBack?.Invoke(id, 1);
                else
                    OnModuleStopRunProcessStatusCallBack?.Invoke(id, 0);
                ServerSDKManager.serverSDKManager.mSolutionManager.RaiseContinuousRunStatus(id, running ? 1 : 0);
            }

            /// <summary>The modules directly inside a process or group.</summary>
            public IMVS_NODE_TREE_INFO? GetFirstLayerModuleTree(uint nObjectId, uint nObjectType)
            {
                Host.Get(nObjectId);
                var children = Host.Children(nObjectId).Select(Info).ToArray();
                return new IMVS_NODE_TREE_INFO { nChildNodeNum = children.Length, astChildNodeInfo = children };
            }

            internal static IMVS_MODULE_INFO Info(HostModule module)
            {
                return new IMVS_MODULE_INFO
                {
                    nNodeID = module.Id,
                    nProcessID = module.ParentId,
                    strModuleName = StringUtil.UTF8GetFixLenBytes(module.Name, 256),
                    strDisplayName = StringUtil.UTF8GetFixLenBytes(module.DisplayName, 256),
                };
            }

            public IMVS_MODULE_RUNNING_STATE_LIST? QueryModuleRunningState(uint[] anModuleId)
            {
                var states = anModuleId.Select(id =>
                {
                    var module = Host.Get(id);
                    var process = module;
                    lock (Host.Sync)
                    {
                        while (!Host.IsProcess(process.Id) && Host.Modules.ContainsKey(process.ParentId) && process.ParentId != process.Id)
                            process = Host.Modules[process.ParentId];
                    }
                    return new IMVS_MODULE_STATUS_INFO { nModuleID = id, nRunningState = process.Running ? 1u : 0u };
                }).ToArray();
                return new IMVS_MODULE_RUNNING_STATE_LIST { nNum = states.Length, pstModuleStatuInfo = states };
            }

            public void SetProcessName(uint nProcessId, string strName)
            {
                var process = Host.Get(nProcessId);
                lock (Host.Sync)
                {
                    process.Name = strName;
                    process.DisplayName = strName;
                }
            }

            public void ContinousRunStart(uint nProcessId)
            {
                Host.StartContinuous(nProcessId);
            }

            public void StopExecute(uint nProcessId)
            {
                Host.Stop(nProcessId);
            }

            public void SetContinousRunInterval(uint nProcessId, uint nInterval)
            {
                var process = Host.Get(nProcessId);
                process.RunInterval = (int)Math.Min(nInterval, int.MaxValue);
            }

            public void GetProcedureShieldGlobalCtrl(uint nProcessId, ref uint bShield)
            {
                bShield = Host.Get(nProcessId).Shielded ? 1u : 0u;
            }

            public void ShieldProcess(uint nProcessId, uint bShield)
            {
                Host.Get(nProcessId).Shielded = bShield != 0;
            }

            public void GetProcRunParam(uint nProcessId, ref uint nRunStop)
            {
                nRunStop = Host.Get(nProcessId).RunStop;
            }

            public void SetProcRunParam(uint nProcessId, uint nRunStop)
            {
                Host.Get(nProcessId).RunStop = nRunStop;
            }

            /// <summary>Adds an empty process and returns its ID and name.</summary>
            public IMVS_PROCESS_INFO SyncAddOneProcess(string strName)
            {
                var process = Host.Add(Host.NextId(Host.ProcessIdBase, Host.GroupIdBase), 0, strName, strName, 1);
                process.Policy = new IMVS_PROCEDURE_POLICY_INFO { nProcessID = process.Id, nThreadNum = 1, chCpuCore = new byte[64] };
                return new IMVS_PROCESS_INFO { nProcID = process.Id, strProcName = StringUtil.UTF8GetFixLenBytes(strName, 256) };
            }

            public void DeleteOneProcess(uint nProcessId)
            {
                Host.Get(nProcessId);
                Host.Stop(nProcessId);
                Host.Remove(nProcessId);
            }

            /// <summary>Runs the process once; waits for the end when bWait.</summary>
            public void SyncExecuteOnce(uint nProcessId, string strCommand, bool bWait)
            {
                Host.Get(nProcessId);
                if (bWait)
                    Host.Run(nProcessId, false);
                else
                    Task.Run(() => Host.Run(nProcessId, false));
            }

            public void SyncExecuteOnceEX(uint nProcessId, string strCommand, ref uint nExecuteCount, bool bWait)
            {
                var process = Host.Get(nProcessId);
                if (bWait)
                {
                    nExecuteCount = Host.Run(nProcessId, false);
                }
                else
                {
                    nExecuteCount = process.ExecuteCount + 1;
                    Task.Run(() => Host.Run(nProcessId, false));
                }
            }

            /// <summary>Runs the process once and waits for it, at most nTimeout ms.</summary>
            public void SyncExecuteOnceP2P(uint nProcessId, uint nTimeout)
            {
                Host.Get(nProcessId);
                var run = Task.Run(() => Host.Run(nProcessId, false));
                if (!run.Wait(nTimeout > int.MaxValue ? -1 : (int)nTimeout)) throw new VmException(ErrorCodes.Unknown, "Timeout");
            }

            public void SyncExecuteOnceGetEx(uint nProcessId)
            {
                Host.Get(nProcessId);
                Host.Run(nProcessId, false);
            }

            public IMVS_MODULE_INFO_LIST? GetModuleListInProcess(uint nProcessId)
            {
                Host.Get(nProcessId);
                var list = new List<IMVS_MODULE_INFO>();
                Collect(nProcessId, list);
                return new IMVS_MODULE_INFO_LIST { nNum = (uint)list.Count, astModuleInfo = list.ToArray() };
            }

            private static void Collect(uint id, List<IMVS_MODULE_INFO> list)
            {
                foreach (var child in Host.Children(id))
                {
                    list.Add(Info(child));
                    Collect(child.Id, list);
                }
            }

            /// <summary>The IO list of a process (inputs and outputs given by name and value type).</summary>
            public void SetGroupIO(IMVS_PROCEDURE_IO_INFO_LIST stProcedureIo)
            {
                var process = Host.Get(stProcedureIo.nProcedureId);
                lock (Host.Sync)
                {
                    process.GroupInputs = stProcedureIo.stProcInput.Take((int)stProcedureIo.nInputNum)
                        .Select(p => Host.ValueIo(StringUtil.UTF8GetString(p.strParamName), Host.IoTypeName(p.nValueType))).ToList();
                    process.GroupOutputs = stProcedureIo.stProcOutput.Take((int)stProcedureIo.nOutputNum)
                        .Select(p => Host.ValueIo(StringUtil.UTF8GetString(p.strParamName), Host.IoTypeName(p.nValueType))).ToList();
                }
            }

            /// <summary>Adds a process from a file written by CollectionManager.SyncExportProcess.</summary>
            public IMVS_SYNC_IMPORT_PROCESS_INFO? SyncImportProcess(string strPath, string strPassword)
            {
                OnProcessImportBeginCallBack?.Invoke(0, 0);
                var process = Host.Import(strPath, strPassword, 0, Host.ProcessIdBase, Host.GroupIdBase);
                process.Policy = new IMVS_PROCEDURE_POLICY_INFO { nProcessID = process.Id, nThreadNum = 1, chCpuCore = new byte[64] };
                OnProcessImportProgressCallBack?.Invoke(process.Id, 100);
                OnProcessImportEndCallBack?.Invoke(process.Id, 0);
                return new IMVS_SYNC_IMPORT_PROCESS_INFO { nProcID = process.Id };
            }

            internal void RaiseExport(uint id, int stage)
            {
                if (stage == 0) OnProcessExportBeginCallBack?.Invoke(id, 0);
                else if (stage == 1) OnProcessExportProgressCallBack?.Invoke(id, 100);
                else OnProcessExportEndCallBack?.Invoke(id, 0);
            }
        }

        public class SolutionManager
        {
            public event ServerStatusCallBack OnSolutionLoadBeginCallBack;
            public event ServerStatusCallBack OnSolutionLoadEndCallBack;
            public event ServerStatusCallBack OnSolutionLoadProgressCallBack;
            public event ServerStatusCallBack OnModelLoadWarn;
            public event ServerStatusCallBack OnSolutionSaveBeginCallBack;
            public event ServerStatusCallBack OnSolutionSaveEndCallBack;
            public event ServerStatusCallBack OnSolutionSaveProgressCallBack;
            public event ServerStatusCallBack OnModuleContinousRunStatusCallBack;
            public event ServerStatusCallBack OnUIGlobalProcessObjectIDCallBack;
            public event ServerDataCallBack OnGlobalScriptRecvDataCallBack;
            public event ServerDataCallBack OnResourceUsagePushCallBack;
            public event ServerStatusCallBack OnProxyCrashNotice;
            public event ServerStatusCallBack OnServerStatusCallBack;
            public event ServerStatusCallBack OnServerSeizedCallBack;
            public event ServerStatusCallBack OnExecuteAfterLoad;
            public event ServerStatusCallBack OnSilentEndCallBack;
            public event ServerDataCallBack OnReportDataToVM;
            public event ServerDataCallBack OnReportProxyImageInfo;
            public event ServerStatusCallBack OnCloseSolutionCallBack;
            public event ServerStatusCallBack OnProcedureUnRegister;
            public event ServerDataCallBack OnCommunicationRecvCallBack;
            public event ServerStatusCallBack OnCommunicationStatusCallBack;
            public event ServerStatusCallBack OnCameraCollectCallBack;
            public event ServerStatusCallBack OnCommuConnectCallBack;
            public event ServerStatusCallBack OnGlobalCameraAddCallBack;

            /// <summary>The dongle state the stand-in reports: no valid dongle, ever.</summary>
            public const int DongleStatusInvalid = 0;

            private ServerStatusCallBack onDongleCallBack;

            /// <summary>A new subscriber is told the dongle state at once; it is never valid.</summary>
            public event ServerStatusCallBack OnDongleCallBack
            {
                add
                {
                    onDongleCallBack += value;
                    value?.Invoke(0, DongleStatusInvalid);
                }
                remove
                {
                    onDongleCallBack -= value;
                }
            }

            internal void RaiseContinuousRunStatus(uint id, int status)
            {
                OnModuleContinousRunStatusCallBack?.Invoke(id, status);
            }

            public IMVS_PROCESS_INFO_LIST? GetAllProcessList()
            {
                List<HostModule> processes;
                lock (Host.Sync)
                {
                    processes = Host.Modules.Values.Where(p => Host.IsProcess(p.Id) && p.ParentId == 0).OrderBy(p => p.Id).ToList();
                }
                return new IMVS_PROCESS_INFO_LIST
                {
                    nNum = (uint)processes.Count,
                    astProcessInfo = processes.Select(p => new IMVS_PROCESS_INFO { nProcID = p.Id, strProcName = StringUtil.UTF8GetFixLenBytes(p.Name, 256) }).ToArray(),
                };
            }
        }

        public class CollectionManager
        {
            /// <summary>Asks the user for a file to export to; null when cancelled.</summary>
            public string OpenExportDialog(string strTitle, string strFilter, string strInitDir)
            {
                using (var dialog = new System.Windows.Forms.SaveFileDialog { Title = strTitle, Filter = strFilter, InitialDirectory = strInitDir })
                {
                    return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.FileName : null;
                }
            }

            public void SyncExportGroupModule(uint nGroupId, uint nLevel, string strPath, string strPassword)
            {
                ServerSDKManager.serverSDKManager.mModuleManager.SyncExportGroupModule(nGroupId, nLevel, strPath, strPassword);
            }

            public void ExportGroup(uint nGroupId, uint nLevel, string strPath, string strPassword)
            {
                ServerSDKManager.serverSDKManager.mModuleManager.SyncExportGroupModule(nGroupId, nLevel, strPath, strPassword);
            }

            /// <summary>Writes a process with its modules to a file that SyncImportProcess reads.</summary>
            public void SyncExportProcess(uint nProcessId, string strPath, string strPassword)
            {
                var events = ServerSDKManager.serverSDKManager.mProcessManager;
                events.RaiseExport(nProcessId, 0);
                Host.Export(nProcessId, strPath, strPassword);
                events.RaiseExport(nProcessId, 1);
                events.RaiseExport(nProcessId, 2);
            }
        }

        public class GlobalModuleManager
        {
            /// <summary>The global modules of a type (3 communication, 4 data queue, 5 global variables, 7 light).</summary>
            public IMVS_MODULE_BASIC_INFO_LIST? GetModuleListByType(uint nModuleType)
            {
                List<HostModule> modules;
                lock (Host.Sync)
                {
                    modules = Host.Modules.Values.Where(p => p.Type == nModuleType && !Host.IsProcess(p.Id)).OrderBy(p => p.Id).ToList();
                }
                if (modules.Count == 0) throw new VmException(ErrorCodes.NoData, "No module of type " + nModuleType);
                return new IMVS_MODULE_BASIC_INFO_LIST
                {
                    nNum = (uint)modules.Count,
                    astModuleInfo = modules.Select(p => new IMVS_MODULE_BASIC_INFO
                    {
                        nModuleID = p.Id,
                        strModuleName = StringUtil.UTF8GetFixLenBytes(p.Name, 256),
                        strDisplayName = StringUtil.UTF8GetFixLenBytes(p.DisplayName, 256),
                    }).ToArray(),
                };
            }

            public void BindGlobalVarParam(IMVS_BIND_GLOBALVAR_PARAM_INFO_LIST stBindList)
            {
                lock (Host.Sync)
                {
                    for (int i = 0; i < stBindList.nNum; i++)
                    {
                        var bind = stBindList.astBindGlobalVarList[i];
                        string name = StringUtil.UTF8GetString(bind.strParamName);
                        Host.GlobalBindings.RemoveAll(p => StringUtil.UTF8GetString(p.strParamName) == name);
                        Host.GlobalBindings.Add(bind);
                    }
                }
            }

            public IMVS_GET_BIND_GLOBALVAR_PARAM_INFO_LIST? GetBindGlobalVarParam(uint nModuleId, int nStartIndex, int nCount)
            {
                Host.Get(nModuleId);
                lock (Host.Sync)
                {
                    var binds = Host.GlobalBindings.Where(p => p.nModuleId == nModuleId).ToList();
                    var page = binds.Skip(Math.Max(nStartIndex, 0)).Take(nCount).ToArray();
                    return new IMVS_GET_BIND_GLOBALVAR_PARAM_INFO_LIST { nTotalNum = binds.Count, nNum = page.Length, astBindGlobalVarList = page };
                }
            }
        }

        public class VmInterfaceManager
        {
            /// <summary>Adds (nIfDelete 0) or removes (1) the subscription of a process output to a module output.</summary>
            public void SetCustomOutputSubscribeInfo(IMVS_CUSTOM_SUBSCRIBE_INFO stSubscribeInfo)
            {
                Host.Get((uint)stSubscribeInfo.nSubProcessID);
                string name = StringUtil.UTF8GetString(stSubscribeInfo.strInputParamName);
                lock (Host.Sync)
                {
                    Host.Subscriptions.RemoveAll(p => p.nSubProcessID == stSubscribeInfo.nSubProcessID && StringUtil.UTF8GetString(p.strInputParamName) == name);
                    if (stSubscribeInfo.nIfDelete == 0) Host.Subscriptions.Add(stSubscribeInfo);
                }
            }

            /// <summary>The run policy (thread count, CPU cores) of every process.</summary>
            public IMVS_PROCEDURE_RUN_POLICY? GetProcedureRunPolicy()
            {
                lock (Host.Sync)
                {
                    var policies = Host.Modules.Values.Where(p => Host.IsProcess(p.Id) && p.ParentId == 0).OrderBy(p => p.Id).Select(p => p.Policy).ToArray();
                    return new IMVS_PROCEDURE_RUN_POLICY
                    {
                        stCustomRunPolicy = new IMVS_CUSTOM_RUN_POLICY { nNum = policies.Length, stPolicyList = policies },
                    };
                }
            }

            public void SetProcedureRunPolicy(IMVS_PROCEDURE_RUN_POLICY stPolicy)
            {
                lock (Host.Sync)
                {
                    for (int i = 0; i < stPolicy.stCustomRunPolicy.nNum; i++)
                    {
                        var policy = stPolicy.stCustomRunPolicy.stPolicyList[i];
                        HostModule process;
                        if (Host.Modules.TryGetValue(policy.nProcessID, out process)) process.Policy = policy;
                    }
                }
            }
        }

        public class ModuleResultManager
        {
            /// <summary>
            /// Fills the properties of a module's result object from a result record: each
            /// parameter goes to the property of its name (first value for a single value, all
            /// values for an array), and ModuStatus takes the record's status.
            /// </summary>
            public void SetModuleResult(ref IMVS_MODULE_RESULT_INFO_LIST_EX_Data stData, ref CModuleResultBase result, bool bClear)
            {
                if (stData == null || result == null) return;
                var type = result.GetType();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                var status = type.GetProperty("ModuStatus", flags);
                if (status != null && status.PropertyType == typeof(int)) status.SetValue(result, (int)stData.nStatus);
                foreach (var item in stData.pInfo)
                {
                    var property = type.GetProperty(item.strParamName ?? "", flags);
                    if (property == null || !property.CanWrite) continue;
                    object value = ValueFor(item, property.PropertyType);
                    if (value != null) property.SetValue(result, value);
                }
            }

            private static object ValueFor(IMVS_MODULE_RESULT_INFO_EX_Data item, Type type)
            {
                if (type == typeof(int)) return item.pIntValue?.FirstOrDefault();
                if (type == typeof(int[])) return item.pIntValue;
                if (type == typeof(float)) return item.pFloatValue?.FirstOrDefault();
                if (type == typeof(float[])) return item.pFloatValue;
                if (type == typeof(string)) return item.pStringValue?.Select(p => p.strValue).FirstOrDefault();
                if (type == typeof(string[])) return item.pStringValue?.Select(p => p.strValue).ToArray();
                if (type == typeof(ImageBaseData))
                {
                    var bytes = item.pImageValue?.FirstOrDefault()?.GetData();
                    return bytes == null ? null : new ImageBaseData(bytes, (uint)bytes.Length, 0, 0, 0);
                }
                return null;
            }
        }
    }

    /// <summary>The server's module calls (ServerSDKManager.serverSDKManager.mModuleManager).</summary>
    public class ModuleManager
    {
        private static Host Host
        {
            get { return ServerSDKManager.Host; }
        }

        public event ModuleResultCallBack OnModuleResultCallBack;
        public event ServerStatusCallBack OnReportModuleStatusCallBack;
        public event ServerStatusCallBack OnImportGroupBeginCallBack;
        public event ServerStatusCallBack OnImportGroupProcessCallBack;
        public event ServerDataCallBack OnImportGroupUiDataCallBack;
        public event ServerStatusCallBack OnImportGroupEndCallBack;
        public event ServerStatusCallBack OnExportGroupBeginCallBack;
        public event ServerStatusCallBack OnExportGroupProcessCallBack;
        public event ServerStatusCallBack OnExportGroupEndCallBack;

        internal void RaiseModuleResult(IMVS_MODULE_RESULT_INFO_LIST_EX_Data data)
        {
            OnModuleResultCallBack?.Invoke(data, true);
            OnReportModuleStatusCallBack?.Invoke(data.nModuleID, (int)data.nStatus);
        }

        internal static IMVS_MODULE_RESULT_INFO_LIST_EX_Data ToData(IMVS_MODULE_RESULT_INFO_LIST_EX record)
        {
            var results = record.results ?? new List<IMVS_MODULE_RESULT_INFO_EX_Data>();
            return new IMVS_MODULE_RESULT_INFO_LIST_EX_Data
            {
                nModuleID = record.nModuleID,
                nCycleID = record.nCycleID,
                nExecuteCount = record.nExecuteCount,
                nStatus = record.nStatus,
                nErrorCode = record.nErrorCode,
                nResultNum = results.Count,
                pInfo = results.ToList(),
            };
        }

        /// <summary>The newest result of a module, or null when it has none yet.</summary>
        public IMVS_MODULE_RESULT_INFO_LIST_EX? QueryModuleOneResult(uint nModuleId, bool bNewest = true)
        {
            var module = Host.Get(nModuleId);
            lock (Host.Sync)
            {
                var own = module.History.Where(p => p.nModuleID == nModuleId);
                return own.Any() ? own.First() : (IMVS_MODULE_RESULT_INFO_LIST_EX?)null;
            }
        }

        /// <summary>
        /// The values of one result parameter, as the result record holds them: int[], float[],
        /// IMVS_MODULE_STRING_VALUE_EX[] (strings and byte arrays) or IMVS_MODULE_CHUNK_VALUE_EX_Data[]
        /// (images and point sets).
        /// </summary>
        public static object GetValueFromServer(IMVS_MODULE_RESULT_INFO_EX_Data info)
        {
            switch ((IMVS_MODULE_BASE_DATA_TYPE)info.nParamType)
            {
                case IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_INT: return info.pIntValue;
                case IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_FLOAT: return info.pFloatValue;
                case IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_STRING: return info.pStringValue;
                case IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_BYTEARRAY: return info.pByteValue;
                case IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_IMAGE: return info.pImageValue;
                default: return info.pChunkValue;
            }
        }

        /// <summary>The result parameters of a result record.</summary>
        public IMVS_MODULE_RESULT_INFO_LIST_EX_Data PreProData(IMVS_MODULE_RESULT_INFO_LIST_EX stResult)
        {
            return ToData(stResult);
        }

        /// <summary>Results of a module and of the modules inside it, newest first, from nStartIndex on.</summary>
        public IMVS_QUERY_MODULE_RES_INFO_LIST? QueryModuleHistoryResult(uint nModuleId, int nStartIndex, uint nSize, bool bWithChildren = true, bool bNewestFirst = true)
        {
            var module = Host.Get(nModuleId);
            lock (Host.Sync)
            {
                var list = module.History.Skip(Math.Max(nStartIndex, 0)).Take((int)nSize).ToArray();
                if (!bNewestFirst) Array.Reverse(list);
                return new IMVS_QUERY_MODULE_RES_INFO_LIST { nNum = list.Length, pastModuResultList = list };
            }
        }

        /// <summary>Runs one module on its own.</summary>
        public void SyncSelfRun(uint nModuleId)
        {
            Host.Run(nModuleId, true);
        }

        public IMVS_NODE_TREE_INFO? GetFirstLayerModuleTree(uint nObjectId, uint nObjectType)
        {
            return ServerSDKManager.serverSDKManager.mProcessManager.GetFirstLayerModuleTree(nObjectId, nObjectType);
        }

        public void EnableModule(uint nModuleId, uint nEnable)
        {
            var module = Host.Get(nModuleId);
            lock (Host.Sync)
            {
                module.Enabled = nEnable != 0;
            }
        }

        public IMVS_MODULE_ENABLE_STATE_LIST? GetMultiModuEnableState(IMVS_MODULE_ID_LIST stModuleList)
        {
            var states = new List<IMVS_MODULE_ENABLE_STATE>();
            for (int i = 0; i < stModuleList.nNum; i++)
            {
                var module = Host.Get(stModuleList.anModuleId[i]);
                states.Add(new IMVS_MODULE_ENABLE_STATE { nModuleId = module.Id, nEnable = module.Enabled ? 1u : 0u });
            }
            return new IMVS_MODULE_ENABLE_STATE_LIST { nNum = states.Count, astModuState = states.ToArray() };
        }

        public void SyncExportGroupModule(uint nGroupId, uint nLevel, string strPath, string strPassword)
        {
            OnExportGroupBeginCallBack?.Invoke(nGroupId, 0);
            Host.Export(nGroupId, strPath, strPassword);
            OnExportGroupProcessCallBack?.Invoke(nGroupId, 100);
            OnExportGroupEndCallBack?.Invoke(nGroupId, 0);
        }

        /// <summary>
        /// Adds a module of type strModuleName to the set nParentId (a group for "IMVSGroup"),
        /// under nModuleId when that ID is free, and names it after its type and number.
        /// </summary>
        public IMVS_MODULE_INFO SyncAddModule(uint nParentId, string strModuleName, uint nModuleId)
        {
            Host.Get(nParentId);
            bool isGroup = strModuleName == "IMVSGroup";
            lock (Host.Sync)
            {
                uint id = nModuleId != 0 && !Host.Modules.ContainsKey(nModuleId) ? nModuleId
                    : isGroup ? Host.NextId(Host.GroupIdBase, Host.ModuleIdBase) : Host.NextId(Host.ModuleIdBase, uint.MaxValue);
                int number = Host.Children(nParentId).Count(p => p.Name == strModuleName) + 1;
                return ServerSDKManager.ProcessManager.Info(Host.Add(id, nParentId, strModuleName, strModuleName + number, 0));
            }
        }

        /// <summary>Reads a group file (written by SyncExportGroupModule) into the set nParentId as a new group.</summary>
        public IMVS_MODULE_INFO? SyncImportGroupModule(uint nParentId, string strPath, string strPassword)
        {
            // The solution (10999 on the front end) is the host's parent 0, as of the processes.
            if (nParentId == 10999u) nParentId = 0u; else Host.Get(nParentId);
            OnImportGroupBeginCallBack?.Invoke(nParentId, 0);
            var group = Host.Import(strPath, strPassword, nParentId, Host.GroupIdBase, Host.ModuleIdBase);
            OnImportGroupProcessCallBack?.Invoke(group.Id, 100);
            OnImportGroupEndCallBack?.Invoke(group.Id, 0);
            return ServerSDKManager.ProcessManager.Info(group);
        }

        public void DeleteGroupModule(uint nGroupId)
        {
            Host.Get(nGroupId);
            Host.Remove(nGroupId);
        }

        /// <summary>The IO list of a group (inputs and outputs given by name and value type).</summary>
        public void SetGroupIO(IMVS_GROUP_IO_INFO_LIST stGroupIo)
        {
            var group = Host.Get(stGroupIo.nGroupId);
            lock (Host.Sync)
            {
                group.GroupInputs = stGroupIo.stGroupInput.Take((int)stGroupIo.nInputNum)
                    .Select(p => Host.ValueIo(StringUtil.UTF8GetString(p.strParamName), Host.IoTypeName(p.nValueType))).ToList();
                group.GroupOutputs = stGroupIo.stGroupOutput.Take((int)stGroupIo.nOutputNum)
                    .Select(p => Host.ValueIo(StringUtil.UTF8GetString(p.strParamName), Host.IoTypeName(p.nValueType))).ToList();
            }
        }

        public void SetModuInputIOInfo(uint nModuleId, IMVS_MODULE_IO_INFO_LIST stIoList)
        {
            var module = Host.Get(nModuleId);
            var list = Host.ReadIoList(stIoList.pstModuIoInfo, stIoList.nNum);
            lock (Host.Sync)
            {
                module.InputIo = list;
            }
        }

        public void SetModuOutputIOInfo(uint nModuleId, IMVS_MODULE_IO_INFO_LIST stIoList)
        {
            var module = Host.Get(nModuleId);
            var list = Host.ReadIoList(stIoList.pstModuIoInfo, stIoList.nNum);
            lock (Host.Sync)
            {
                module.OutputIo = list;
            }
        }

        public void SetModuleParamBinding(IMVS_BIND_MODULE_PARAM_INFO_LIST stBindList)
        {
            for (int i = 0; i < stBindList.nNum; i++)
            {
                var bind = stBindList.astBindModuVarList[i];
                var module = Host.Get(bind.nModuleId);
                string name = StringUtil.UTF8GetString(bind.strParamName);
                lock (Host.Sync)
                {
                    module.Bindings.RemoveAll(p => StringUtil.UTF8GetString(p.strParamName) == name);
                    module.Bindings.Add(bind);
                }
            }
        }

        public IMVS_GET_BIND_MODULE_PARAM_INFO_LIST? GetModuleParamBindingList(uint nModuleId, int nStartIndex, int nCount)
        {
            var module = Host.Get(nModuleId);
            lock (Host.Sync)
            {
                var list = module.Bindings.Skip(Math.Max(nStartIndex, 0)).Take(nCount).ToArray();
                return new IMVS_GET_BIND_MODULE_PARAM_INFO_LIST { nTotalNum = module.Bindings.Count, nNum = list.Length, astBindModuVarList = list };
            }
        }

        public void DelModuleParamBinding(IMVS_UNBIND_MODULE_PARAM_INFO_LIST stUnBindList)
        {
            for (int i = 0; i < stUnBindList.nNum; i++)
            {
                var unbind = stUnBindList.astBindModuVarList[i];
                var module = Host.Get(unbind.nModuleId);
                string name = StringUtil.UTF8GetString(unbind.strParamName);
                lock (Host.Sync)
                {
                    module.Bindings.RemoveAll(p => StringUtil.UTF8GetString(p.strParamName) == name);
                }
            }
        }

        public int SetBinaryData(uint nModuleId, string strParamName, byte[] data, uint nTimeout)
        {
            Host.SetParam(nModuleId, strParamName, data);
            return 0;
        }

        /// <summary>
        /// Copies a binary parameter into memory that the caller frees with FreeHGlobal and
        /// returns its length; 0 and no memory when the module has no such parameter.
        /// </summary>
        public int GetBinaryData(uint nModuleId, string strParamName, out IntPtr pData, uint nTimeout)
        {
            pData = IntPtr.Zero;
            byte[] data = Host.GetParam(nModuleId, strParamName);
            if (data == null || data.Length == 0) return 0;
            pData = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, pData, data.Length);
            return data.Length;
        }

        public void GetParamValue(uint nModuleId, string strParamName, ref string strValue, bool bWait)
        {
            byte[] data = Host.GetParam(nModuleId, strParamName);
            if (data == null) throw new VmException(ErrorCodes.NoData, "No parameter " + strParamName);
            strValue = Host.Text(data);
        }

        /// <summary>
        /// The parameters of the listed modules whose name contains strKey (bFuzzy) or equals
        /// it. The values stay valid until the next query.
        /// </summary>
        public IMVS_UIPARAM_INFO_LIST FuzzyQueryUIParamValue(IMVS_MODULE_ID_LIST stModuleList, string strKey, bool bFuzzy)
        {
            Host.FreeQueryBlocks();
            var infos = new List<IMVS_UIPARAM_INFO>();
            for (int i = 0; i < stModuleList.nNum; i++)
            {
                HostModule module;
                lock (Host.Sync)
                {
                    if (!Host.Modules.TryGetValue(stModuleList.anModuleId[i], out module)) continue;
                }
                List<KeyValuePair<string, byte[]>> found;
                lock (Host.Sync)
                {
                    found = module.Params.Where(p => bFuzzy ? p.Key.Contains(strKey) : p.Key == strKey).ToList();
                }
                if (found.Count == 0) continue;
                infos.Add(new IMVS_UIPARAM_INFO
                {
                    nObjectId = module.Id,
                    nValNum = found.Count,
                    astParamVal = found.Select(p => new IMVS_UIPARAM_VALUE
                    {
                        strParamName = StringUtil.UTF8GetFixLenBytes(p.Key, 256),
                        nLen = (uint)p.Value.Length,
                        pData = Host.KeepForQuery(p.Value),
                    }).ToArray(),
                });
            }
            return new IMVS_UIPARAM_INFO_LIST { nNum = infos.Count, astUiParamInfo = infos.ToArray() };
        }

        /// <summary>Drops the parameters set on a module, so that it has its defaults again.</summary>
        public void ResetModuleParam(uint nModuleId)
        {
            var module = Host.Get(nModuleId);
            lock (Host.Sync)
            {
                module.Params.Clear();
            }
        }

        /// <summary>Copies the parameters and user data of one module to another.</summary>
        public void CopyModuleParam(uint nSourceId, uint nTargetId)
        {
            var source = Host.Get(nSourceId);
            var target = Host.Get(nTargetId);
            lock (Host.Sync)
            {
                target.Params = new Dictionary<string, byte[]>(source.Params);
                target.UserData = new Dictionary<string, byte[]>(source.UserData);
            }
        }
    }
}
