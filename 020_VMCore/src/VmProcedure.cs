/*
 * Represents one procedure: a module set whose ID is the server process ID held in procInfo. Most
 * properties and actions forward to ServerSDKManager.serverSDKManager's process, module and
 * collection managers, then raise property-change notifications on this object, its Parent or the
 * solution. A procedure gets its ID, name and Parent from Init. Init is called from
 * CreateToModuleSet for a new server process, or with info supplied by other code. Dispose tears
 * the procedure down, and copying goes Export, then VmSolution.ImportProFile, then
 * procedureInfoCopy on the new copy. Each Run overload sets IsRunning around a synchronous server
 * execute and resets it in a finally block. RefreshResult replays the newest history results
 * whenever the cached IO execute counts are behind the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Apps.ErrorCode;
using Apps.Localization;
using Apps.Log;
using DaltaNor.Common;
using Dorderix.Util;
using VMControls.Interface;
using VM.PlatformSDKCS;

namespace VM.Core
{
    /// <summary>
    /// Procedure node built on VmModuleSet, whose Modules are the procedure's child modules. The
    /// IVMRun and IVmProcedure members are implemented explicitly and mostly wrap the public
    /// properties and private fields declared below.
    /// </summary>
    public class VmProcedure : VmModuleSet, IVMRun, IVmProcedure
    {

        #region 类成员
        /// <summary>
        /// 选中的模块
        /// </summary>
        public VmModule SelectedModule { get; set; }

        /// <summary>
        /// Server-side process description. Its nProcID is the only backing store for ID. Init
        /// replaces the whole struct, while the internal constructor writes only nProcID.
        /// </summary>
        private VM.PlatformSDKCS.ImvsSdkDefine.IMVS_PROCESS_INFO procInfo;
        /// <summary>
        /// 流程运行时间，单位ms
        /// </summary>
        private float processTime;
        // 是否可执行自身节点
        internal bool canModuleSelfExecute = false;

        /// <summary>
        /// Backing field for ContinuousRunEnable. UpdateGlobalRunStatus and UpdateContinusRunStatus
        /// write it directly, without the server start/stop calls that the public setter makes, so
        /// they can mirror state the server already has.
        /// </summary>
        private bool continousRunEnable = false;
        /// <summary>
        /// 是否全局连续运行
        /// </summary>
        private bool isGlobalRuning = false;

        /// <summary>
        /// Cached step-run flag. The IsProcessRunStop getter overwrites it from the server on every
        /// read, so between reads it only reflects the last get or set.
        /// </summary>
        private bool _IsProcessRunStop = false;

        private DynamicOutput dynamicOutput;

        /// <summary>
        /// Init sets this to true, without a change notification, when UserData holds calibration
        /// data. The IVmProcedure setter raises "IsBootMode" only when the value actually changes.
        /// </summary>
        private bool isBootMode;
        /// <summary>
        /// Holds whatever Init read from UserData["CalibData"]. SaveCalibData branches on whether
        /// it is null.
        /// </summary>
        private object calibrationData = null;

        /// <summary>
        /// 通讯耗时
        /// </summary>
        private float transmissionTime;


        /// <summary> 
        /// 是否可用本流程中的所有模块（true：可以操作让其他模块进行增删） 
        /// </summary> 
        private bool needGetAllModulesCallBack;

        /// <summary>
        /// Raised through InvokeOnWorkBeginStatusCallBack with a ValueEventArgs carrying the result
        /// object and the execute count.
        /// </summary>
        public event EventHandler OnWorkBeginStatusCallBack;

        /// <summary>
        /// Raised through InvokeOnWorkEndStatusCallBack. The payload has the same shape as the
        /// begin event.
        /// </summary>
        public event EventHandler OnWorkEndStatusCallBack;

        #endregion

        #region IVmProcedure接口实现
        /// <summary>
        /// 流程是否可以自执行
        /// </summary>
        bool IVmProcedure.CanModuleSelfExecute => canModuleSelfExecute;

        /// <summary>
        /// Reports running when this procedure's own flag is set or when the whole solution is in
        /// continuous self-execute. Interface callers therefore see "running" during solution-wide
        /// runs even if IsRunning here is false.
        /// </summary>
        bool IVMRun.IsRunning => IsRunning || ((IVmSolution)VmSolution.Instance).IsContinuousSelfExecute;

        /// <summary>
        /// Forwards to the public ContinuousRunEnable. The server start and stop calls therefore
        /// happen in that setter, and this wrapper only skips the call when the value is unchanged.
        /// </summary>
        bool IVMRun.ContinuousRunEnable
        {
            get
            {
                return ContinuousRunEnable;
            }
            set
            {
                if (ContinuousRunEnable != value)
                {
                    ContinuousRunEnable = value;
                }
            }
        }

        bool IVmProcedure.IsBootMode
        {
            get 
            {
                return isBootMode;
            }
            set
            { 
                if (isBootMode != value)
                {
                    isBootMode = value;
                    OnPropertyChanged("IsBootMode");
                }
            }
        }

        /// <summary>
        /// The comparison uses reference equality, because both sides are typed object. Assigning a
        /// different but equal-looking instance still stores it and raises "CalibrationData".
        /// </summary>
        object IVmProcedure.CalibrationData
        {
            get 
            {
                return calibrationData;
            }
            
            set
            {
                if (calibrationData != value)
                {
                    calibrationData = value;
                    OnPropertyChanged("CalibrationData");
                }
            }
        }

        /// <summary> 
        /// 是否可用本流程中的所有模块（true：可以操作让其他模块进行增删） 
        /// </summary> 
        bool IVmProcedure.NeedGetAllModulesCallBack
        { 
            get
            { 
                return needGetAllModulesCallBack;
            }
            set
            { 
                // On a change, the flag is stored and announced with OnModuleParamChanged rather
                // than OnPropertyChanged. The solution then recomputes the all-modules callback
                // status for every procedure.
                if (needGetAllModulesCallBack != value)
                { 
                    needGetAllModulesCallBack = value;
                    OnModuleParamChanged("NeedGetAllModulesCallBack");
                    ((IVmSolution)VmSolution.Instance).ResetAllModulesCallBackStatus();
                }
            } 
        }

        #endregion

        #region Module工具方法

        /// <summary>
        /// 外部保存标定数据到流程节点上
        /// </summary>
        public SaveCalibrationData SaveCalibDataToUserData = null;

        /// <summary>
        /// Signature of the external hook that SaveCalibData invokes to write calibrationData into
        /// this node's user data.
        /// </summary>
        public delegate void SaveCalibrationData();

        /// <summary>
        /// Callback signature taking a string. UpdateResult holds an instance of it.
        /// </summary>
        public delegate void UpdateCalibResult(string data);

        public UpdateCalibResult UpdateResult = null;

        /// <summary>
        /// With calibration data present, saving is delegated to SaveCalibDataToUserData, and
        /// nothing happens if no hook is attached. With no data, the "CalibData" entry is cleared,
        /// so a later Init finds null and leaves boot mode off.
        /// </summary>
        void IVmProcedure.SaveCalibData()
        {
            if (calibrationData != null)
            {
                SaveCalibDataToUserData?.Invoke();
            }
            else
            {
                this.UserData["CalibData"] = null;
            }
        }
        #endregion


        /// <summary>
        /// 设置流程I0参数
        /// </summary>
        void IVmProcedure.SetIoParams()
        {
            // Sends every dynamic input and output leaf IO to the server as a group IO list. Both
            // arrays have 1024 fixed slots, filled from index 0. nInputNum and nOutputNum tell the
            // server how many slots are used. Example: 3 dynamic inputs and 2 outputs give
            // nInputNum 3 and nOutputNum 2, and the remaining slots stay default.
            VM.PlatformSDKCS.ImvsSdkDefine.IMVS_PROCEDURE_IO_INFO_LIST stGroupIOInfoList = new VM.PlatformSDKCS.ImvsSdkDefine.IMVS_PROCEDURE_IO_INFO_LIST();
            stGroupIOInfoList.nProcedureId = ID;
            stGroupIOInfoList.stProcInput = new ImvsSdkDefine.IMVS_PROCEDURE_IO_INFO[1024];
            stGroupIOInfoList.stProcOutput = new ImvsSdkDefine.IMVS_PROCEDURE_IO_INFO[1024];
            // Each counter starts at 0 because GetGroupIoList uses it both as the next write index
            // and as the final count.
            uint inputSum = 0;
            uint outputSum = 0;
            GetGroupIoList(Inputs, stGroupIOInfoList.stProcInput, ref inputSum);
            stGroupIOInfoList.nInputNum = inputSum;

            GetGroupIoList(Outputs, stGroupIOInfoList.stProcOutput, ref outputSum);
            stGroupIOInfoList.nOutputNum = outputSum;
            // Reached only if neither list overflowed and every IO type mapped. Otherwise an
            // exception is thrown before anything is sent.
            ServerSDKManager.serverSDKManager.mProcessManager.SetGroupIO(stGroupIOInfoList);
        }
        

        /// <summary>
        /// Detaches the procedure from the solution's lookup tables only. It removes each child
        /// module's ID and its own ID from AllModules, and itself from Modules. Unlike Dispose, it
        /// makes no server delete call, no CommonDispose call and no undo registration. TryRemove
        /// ignores IDs that are already absent.
        /// </summary>
        void IVmProcedure.DeleteSelf()
        {
            try
            {
                VmModuleSet moduleSet = this;
                if (moduleSet != null)
                {
                    foreach (VmModule module in moduleSet.Modules)
                    {
                        VmSolution.Instance.AllModules.TryRemove(module.ID, out var removedModule);
                    }
                    VmSolution.Instance.Modules.Remove(this);
                    VmSolution.Instance.AllModules.TryRemove(ID, out var moduMain);
                }
            }
            catch (Exception ex)
            {
                // Any failure is converted through VmSolution.GetVmException, so callers see one
                // exception type.
                throw VmSolution.GetVmException(ex);
            }
        }

        #region 构造函数
        /// <summary>
        /// DO NOT USE. This will result in a compile error in a future version
        /// </summary>
        [Obsolete("CH: 弃用) | EN: Obsolete)", false)]
        public VmProcedure()
        {
               
        }
        /// <summary>
        /// The ID is written into procInfo first, because ProcedureParam and ProcedureResult read
        /// this.ID when they are constructed. Reordering these lines would give them a stale ID.
        /// </summary>
        internal VmProcedure(uint id, string str)
        {
            procInfo.nProcID = id;
            name = str;
            this.ModuParams = new ProcedureParam(this.ID, this);
            this.ModuResult = new ProcedureResult(this.ID, this);
            dynamicOutput=new DynamicOutput(this);
        }

        /// <summary>
        /// Param and result objects are built with whatever ID the base constructor has left. For a
        /// new procedure, procInfo and ID are filled in later by Init.
        /// </summary>
        public VmProcedure(object param):base(param,"VmProcedure")
        {
            this.ModuParams = new ProcedureParam(this.ID, this);
            this.ModuResult = new ProcedureResult(this.ID, this);
            dynamicOutput = new DynamicOutput(this);
        }
        #endregion

        public override bool IsDynamicModu => true;

        #region ModelBase
        /// <summary>
        /// 模块的名称
        /// </summary>
        public override string StrModuleName
        {
            get
            {
                // Lazily defaults to "ProcedureModule" the first time it is read, unless a value
                // was set earlier.
                if (_StrModuleName == null)
                {
                    _StrModuleName = "ProcedureModule";
                }
                return _StrModuleName;
            }
            set
            {
                SetProperty(ref _StrModuleName, value, "StrModuleName");
            }
        }

        public override string Name
        {
            get
            {
                return name;
            }
            set
            {
                // The server is renamed before the local field changes. If SetProcessName throws,
                // name keeps its old value and no notifications fire. On success, listeners get
                // "Name", and the solution gets "ReName" with the old and new names.
                if (name != value)
                {
                    ServerSDKManager.serverSDKManager.mProcessManager.SetProcessName(ID, value);
                    string oldName = name;
                    name = value;
                    OnPropertyChanged("Name");
                    ((IVmSolution)VmSolution.Instance).OnModuleActionChanged("ReName", oldName, name);
                }
            }
        }

        /// <summary>
        /// ID lives in procInfo.nProcID. The setter changes only this local mirror and tells the
        /// server nothing.
        /// </summary>
        public override uint ID
        {
            get
            {
                return procInfo.nProcID;
            }
            set
            {
                if (value != procInfo.nProcID)
                {
                    procInfo.nProcID = value;
                }
            }
        }

        #region IVmRun
        /// <summary>
        /// 流程处理时间
        /// </summary>
        public override float ProcessTime
        {
            // The setter is internal, so only code inside this assembly updates the time.
            // SetProperty raises "ProcessTime" for bound views.
            get
            {
                return processTime;
            }
            internal set
            {
                SetProperty(ref processTime, value, "ProcessTime");
            }
        }

        /// <summary>
        /// 通讯时间
        /// </summary>
        public float TransmissionTime
        {
            // Communication time, updated internally through SetProperty in the same way as
            // ProcessTime.
            get
            {
                return transmissionTime;
            }
            internal set
            {
                SetProperty(ref transmissionTime, value, "TransmissionTime");
            }
        }

        /// <summary>
        /// On a real change, true starts continuous running on the server and false stops
        /// execution. The field is stored only after the server call returns, so a throwing call
        /// leaves the flag unchanged. The parent is also notified, so its aggregate continuous-run
        /// state refreshes.
        /// </summary>
        public override bool ContinuousRunEnable
        {
            get { return continousRunEnable; }
            set
            {
                if (continousRunEnable != value)
                {
                    if (value)
                        ServerSDKManager.serverSDKManager.mProcessManager.ContinousRunStart(ID);
                    else
                        ServerSDKManager.serverSDKManager.mProcessManager.StopExecute(ID);

                    SetProperty(ref continousRunEnable, value, "ContinuousRunEnable");
                    (Parent as ModelBase).OnPropertyChanged("ContinuousRunEnable");
                }
            }
        }

        /// <summary>
        /// 是否全局连续运行
        /// </summary>
        public bool IsGlobalRuning
        {
            get { return isGlobalRuning; }
            // Besides its own notification, the setter raises "IsRunning", because running state
            // shown through IVMRun depends on global running too.
            set
            {
                if (isGlobalRuning != value)
                {
                    SetProperty(ref isGlobalRuning, value, "IsGlobalRuning");
                    OnPropertyChanged("IsRunning");
                }
            }
        }

        // 屏蔽或启用流程
        public override bool IsForbidden
        {
            // Not cached: every read asks the server for the shield flag, and any nonzero value
            // counts as forbidden.
            get
            {
                uint bShield = 0;
                ServerSDKManager.serverSDKManager.mProcessManager.GetProcedureShieldGlobalCtrl(ID, ref bShield);
                return (bShield != 0);
            }
            // Shielding sends 1 or 0. Forbidding also stops any current execution. Both
            // "IsForbidden" and the derived "IsEnabled" are raised on every set, because there is
            // no equality check.
            set
            {
                ServerSDKManager.serverSDKManager.mProcessManager.ShieldProcess(ID, (uint)(value ? 1 : 0));

                if (value)
                {
                    ServerSDKManager.serverSDKManager.mProcessManager.StopExecute(ID);
                }

                OnPropertyChanged("IsForbidden");
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Inverse view of IsForbidden, so reads also go to the server.
        /// </summary>
        public bool IsEnabled
        {
            get => !IsForbidden;
            set => IsForbidden = !value;
        }

        /// <summary>
        /// 按步执行
        /// </summary>
        public bool IsProcessRunStop
        {
            // Refreshed from the server on each read. Only MV_YES maps to true, and every other
            // returned value maps to false.
            get
            {
                uint RunStop = 0;
                ServerSDKManager.serverSDKManager.mProcessManager.GetProcRunParam(ID, ref RunStop);
                _IsProcessRunStop = (RunStop == (uint)MvProcessRunStop.MV_YES);
                return _IsProcessRunStop;
            }
            // The server is updated first, then the cached field, with a notification.
            set
            {
                ServerSDKManager.serverSDKManager.mProcessManager.SetProcRunParam(ID, (uint)(value ? MvProcessRunStop.MV_YES : MvProcessRunStop.MV_NO));

                SetProperty(ref _IsProcessRunStop, value, "IsProcessRunStop");
            }
        }

        #endregion

        /// <summary>
        /// Procedure names serve as the unique name, so renaming changes UniqueName too.
        /// </summary>
        public override string UniqueName
        {
            get { return Name; }
        }
        #endregion

        #region 模块相关
        /// <summary>
        /// 修改调用状态
        /// </summary>
        /// <param name="isRun"></param>
        internal void UpdateRunStatus(bool isRun)
        {
            // Sets IsRunning and then raises "IsRunning" explicitly, so views refresh when
            // execution state is pushed in from outside.
            IsRunning = isRun;
            OnPropertyChanged("IsRunning");
        }

        /// <summary>
        /// When a global run starts, the local continuous flag is cleared directly, without a
        /// server stop call, and this object and its parent are notified. When the global run ends,
        /// the continuous flag is left as it was.
        /// </summary>
        internal void UpdateGlobalRunStatus(bool isRun)
        {
            IsGlobalRuning = isRun;
            if (isRun)
            {
                continousRunEnable = false;
                OnPropertyChanged("ContinuousRunEnable");
                (Parent as ModelBase).OnPropertyChanged("ContinuousRunEnable");
            }
        }

        /// <summary>
        /// Mirrors continuous-run state reported by the server into both continousRunEnable and
        /// IsRunning. It issues no server calls, unlike the public ContinuousRunEnable setter.
        /// </summary>
        internal override void UpdateContinusRunStatus(bool isRun)
        {
            continousRunEnable = isRun;
            IsRunning = isRun;
            OnPropertyChanged("ContinuousRunEnable");
            (Parent as ModelBase).OnPropertyChanged("ContinuousRunEnable");
        }

        #endregion

        /// <summary>
        /// Adopts server process info: the ID and the name decoded from UTF-8 bytes. It attaches
        /// the procedure to the solution as Parent, then registers a creation undo entry, then
        /// restores calibration data from user data.
        /// </summary>
        internal void Init(ImvsSdkDefine.IMVS_PROCESS_INFO proc)
        {
            procInfo = proc;
            name = Dorderix.Util.StringUtil.UTF8GetString(proc.strProcName);
            Parent = VmSolution.Instance;

            LogHelper.Info("Add Procedure:" + this.ID);

            // Comparing with true also covers a missing service, because a null-conditional call
            // yields null, not true.
            if (Ioc.Get<IUnRedoService>()?.IsNeedExport() == true)
            {
                try
                {
                    // The export message is set before Export and cleared in the finally block,
                    // even when Export throws.
                    Ioc.Get<IUnRedoService>()?.GetExportMessage("lang_CreateProcess");

                    var path = (string)Export();
                    string desc = string.Format("{0}:{1}", AppLocalizationService.GetLang("增加"), this.FullName);
                    // The undo entry keeps the exported file path and full name. Import_Process
                    // and Delete_Process are passed in the opposite order from the deletion entry
                    // registered in Dispose.
                    Ioc.Get<IUnRedoService>()?.Register(
                        new ProcessUnRedoOperation(
                            Import_Process,
                            Delete_Process,
                            new UnRedo_ProcessData
                            {
                                Path = path,
                                FullName = this.FullName,
                                Point = null,
                                Calib = null
                            }
                        ), desc
                    );
                }
                finally
                {
                    Ioc.Get<IUnRedoService>()?.GetExportMessage("");
                }
            }

            //初始化标定数据
            try
            {
                //bin数据取出
                var vecData = this.UserData["CalibData"];

                if (vecData == null)
                {
                    calibrationData = null;
                }
                else
                {
                    this.calibrationData = vecData;
                    isBootMode = true;
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Finds the procedure by full name in the solution. If no procedure has that name, it does
        /// nothing; otherwise it disposes it, which removes it locally and on the server.
        /// </summary>
        private void Delete_Process(UnRedo_ProcessData data, IUnRedoParams unRedoParams)
        {
            var procedure = VmSolution.Instance[data.FullName];
            if (procedure == null)
            {
                return;
            }
            (procedure as VmProcedure).Dispose();
        }

        /// <summary>
        /// With an exported path, the file is re-imported, and the path is passed by ref. Without a
        /// path, a new empty procedure is created instead.
        /// </summary>
        private void Import_Process(UnRedo_ProcessData data, IUnRedoParams unRedoParams)
        {
            if (data.Path != null)
            {
                VmSolution.ImportProFile(ref data.Path, null, true, 0, false, false, null);
            }
            else
            {
                ((IVmSolution)VmSolution.Instance).CreateProcedure();
            }
        }

        /// <summary>
        /// 复制流程信息
        /// </summary>
        /// <param name="oldProcedure"></param>
        private void procedureInfoCopy(VmProcedure oldProcedure)
        {
            //初始化旧流程模块的输入输出源和目标
            foreach (var item in oldProcedure.PreModules)
            {
                // For each predecessor module of the old procedure, the per-procedure user-data
                // entries keyed "SourceIndex" plus name and "TargetIndex" plus name are copied to
                // keys built from this procedure's name. Missing values default to 2 and 0.
                // Example: old name "A", new name "B", SourceIndexA holding 5 gives SourceIndexB
                // holding 5; with no SourceIndexA it gets 2.
                var index = 2;
                var vecData = item.UserData["SourceIndex" + oldProcedure.Name];
                if (vecData != null)
                {
                    index = ExternalCallHelper.BytesToStruct<int>(vecData, 0, vecData.Length);
                }
                item.UserData["SourceIndex" + this.Name] = ExternalCallHelper.StructToBytes(index);

                var rootIndex = 0;
                var vvecData = item.UserData["TargetIndex" + oldProcedure.Name];
                if (vvecData != null)
                {
                    rootIndex = ExternalCallHelper.BytesToStruct<int>(vvecData, 0, vvecData.Length);
                }
                item.UserData["TargetIndex" + this.Name] = ExternalCallHelper.StructToBytes(rootIndex);
                // The copy becomes a successor of each predecessor. The Contains check prevents
                // adding the same link twice.
                if (!item.NextModules.Contains(this))
                {
                    item.NextModules.Add(this);
                }
            }
            // Dynamic IO is initialised before PasteIO, so the new Inputs and Outputs exist when
            // the mappings are copied.
            InitDynamicIO();

            //初始化旧流程输入输出和新流程对应关系
            Dictionary<object, object> dictModuleConverter = new Dictionary<object, object>();
            // Maps the old procedure to this one, so PasteIO can redirect references that pointed
            // at the original onto the copy.
            dictModuleConverter[oldProcedure] = this;
            //初始化输入序号映射
            PasteIO(oldProcedure.Inputs, this.Inputs, dictModuleConverter);
            //初始化输出序号映射
            PasteIO(oldProcedure.Outputs, this.Outputs, dictModuleConverter);
        }

        internal override void RefreshResult()
        {
            //如果刚刚打开的流程没有执行过，更新一下流程执行次数
            if (ExecuteCount == 0 && VmSolution.IsTakeOver)
            {
                UpdateProcedureExecuteCount();
            }
            //如果流程没有在运行，那就更新输入输出时间戳对应的结果
            uint maxExcuteCount = 0;
            // Highest execute count among leaf IOs without a time stamp. It stays 0 when there are
            // none.
            var leafIOS = leafIOsWithoutTimeStamp.Values;
            var exCountQuery = leafIOS?.Select(p => p.ExecuteCount);

            if (exCountQuery != null && exCountQuery.Count() > 0)
            {
                maxExcuteCount = exCountQuery.Max();
            }

            // Nothing to refresh while running, while forbidden, or when the IOs already match.
            // Example: ExecuteCount 10 with a highest leaf count of 10 returns here. A count of 0
            // with no leaf IOs also returns, because both are 0.
            if ((IsRunning || IsForbidden) || (maxExcuteCount == ExecuteCount)) //正在运行→正运行时间戳值一致
            {
                return;
            }
            //更新输入时间戳
            //输出执行次数
            try
            {
                // Asks for up to 40 history entries starting at index 0. Entry 0 is treated as the
                // newest run.
                ImvsSdkDefine.IMVS_QUERY_MODULE_RES_INFO_LIST? outResultList =
                ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleHistoryResult(ID, 0, 40);
                if (outResultList == null)
                {
                    return;
                }
                //获取最近一次执行的IO值范围
                var ncurExecCount = (uint)(outResultList.Value.nNum > 0 ? outResultList.Value.pastModuResultList[0].nExecuteCount : 0);
                if (ncurExecCount == 0)
                    return;

                var num = 0;
                // Walks from the last entry back to index 0 and replays only entries with the
                // newest count. Self-executing entries are skipped unless at index 0. Example:
                // counts [12, 12, 11] replay index 1, then index 0.
                for (int i = outResultList.Value.nNum - 1; i >= 0; i--)
                {
                    if (outResultList.Value.pastModuResultList[i].nExecuteCount == ncurExecCount)
                    {
                        //只在最后一步显示自执行的结果
                        if (outResultList.Value.pastModuResultList[i].bIsSelfExecute == (uint)MVMODULE_SELF_EXECUTE.CAN_SELF_EXECUTE && i != 0)
                        {
                            continue;
                        }
                        VmSolution.MModuleManager_OnModuleResultCallBack(ServerSDKManager.serverSDKManager.mModuleManager.PreProData(outResultList.Value.pastModuResultList[i]), false);
                        num++;
                    }
                }

                // The procedure and both IO collections now carry the replayed count, so the next
                // call returns early at the comparison above.
                ExecuteCount = ncurExecCount;

                Inputs.SetExecuteCount(ncurExecCount);
                Outputs.SetExecuteCount(ncurExecCount);
            }
            catch (VmException ex)
            {
                LogHelper.Error(ErrorCodeInfo.GetErrorInfo(ex.errorCode));
                return;
            }
        }

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        internal void InvokeOnWorkBeginStatusCallBack(object result, uint excuteCount)
        {
            OnWorkBeginStatusCallBack?.Invoke(this, new ValueEventArgs() { Value = result, ExecuteCount = excuteCount });
        }

        internal void InvokeOnWorkEndStatusCallBack(object result, uint excuteCount)
        {
            OnWorkEndStatusCallBack?.Invoke(this, new ValueEventArgs() { Value = result, ExecuteCount = excuteCount });
        }

        /// <summary>
        /// Returns whatever VmSolution.Export_Procedure produces. Callers in this class cast it to
        /// a string file path and treat null as an export that produced no file.
        /// </summary>
        protected internal override object Export()
        {
            return VmSolution.Export_Procedure(this);
        }

        internal void SetProcedureRelateIO(VM.PlatformSDKCS.ImvsSdkDefine.IMVS_MODULE_SUBSCRIBE_INFO_LIST m_list)
        {
            // Rebuilds RelateIO links from the server subscription list. Each entry names a local
            // input leaf, a publisher output name and a publisher module ID.
            for (int i = 0; i < m_list.nNum; i++)
            {
                ImvsSdkDefine.IMVS_SUBSCRIBE_INFO subRelateInfo = m_list.pstSubscribeInfo[i];
                string inputIO = VM.PlatformSDKCS.StringUtil.UTF8GetString(subRelateInfo.strSubInput);
                string outputIO = VM.PlatformSDKCS.StringUtil.UTF8GetString(subRelateInfo.strPubOutput);
                uint nPubModuleID = subRelateInfo.nPubModuleID;

                var input = GetLeafIO(inputIO);

                IEnumerable<VmModule> query;
                // An input that is one of this procedure's output leaves is fed from inside, so
                // publishers are looked up among its child modules. Any other input is fed from
                // outside: the parent itself or the parent's modules. Both scopes also include
                // solution modules with ID 13000.
                if (Outputs.GetAllLeafIO().Contains(input))
                {
                    query = Modules;
                    query = query.Concat(VmSolution.Instance.Modules.Where(p => p.ID == 13000));
                }
                else
                {
                    query = new object[] { Parent }.Concat((Parent as VmModuleSet).Modules).OfType<VmModule>();
                    query = query.Concat(VmSolution.Instance.Modules.Where(p => p.ID == 13000));
                }

                // A constant publisher gets no module lookup. The output name is wrapped as a
                // VmConstantIO with the input's type, rooted at this procedure.
                if (subRelateInfo.nIsPubConstant == (uint)EALG_RUN_MODE.CONSTANT_OUTPUT_PARAM)
                {
                    var vmConstantIO = new VmConstantIO
                    {
                        Name = outputIO,
                        TypeName = input.TypeName,
                        Root = this,
                    };
                    input.RelateIO = vmConstantIO;
                }
                else
                {
                    // Takes the first module in scope with the publisher ID and looks up its leaf
                    // by name. For module 13000, a missing leaf triggers InitGlobalIo and a second
                    // lookup. The result, possibly null, becomes the relation.
                    var output = query.FirstOrDefault(p => p.ID == nPubModuleID);
                    VmIO relateIO = null;
                    relateIO = output.GetLeafIO(outputIO);
                    if (relateIO == null && output.ID == 13000)
                    {
                        output.InitGlobalIo();
                        relateIO = output.GetLeafIO(outputIO);
                    }
                    input.RelateIO = relateIO;
                }
            }
        }

        /// <summary>
        /// Subscribing and unsubscribing share Subscribe, which differs only in the IfDelete flag.
        /// </summary>
        internal void SubscribeForProcedure(VmIO source, VmIO target)
        {
            Subscribe(source, target, false);
        }
        internal void UnSubscribeForProcedure(VmIO source, VmIO target)
        {
            Subscribe(source, target, true);
        }

        /// <summary>
        /// 更新流程开始执行时的时间戳
        /// </summary>
        internal void UpdateProcedureExecuteCount()
        {
            // Reads one history entry and takes its execute count, or 0 when the list is empty. A
            // null result leaves ExecuteCount unchanged, and a VmException is only logged.
            try
            {
                var RetResultList = ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleHistoryResult(ID, 0, 1);

                if (RetResultList != null)
                {
                    //输出执行次数
                    ExecuteCount = (uint)(RetResultList.Value.nNum > 0 ? RetResultList.Value.pastModuResultList[0].nExecuteCount : 0);
                }
            }
            catch (VmException ex)
            {
                LogHelper.Error(ErrorCodeInfo.GetErrorInfo(ex.errorCode));
            }
        }

        private void GetGroupIoList(VmIOCollection inputs, VM.PlatformSDKCS.ImvsSdkDefine.IMVS_PROCEDURE_IO_INFO[] stGroupInput, ref uint inputNum)
        {
            // Only DynamicVmIO leaves are written. inputNum continues from its incoming value,
            // serving as both the write index and the running count.
            var query = inputs.GetAllLeafIO().OfType<DynamicVmIO>();
            foreach (var item in query)
            {
                // The check runs before each write, so the 1025th item throws before it could
                // index past the 1024-slot array.
                if (inputNum >= 1024) { throw new VmException(0, "输入输出数量超出最大限制！"); }
                AddFilterToList(ref stGroupInput[inputNum], item);
                inputNum++;
            }
        }

        private void AddFilterToList(ref VM.PlatformSDKCS.ImvsSdkDefine.IMVS_PROCEDURE_IO_INFO iMVS_GROUP_IO_INFO, VmIO item)
        {
            // The type name is matched case-sensitively against six names, each mapping to an
            // MVALG_IO_TYPE value. Any other name throws before strParamName is set.
            switch (item.TypeName)
            {
                case "int":
                    iMVS_GROUP_IO_INFO.nValueType = (uint)MVALG_IO_TYPE.MVALG_IO_EX_VALUE_INT;
                    break;
                case "float":
                    iMVS_GROUP_IO_INFO.nValueType = (uint)MVALG_IO_TYPE.MVALG_IO_EX_VALUE_FLOAT;
                    break;
                case "string":
                    iMVS_GROUP_IO_INFO.nValueType = (uint)MVALG_IO_TYPE.MVALG_IO_EX_VALUE_STRING;
                    break;
                case "image":
                    iMVS_GROUP_IO_INFO.nValueType = (uint)MVALG_IO_TYPE.MVALG_IO_EX_VALUE_IMAGE;
                    break;
                case "pointset":
                    iMVS_GROUP_IO_INFO.nValueType = (uint)MVALG_IO_TYPE.MVALG_IO_EX_VALUE_POINTSET;
                    break;
                case "byte":
                    iMVS_GROUP_IO_INFO.nValueType = (uint)MVALG_IO_TYPE.MVALG_IO_EX_VALUE_BYTE;
                    break;
                default:
                    throw new Exception();
            }

            // The name is encoded as UTF-8 into a fixed 128-byte field for the server struct.
            iMVS_GROUP_IO_INFO.strParamName = VM.PlatformSDKCS.StringUtil.UTF8GetFixLenBytes(item.Name, 128);
        }


        private void Subscribe(VmIO source, VmIO target, bool IfDelete)
        {

            string targetType = target.TypeName;
            string sourceType = source.TypeName;

            // Pairs rejected by IsSuitable(targetType, sourceType) are ignored silently, without
            // throwing.
            if (!IsSuitable(targetType, sourceType)) return;

            // A leaf pair becomes a single server subscription. Both names go into fixed 256-byte
            // fields, the delete flag becomes 1 or 0, the output type comes from the source, and
            // the publishing module is the target's root.
            if (target.IsLeafNode && source.IsLeafNode)
            {
                VM.PlatformSDKCS.ImvsSdkDefine.IMVS_CUSTOM_SUBSCRIBE_INFO stSubData = new VM.PlatformSDKCS.ImvsSdkDefine.IMVS_CUSTOM_SUBSCRIBE_INFO();
                stSubData.strInputParamName = VM.PlatformSDKCS.StringUtil.UTF8GetFixLenBytes(source.Name, 256);
                stSubData.strOutputParamName = VM.PlatformSDKCS.StringUtil.UTF8GetFixLenBytes(target.Name, 256);
                stSubData.nIfDelete = Convert.ToInt32(IfDelete);
                stSubData.nOutputType = (int)source.ValueTypeIndex;
                stSubData.nSubProcessID = (int)ID;
                stSubData.nPubModuleID = (int)target.Root.ID;

                ServerSDKManager.serverSDKManager.mVmInterfaceManager.SetCustomOutputSubscribeInfo(stSubData);
            }
            else
            {
                // Composite IOs are paired child by child by position, with only local RelateIO
                // changes and no server call. Example: 3 children on each side link child 0 to 0,
                // 1 to 1, and 2 to 2. Unequal counts throw a localized error.
                if (source.Childs.Count == target.Childs.Count)
                {
                    if (IfDelete)
                    {
                        for (int i = 0; i < target.Childs.Count; i++)
                        {
                            // Unsubscribing clears only relations that still point at the matching
                            // target child. Links set elsewhere survive.
                            if (source.Childs[i].RelateIO == target.Childs[i])
                            {
                                source.Childs[i].RelateIO = null;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < target.Childs.Count; i++)
                        {
                            source.Childs[i].RelateIO = target.Childs[i];
                        }
                    }
                }
                else
                {
                    //提示输入输出节点数量不满足订阅条件
                    throw new Exception(AppLocalizationService.GetLang("Lang_Subscribe_Fail"));
                }
            }
        }

        /// <summary>
        /// The parameters are not used. The server adds a process with a localized default name,
        /// and Init runs first so procInfo and ID hold that process before InitIO runs and before
        /// the procedure joins the solution's Modules.
        /// </summary>
        protected override void CreateToModuleSet(ModelBase vmModuleSet, string typeName,uint SetNodeType, uint mID)
        {
            InitBase();
            this.Init(ServerSDKManager.serverSDKManager.mProcessManager.SyncAddOneProcess(AppLocalizationService.GetLang("流程")));
            this.InitIO();
            VmSolution.Instance.Modules.Add(this);
        }

        /// <summary>
        /// 界面主动调用流程执行
        /// </summary>
        public override void Run()
        {
            // Executes once, synchronously, with no command and waiting for completion. A
            // VmException also switches off solution-wide continuous self-execute before it is
            // rethrown, and IsRunning is reset in every case.
            IsRunning = true;
            try
            {
                ServerSDKManager.serverSDKManager.mProcessManager.SyncExecuteOnce(ID, null, true);
            }
            catch (VmException ex)
            {
                ((IVmSolution)VmSolution.Instance).IsContinuousSelfExecute = false;
                throw ex;
            }
            finally
            {
                IsRunning = false;
            }
        }

        /// <summary>
        /// 选择模块执行处理流程(敲黑板!!!!此方法有重载，慎用！！！！写了个更便利的用法。此方法只用于自动化方案的执行)
        /// </summary>
        /// <param name="strCommand">附加命令</param>
        public void Run(string strCommand, bool bIsWait = true)
        {
            // Same flow as Run(), but passes the caller's command string and wait flag through to
            // the server.
            IsRunning = true;
            try
            {
                ServerSDKManager.serverSDKManager.mProcessManager.SyncExecuteOnce(ID, strCommand, bIsWait);
            }
            catch (VmException ex)
            {
                ((IVmSolution)VmSolution.Instance).IsContinuousSelfExecute = false;
                throw ex;
            }
            finally
            {
                IsRunning = false;
            }
        }

        /// <summary>
        /// 选择模块执行处理流程
        /// </summary>
        /// <param name="strCommand">附加命令</param>
        public void Run(string strCommand, ref uint nExecuteCount, bool bIsWait = true)
        {
            // Returns the server's execute count through the ref parameter. Exceptions of every
            // type are rethrown without clearing the solution's continuous self-execute flag,
            // unlike the other run methods.
            IsRunning = true;
            try
            {
                ServerSDKManager.serverSDKManager.mProcessManager.SyncExecuteOnceEX(ID, strCommand, ref nExecuteCount, bIsWait);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsRunning = false;
            }
        }

        /// <summary>
        /// 选择模块执行处理流程
        /// </summary>
        /// <param name="nTimeout">超时时间</param>
        public void RunP2P(uint nTimeout)
        {
            // Point-to-point execution bounded by nTimeout. Errors are handled like Run():
            // continuous self-execute is cleared and the exception rethrown.
            IsRunning = true;
            try
            {
                ServerSDKManager.serverSDKManager.mProcessManager.SyncExecuteOnceP2P(ID, nTimeout);
            }
            catch (VmException ex)
            {
                ((IVmSolution)VmSolution.Instance).IsContinuousSelfExecute = false;
                throw ex;
            }
            finally
            {
                IsRunning = false;
            }
        }

        public void SyncRun()
        {
            // Runs through the server's SyncExecuteOnceGetEx call, with the same IsRunning and
            // error handling as Run().
            IsRunning = true;
            try
            {
                ServerSDKManager.serverSDKManager.mProcessManager.SyncExecuteOnceGetEx(ID);
            }
            catch (VmException ex)
            {
                ((IVmSolution)VmSolution.Instance).IsContinuousSelfExecute = false;
                throw ex;
            }
            finally
            {
                IsRunning = false;
            }
        }

        #region 流程相关
        /// <summary>
        /// 复制流程
        /// </summary>
        public override void CopyProcedure()
        {
            // The solution's export-end flags are reset before exporting. The procedure is copied
            // by exporting to a file and importing it as a new procedure. procedureInfoCopy then
            // runs on the new copy, with this procedure as the source. If export yields no path, a
            // blank procedure is created instead.
            VmSolution.mbExportProcedureEndFlag = false;
            VmSolution.miErrorCodeExportProcedureEnd = 0;
            string tmpPath = (string)Export();
            if (tmpPath != null)
            {
                var procedure = VmSolution.ImportProFile(ref tmpPath, null, false, 0, true, false, null) as VmProcedure;
                if (procedure != null) procedure.procedureInfoCopy(this);
            }
            else
            {
                (VmSolution.Instance as IVmSolution).CreateProcedure();
            }
        }

        /// <summary>
        /// 将流程导出到文件
        /// </summary>
        [Obsolete("CH: 弃用,推荐(SaveAs(string path, string passWord = null)) | EN: Obsolete,recommend(SaveAs(string path, string password = null))")]
        public override string ExportFile(string path = null, string password = null, bool isExportAs = false, string initDir = null)
        {
            // An explicit password wins, then the stored ModuleFilePassword, then an empty string.
            // An explicit path wins, then the stored path unless isExportAs is set, otherwise the
            // user picks a .prcx file in a dialog.
            string tempPassword = "";
            if (password == null)
            {
                if (ModuleFilePassword != null)
                {
                    tempPassword = ModuleFilePassword;
                }
            }
            else
            {
                tempPassword = password;
            }

            if (path == null)
            {
                if (isExportAs == false && ModuleFilePath != null)
                {
                    path = ModuleFilePath;
                }
                else
                {
                    path = ServerSDKManager.serverSDKManager.mCollectionManager.OpenExportDialog("Lang_ProcessFile", "|*.prcx", initDir);
                }
            }
            if (path != null)
            {
                LogHelper.Info("Export procedure path: " + path);
                try
                {
                    ServerSDKManager.serverSDKManager.mCollectionManager.SyncExportProcess(ID, path, tempPassword);
                    // The path and password are remembered only on the first successful export.
                    // Later exports to other paths leave ModuleFilePath unchanged.
                    if (string.IsNullOrEmpty(this.ModuleFilePath))
                    {
                        this.ModuleFilePassword = tempPassword;
                        this.ModuleFilePath = path;
                    }
                    return path;
                }
                catch (VmException e)
                {
                    // The error code is logged in hexadecimal with its localized description, then
                    // the exception is rethrown.
                    string strErrInfo = AppLocalizationService.GetLang("errCode:") + string.Format("{0:X}", e.errorCode) + "\r\n";
                    strErrInfo += AppLocalizationService.GetLang("errInfo:") + ErrorCodeInfo.GetErrorInfo(e.errorCode);
                    LogHelper.Error("Export procedure error:" + strErrInfo);
                    throw e;
                }
            }
            else
            {
                // A null path, for example from a cancelled dialog, is logged and returns null
                // without exporting.
                LogHelper.Error("Export procedure path is empty.");
                return null;
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public override void Dispose()
        {
            // disposedValue makes repeated calls no-ops after a completed disposal. If the undo
            // export throws, the method returns before deleting anything and the flag stays false,
            // so the procedure remains and a later call tries again.
            if (!this.disposedValue)
            {
                if (Ioc.Get<IUnRedoService>()?.IsNeedExport() == true)
                {
                    try
                    {

                        try
                        {
                            Ioc.Get<IUnRedoService>()?.GetExportMessage("lang_DeleteProcess");
                            var path = (string)Export();
                            string desc = string.Format("{0}:{1}", AppLocalizationService.GetLang("删除"), this.FullName);
                            Ioc.Get<IUnRedoService>()?.Register(
                                new ProcessUnRedoOperation(Delete_Process,
                                    Import_Process,
                                    new UnRedo_ProcessData
                                    {
                                        Path = path,
                                        FullName = this.FullName,
                                        Point = null,
                                        Calib = null
                                    }
                                ), desc
                            );
                        }
                        catch (VmException ex)
                        {
                            LogHelper.Error(string.Format("Try undo fail.Export error={0}.Error code = {1}.",ex.errorMessage,ex.errorCode));
                            return;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error("Try undo fail.Export error:"+ex.Message);
                            return;
                        }
                    }
                    finally
                    {
                        // Clears the export message on every path out of the undo block, including
                        // the early returns.
                        Ioc.Get<IUnRedoService>()?.GetExportMessage("");
                    }
                }

                // Listeners get "DeleteProcedure" with the full name while the procedure is still
                // registered.
                LogHelper.Info("Delete Procedure:" + this.ID);
                ((IVmSolution)VmSolution.Instance).OnModuleActionChanged("DeleteProcedure", this.FullName, string.Empty);


                // Teardown order: lookup table, own resources, solution list, server process. The
                // disposed flag is set last.
                RemoveFromAllModules();
                this.CommonDispose();
                VmSolution.Instance.Modules.Remove(this);
                ServerSDKManager.serverSDKManager.mProcessManager.DeleteOneProcess(ID);
                disposedValue = true;
            }
        }

        /// <summary>
        /// 设置流程连续运行执行间隔时间
        /// </summary>
        /// <param name="nInterval">间隔时间</param>
        public void SetContinousRunInterval(uint nInterval)
        {
            // Forwards the interval to the server for continuous runs of this process.
            ServerSDKManager.serverSDKManager.mProcessManager.SetContinousRunInterval(ID, nInterval);
        }

        /// <summary>
        /// 获取流程内的模块列表
        /// </summary>
        public ModuleInfoList GetAllModuleList()
        {
            try
            {
                // Reading Value throws when the server returns null, and GetVmException converts
                // that exception below.
                var infoList = ServerSDKManager.serverSDKManager.mProcessManager.GetModuleListInProcess(ID).Value;
                ModuleInfoList affectModule = new ModuleInfoList();
                affectModule.nNum = infoList.nNum;
                // The array always has 1024 slots, and only the first nNum are copied from the
                // server list.
                affectModule.astModuleInfo = new ModuInfo[1024];
                for (int i = 0; i < infoList.nNum; i++)
                {
                    affectModule.astModuleInfo[i].nModuleID = infoList.astModuleInfo[i].nNodeID;
                    affectModule.astModuleInfo[i].nProcessID = infoList.astModuleInfo[i].nProcessID;
                    affectModule.astModuleInfo[i].pDisplayName = infoList.astModuleInfo[i].strDisplayName;
                    affectModule.astModuleInfo[i].pModuleName = infoList.astModuleInfo[i].strModuleName;
                }
                return affectModule;
            }
            catch (Exception ex)
            {
                throw VmSolution.GetVmException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Assigned in both non-obsolete constructors with this procedure's ID at that time.
        /// </summary>
        public ProcedureResult ModuResult { get; internal set; }

        /// <summary>
        /// Assigned in both non-obsolete constructors with this procedure's ID at that time.
        /// </summary>
        public ProcedureParam ModuParams { get; internal set; }

        /// <summary>
        /// 设置流程的运行策略
        /// </summary>
        /// <param name="stPrcRunPolicy"></param>
        public void SetProcedureRunPolicy(ProcedureRunPolicy stPrcRunPolicy)
        {
            try
            {
                var lstProc = VmSolution.Instance.Modules.OfType<VmProcedure>().ToList();
                // Passes are counted in batches of 32 over all procedures in the solution.
                // Example: 70 procedures give passes with 70, 38 and 6 remaining, which makes
                // three passes.
                int iSurplusProcNum = lstProc.Count;
                while (iSurplusProcNum > 0)
                {
                    VM.PlatformSDKCS.ImvsSdkDefine.IMVS_PROCEDURE_RUN_POLICY stIMVS_PROC_RUN_POLICY = new VM.PlatformSDKCS.ImvsSdkDefine.IMVS_PROCEDURE_RUN_POLICY();
                    stIMVS_PROC_RUN_POLICY.nCustomIndex = lstProc.Count - iSurplusProcNum;
                    stIMVS_PROC_RUN_POLICY = ServerSDKManager.serverSDKManager.mVmInterfaceManager.GetProcedureRunPolicy().Value;
                    iSurplusProcNum -= 32;
                    for (int i = 0; i < stIMVS_PROC_RUN_POLICY.stCustomRunPolicy.nNum; i++)
                    {
                        var stPolicy = stIMVS_PROC_RUN_POLICY.stCustomRunPolicy.stPolicyList[i];
                        // Only the entry for this procedure's ID gets the new thread count and CPU
                        // core. The changed copy is written back into the list before the whole
                        // policy is sent.
                        if (stPolicy.nProcessID == ID)
                        {
                            stPolicy.nThreadNum = stPrcRunPolicy.nThreadNum;
                            stPolicy.chCpuCore = stPrcRunPolicy.chCpuCore;
                            stIMVS_PROC_RUN_POLICY.stCustomRunPolicy.stPolicyList[i] = stPolicy;
                        }
                    }
                    ServerSDKManager.serverSDKManager.mVmInterfaceManager.SetProcedureRunPolicy(stIMVS_PROC_RUN_POLICY);
                }
            }
            catch (Exception ex)
            {
                throw VmSolution.GetVmException(ex);
            }
        }


        #region 影响平台易用性的
        /// <summary>
        /// 加载流程
        /// </summary>
        /// <param name="strPath">流程存放地址</param>
        /// <param name="strPassword">流程密码</param>
        /// <returns>VmProcedure对象</returns>
        public static VmProcedure Load(string strPath, string strPassword = "")
        {
            // The temporary solution is initialised first. Loading is refused with an error code
            // while the solution is running.
            TempVmSolution.Init();
            if (VmSolution.Instance.IsRunning)
            {
                int mErrorCode;
                mErrorCode = unchecked((int)0xE0000311);
                VmException vb = new VmException(mErrorCode);
                throw vb;
            }
            ImvsSdkDefine.IMVS_SYNC_IMPORT_PROCESS_INFO? stInfo = ServerSDKManager.serverSDKManager.mProcessManager.SyncImportProcess(strPath, strPassword);
            // The imported procedure is found by the ID the server returns. The result is null if
            // no module has that ID or if it is not a procedure.
            return VmSolution.Instance.Modules.FirstOrDefault(p => p.ID == stInfo.Value.nProcID) as VmProcedure;
        }

        /// <summary>
        /// 保存流程文件
        /// </summary>
        /// <param name="strPath"></param>
        /// <param name="strPassword"></param>
        /// <returns></returns>
        public override string SaveAs(string strPath, string strPassword = null)
        {
            // Exports to the given path and always returns null. Unlike ExportFile, it does not
            // remember the path or password.
            ServerSDKManager.serverSDKManager.mCollectionManager.SyncExportProcess(ID, strPath, strPassword);
            return null;
        }

        /// <summary>
        /// 从文件中导入流程
        /// </summary>
        /// <param name="strPath">流程文件存放路径</param>
        /// <param name="strPassword">流程文件密码</param>
        /// <returns>添加到方案集合中的流程</returns>
        [Obsolete("CH: 弃用,推荐(Load(string strPath, string strPassword = \"\")) | EN: Obsolete,recommend(Load(string strPath, string strPassword = \"\"))")]
        public static VmProcedure ImportProcess(string strPath, string strPassword = "")
        {
            // Same as Load except that TempVmSolution.Init is not called first.
            if (VmSolution.Instance.IsRunning)
            {
                int mErrorCode;
                mErrorCode = unchecked((int)0xE0000311);
                VmException vb = new VmException(mErrorCode);
                throw vb;
            }
            ImvsSdkDefine.IMVS_SYNC_IMPORT_PROCESS_INFO? stInfo = ServerSDKManager.serverSDKManager.mProcessManager.SyncImportProcess(strPath, strPassword);
            return VmSolution.Instance.Modules.FirstOrDefault(p => p.ID == stInfo.Value.nProcID) as VmProcedure;
        }

        /// <summary>
        /// 将当前流程导出成文件
        /// </summary>
        /// <param name="strPath">导入的文件路径（含后缀名.prcx）</param>
        /// <param name="strPassword">保存密码 （为空时表示不加密保存）</param>
        [Obsolete("CH: 弃用,推荐(SaveAs(string path, string passWord = null)) | EN: Obsolete,recommend(SaveAs(string path, string password = null))")]
        public void ExportProcess(string strPath, string strPassword = "")
        {
            // Writes the procedure file directly, without the path and password fallbacks of
            // ExportFile.
            ServerSDKManager.serverSDKManager.mCollectionManager.SyncExportProcess(ID, strPath, strPassword);
            return;
        }

        /// <summary>
        /// 获取输出IO的整型结果
        /// </summary>
        /// <param name="strParam">输出IO的输出参数名</param>
        /// <returns>指定输出参数的整型结果</returns>
        [Obsolete("CH: 弃用,推荐(ProcedureResult.GetOutputInt(string strParam)) | EN: Obsolete,recommend(ProcedureResult.GetOutputInt(string strParam))")]
        public IntResultInfo GetIntOutputResult(string strParam)
        {
            try
            {
                IntResultInfo intResult = new IntResultInfo();
                uint nSearchNodeIDEnd = 75064;      //查询终止点（不含）
                uint nSearchNodeIDBegin = 75000;  //搜索起始点
                bool bFind = false;
                // A parameter matches under its plain name or the name wrapped in percent signs.
                // Example: "Out" matches "Out" or "%Out%".
                string strParam_ = "%" + strParam + "%";
                // Scans node IDs 75000 through 75063, 64 IDs, and stops at the first result whose
                // cycle ID equals this procedure's ID. The search ends there even if no parameter
                // in that result matched, and the default result is returned.
                while (!bFind && nSearchNodeIDBegin < nSearchNodeIDEnd)
                {
                    var ResultLis = ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleOneResult(nSearchNodeIDBegin);
                    if (ResultLis != null)
                    {
                        if (ResultLis.Value.nCycleID == this.ID)
                        {
                            var DataList = ServerSDKManager.serverSDKManager.mModuleManager.PreProData(ResultLis.Value);
                            for (int i = 0; i < DataList.nResultNum; i++)
                            {
                                // If several entries match by name and int type, the last one
                                // overwrites the earlier ones.
                                if ((DataList.pInfo[i].strParamName == strParam || DataList.pInfo[i].strParamName == strParam_)
                                    && DataList.pInfo[i].nParamType == (uint)MVALG_DATA_TYPE.MVDT_INT_VALUE)
                                {
                                    intResult.nValueNum = DataList.pInfo[i].nValueNum;
                                    intResult.nValueStatus = DataList.pInfo[i].nValueStatus;
                                    intResult.pIntValue = new int[intResult.nValueNum];
                                    intResult.pIntValue = DataList.pInfo[i].pIntValue;
                                }
                            }
                            bFind = true;
                        }
                        else
                        {
                            nSearchNodeIDBegin++;   //节点ID递增
                        }
                    }
                    else
                    {
                        nSearchNodeIDBegin++;   //节点ID递增
                    }
                }
                return intResult;
            }
            catch (Exception ex)
            {
                throw VmSolution.GetVmException(ex);
            }
        }

        /// <summary>
        /// 获取输出IO的浮点型结果
        /// </summary>
        /// <param name="strParam">输出IO的输出参数名</param>
        /// <returns>指定输出参数的浮点型结果</returns>
        [Obsolete("CH: 弃用,推荐(ProcedureResult.GetOutputFloat(string strParam)) | EN: Obsolete,recommend(ProcedureResult.GetOutputFloat(string strParam))")]
        public FloatResultInfo GetFloatOutputResult(string strParam)
        {
            try
            {
                FloatResultInfo floatResult = new FloatResultInfo();
                uint nSearchNodeIDEnd = 75064;      //查询终止点（不含）
                uint nSearchNodeIDBegin = 75000;  //搜索起始点
                bool bFind = false;
                string strParam_ = "%" + strParam + "%";
                while (!bFind && nSearchNodeIDBegin < nSearchNodeIDEnd)
                {
                    // Same 64-ID scan as the int lookup. The scan stops at the first result
                    // belonging to this procedure.
                    var ResultLis = ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleOneResult(nSearchNodeIDBegin);
                    if (ResultLis != null)
                    {
                        if (ResultLis.Value.nCycleID == this.ID)
                        {
                            var DataList = ServerSDKManager.serverSDKManager.mModuleManager.PreProData(ResultLis.Value);
                            for (int i = 0; i < DataList.nResultNum; i++)
                            {
                                // Only float-typed entries match. With several matches, the last
                                // one wins.
                                if ((DataList.pInfo[i].strParamName == strParam || DataList.pInfo[i].strParamName == strParam_)
                                    && DataList.pInfo[i].nParamType == (uint)MVALG_DATA_TYPE.MVDT_FLOAT_VALUE)
                                {
                                    floatResult.nValueNum = DataList.pInfo[i].nValueNum;
                                    floatResult.nValueStatus = DataList.pInfo[i].nValueStatus;
                                    floatResult.pFloatValue = new float[floatResult.nValueNum];
                                    floatResult.pFloatValue = DataList.pInfo[i].pFloatValue;
                                }
                            }
                            bFind = true;
                        }
                        else
                        {
                            nSearchNodeIDBegin++;   //节点ID递增
                        }
                    }
                    else
                    {
                        nSearchNodeIDBegin++;   //节点ID递增
                    }
                }
                return floatResult;
            }
            catch (Exception ex)
            {
                throw VmSolution.GetVmException(ex);
            }
        }

        /// <summary>
        /// 获取输出IO的字符串结果
        /// </summary>
        /// <param name="strParam">输出IO的输出参数名</param>
        /// <returns>指定输出参数的字符串结果</returns>
        [Obsolete("CH: 弃用,推荐(ProcedureResult.GetOutputString(string strParam)) | EN: Obsolete,recommend(ProcedureResult.GetOutputString(string strParam))")]
        public StringResultInfo GetStringOutputResult(string strParam)
        {
            try
            {
                StringResultInfo stringResult = new StringResultInfo();
                uint nSearchNodeIDEnd = 75064;      //查询终止点（不含）
                uint nSearchNodeIDBegin = 75000;  //搜索起始点
                bool bFind = false;
                string strParam_ = "%" + strParam + "%";
                while (!bFind && nSearchNodeIDBegin < nSearchNodeIDEnd)
                {
                    // Same scan as the int lookup. The scan stops at the first result belonging to
                    // this procedure.
                    var ResultLis = ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleOneResult(nSearchNodeIDBegin);
                    if (ResultLis != null)
                    {
                        if (ResultLis.Value.nCycleID == this.ID)
                        {
                            var DataList = ServerSDKManager.serverSDKManager.mModuleManager.PreProData(ResultLis.Value);
                            for (int i = 0; i < DataList.nResultNum; i++)
                            {
                                if ((DataList.pInfo[i].strParamName == strParam || DataList.pInfo[i].strParamName == strParam_)
                                    && DataList.pInfo[i].nParamType == (uint)MVALG_DATA_TYPE.MVDT_STRING_VALUE)
                                {
                                    stringResult.nValueNum = DataList.pInfo[i].nValueNum;
                                    stringResult.nValueStatus = DataList.pInfo[i].nValueStatus;
                                    stringResult.astStringValue = new StringValueInfo[stringResult.nValueNum];
                                    // Each string is copied into a new array sized by nValueNum,
                                    // one value per index.
                                    for (int j = 0; j < stringResult.nValueNum; j++)
                                    {
                                        stringResult.astStringValue[j].strValue = DataList.pInfo[i].pStringValue[j].strValue;
                                    }
                                }
                            }
                            bFind = true;
                        }
                        else
                        {
                            nSearchNodeIDBegin++;   //节点ID递增
                        }
                    }
                    else
                    {
                        nSearchNodeIDBegin++;   //节点ID递增
                    }
                }
                return stringResult;
            }
            catch (Exception ex)
            {
                throw VmSolution.GetVmException(ex);
            }
        }

        /// <summary>
        /// 获取输出IO的图像结果
        /// </summary>
        /// <param name="strParam">输出IO的输出参数名</param>
        /// <returns>指定输出参数的图像结果</returns>
        [Obsolete("CH: 弃用 | EN: Obsolete")]
        public ImageResultInfo GetImageOutputResult(string strParam)
        {
            try
            {
                ImageResultInfo imageResult = new ImageResultInfo();
                uint nSearchNodeIDEnd = 75064;      //查询终止点（不含）
                uint nSearchNodeIDBegin = 75000;  //搜索起始点
                bool bFind = false;
                string strParam_ = "%" + strParam + "%";
                while (!bFind && nSearchNodeIDBegin < nSearchNodeIDEnd)
                {
                    // Same scan as the int lookup. The scan stops at the first result belonging to
                    // this procedure.
                    var ResultLis = ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleOneResult(nSearchNodeIDBegin);
                    if (ResultLis != null)
                    {
                        if (ResultLis.Value.nCycleID == this.ID)
                        {
                            var DataList = ServerSDKManager.serverSDKManager.mModuleManager.PreProData(ResultLis.Value);
                            for (int i = 0; i < DataList.nResultNum; i++)
                            {
                                if ((DataList.pInfo[i].strParamName == strParam || DataList.pInfo[i].strParamName == strParam_)
                                    && DataList.pInfo[i].nParamType == (uint)MVALG_DATA_TYPE.MVDT_IMAGE_VALUE)
                                {

                                    imageResult.nValueNum = DataList.pInfo[i].nValueNum;
                                    imageResult.nValueStatus = DataList.pInfo[i].nValueStatus;
                                    imageResult.pstImageValue = new BaseDataInfo[imageResult.nValueNum];
                                    // Each image gets its length and byte data from GetData. The
                                    // returned entries therefore hold the data arrays, not the
                                    // original image objects.
                                    for (int j = 0; j < imageResult.nValueNum; j++)
                                    {
                                        imageResult.pstImageValue[j].nLen = (uint)DataList.pInfo[i].pImageValue[j].GetData().Length;
                                        imageResult.pstImageValue[j].pData = new byte[imageResult.pstImageValue[j].nLen];
                                        imageResult.pstImageValue[j].pData = DataList.pInfo[i].pImageValue[j].GetData();
                                    }
                                }
                            }
                            bFind = true;
                        }
                        else
                        {
                            nSearchNodeIDBegin++;   //节点ID递增
                        }
                    }
                    else
                    {
                        nSearchNodeIDBegin++;   //节点ID递增
                    }
                }
                return imageResult;
            }
            catch (Exception ex)
            {
                throw VmSolution.GetVmException(ex);
            }
        }

        /// <summary>
        /// 获取输出IO的点集结果
        /// </summary>
        /// <param name="strParam">输出IO的输出参数名</param>
        /// <returns>指定输出参数的点集结果</returns>
        [Obsolete("CH: 弃用 | EN: Obsolete")]
        public PointsetResultInfo GetPointsetOutputResult(string strParam)
        {
            try
            {
                PointsetResultInfo pointsetResult = new PointsetResultInfo();
                uint nSearchNodeIDEnd = 75064;      //查询终止点（不含）
                uint nSearchNodeIDBegin = 75000;  //搜索起始点
                bool bFind = false;
                string strParam_ = "%" + strParam + "%";
                while (!bFind && nSearchNodeIDBegin < nSearchNodeIDEnd)
                {
                    // Same scan as the int lookup. The scan stops at the first result belonging to
                    // this procedure.
                    var ResultLis = ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleOneResult(nSearchNodeIDBegin);
                    if (ResultLis != null)
                    {
                        if (ResultLis.Value.nCycleID == this.ID)
                        {
                            var DataList = ServerSDKManager.serverSDKManager.mModuleManager.PreProData(ResultLis.Value);
                            for (int i = 0; i < DataList.nResultNum; i++)
                            {
                                if ((DataList.pInfo[i].strParamName == strParam || DataList.pInfo[i].strParamName == strParam_)
                                    && DataList.pInfo[i].nParamType == (uint)MVALG_DATA_TYPE.MVDT_POINTSET_VALUE)
                                {

                                    pointsetResult.nValueNum = DataList.pInfo[i].nValueNum;
                                    pointsetResult.nValueStatus = DataList.pInfo[i].nValueStatus;
                                    pointsetResult.pstChunkValue = new BaseDataInfo[pointsetResult.nValueNum];
                                    // Each point-set chunk gets its length and bytes from GetData,
                                    // in the same way as the image lookup.
                                    for (int j = 0; j < pointsetResult.nValueNum; j++)
                                    {
                                        pointsetResult.pstChunkValue[j].nLen = (uint)DataList.pInfo[i].pChunkValue[j].GetData().Length;
                                        pointsetResult.pstChunkValue[j].pData = new byte[pointsetResult.pstChunkValue[j].nLen];
                                        pointsetResult.pstChunkValue[j].pData = DataList.pInfo[i].pChunkValue[j].GetData();
                                    }
                                }
                            }
                            bFind = true;
                        }
                        else
                        {
                            nSearchNodeIDBegin++;   //节点ID递增
                        }
                    }
                    else
                    {
                        nSearchNodeIDBegin++;   //节点ID递增
                    }
                }
                return pointsetResult;
            }
            catch (Exception ex)
            {
                throw VmSolution.GetVmException(ex);
            }
        }
        #endregion
    }
}
