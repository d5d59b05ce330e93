/*
 * Routes callbacks from the server SDK's solution, module and process managers to handlers on
 * VmSolution by subscribing them all in a static constructor. The static constructor runs at most
 * once per application domain, before the first access to a static member, so this class adds each
 * handler to its event only once. Init has an empty body, and calling it is what triggers the
 * subscription. It must be called before the SDK raises any event the program needs, because an
 * event only reaches handlers that are already attached when it is raised.
 */
using VM.Utility;
using System.Collections.Concurrent;
using System.Windows;

namespace VM.Core
{
    /// <summary>
    /// Holds no state; its only job is the one-time wiring done when the type is initialized.
    /// </summary>
    public class TempVmSolution
    {
        /// <summary>
        /// Every subscription goes to the single shared serverSDKManager object. If an access here
        /// throws, for example because a manager field is null, the runtime wraps the error in a
        /// TypeInitializationException. The subscriptions after the failing line are then never
        /// made, and the type stays unusable for the rest of the process.
        /// </summary>
        static TempVmSolution()
        {
            // The load begin, end and progress events are attached together with the model load
            // warning, so a whole load sequence reports to VmSolution.
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnSolutionLoadBeginCallBack += VmSolution.MSolutionManager_OnSolutionLoadBeginCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnSolutionLoadEndCallBack += VmSolution.MSolutionManager_OnSolutionLoadEndCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnSolutionLoadProgressCallBack += VmSolution.MSolutionManager_OnSolutionLoadProgressCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnModelLoadWarn += VmSolution.MSolutionManager_OnModelLoadWarn;

            // The save events follow the same begin, end and progress pattern as the load events.
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnSolutionSaveBeginCallBack += VmSolution.MSolutionManager_OnSolutionSaveBeginCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnSolutionSaveEndCallBack += VmSolution.MSolutionManager_OnSolutionSaveEndCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnSolutionSaveProgressCallBack += VmSolution.MSolutionManager_OnSolutionSaveProgressCallBack;

            // Run status comes from all three managers: continuous-run status from the solution
            // manager, module results from the module manager, and work and execute status from
            // the process manager below.
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnModuleContinousRunStatusCallBack += VmSolution.MSolutionManager_OnModuleContinousRunStatusCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mModuleManager.OnModuleResultCallBack += VmSolution.MModuleManager_OnModuleResultCallBack;

            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mProcessManager.OnWorkStatusCallBack += VmSolution.MProcessManager_OnWorkStatusCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mProcessManager.OnModuleStartContinuouslyProcessStatusCallBack += VmSolution.MProcessManager_OnProcessStartContinuousStatusCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mProcessManager.OnProcessExecuteStatusCallBack += VmSolution.MProcessManager_OnProcessExecuteStatusCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mProcessManager.OnModuleStopRunProcessStatusCallBack += VmSolution.MProcessManager_OnModuleStopRunProcessStatusCallBack;
            // This solution-manager event sits among the process-manager subscriptions; its
            // handler still lives on VmSolution like the others.
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnUIGlobalProcessObjectIDCallBack += VmSolution.MSolutionManager_OnUIGlobalProcessObjectIDCallBack;

            // Module status reports come from the module manager, separately from the per-module
            // results attached above.
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mModuleManager.OnReportModuleStatusCallBack += VmSolution.MModuleManager_OnReportModuleStatusCallBack;

            // Process import has a UI data event between progress and end, while process export
            // has no matching step.
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mProcessManager.OnProcessImportBeginCallBack += VmSolution.MProcessManager_OnProcessImportBeginCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mProcessManager.OnProcessImportProgressCallBack += VmSolution.MProcessManager_OnProcessImportProgressCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mProcessManager.OnProcessImportUiDataCallBack += VmSolution.MProcessManager_OnProcessImportUiDataCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mProcessManager.OnProcessImportEndCallBack += VmSolution.MProcessManager_OnProcessImportEndCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mProcessManager.OnProcessExportBeginCallBack += VmSolution.MProcessManager_OnProcessExportBeginCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mProcessManager.OnProcessExportProgressCallBack += VmSolution.MProcessManager_OnProcessExportProgressCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mProcessManager.OnProcessExportEndCallBack += VmSolution.MProcessManager_OnProcessExportEndCallBack;

            // Group import and export on the module manager repeat the process pattern, again with
            // UI data only on import.
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mModuleManager.OnImportGroupBeginCallBack += VmSolution.MModuleManager_OnImportGroupBeginCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mModuleManager.OnImportGroupProcessCallBack += VmSolution.MModuleManager_OnImportGroupProcessCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mModuleManager.OnImportGroupUiDataCallBack += VmSolution.MModuleManager_OnImportGroupUiDataCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mModuleManager.OnImportGroupEndCallBack += VmSolution.MModuleManager_OnImportGroupEndCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mModuleManager.OnExportGroupBeginCallBack += VmSolution.MModuleManager_OnExportGroupBeginCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mModuleManager.OnExportGroupProcessCallBack += VmSolution.MModuleManager_OnExportGroupProcessCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mModuleManager.OnExportGroupEndCallBack += VmSolution.MModuleManager_OnExportGroupEndCallBack;

            // The remaining solution-manager events follow. Several handler names differ from
            // their event names, such as OnSilentEndCallBack going to
            // MSolutionManager_OnSilentEnd, so search by event name when tracing a callback.
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnGlobalScriptRecvDataCallBack += VmSolution.MSolutionManager_OnGlobalScriptRecvDataCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnResourceUsagePushCallBack += VmSolution.MSolutionManager_OnResourceUsagePushCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnDongleCallBack += VmSolution.MSolutionManager_OnDongleCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnProxyCrashNotice += VmSolution.MSolutionManager_OnProxyCrashNotice;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnServerStatusCallBack += VmSolution.MSolutionManager_OnServerStatusCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnServerSeizedCallBack += VmSolution.MSolutionManager_OnServerSeizedCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnExecuteAfterLoad += VmSolution.MSolutionManager_OnExecuteAfterLoad;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnSilentEndCallBack += VmSolution.MSolutionManager_OnSilentEnd;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnReportDataToVM += VmSolution.MSolutionManager_OnReportDataToVM;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnReportProxyImageInfo += VmSolution.MSolutionManager_OnReportProxyImageInfo;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnCloseSolutionCallBack += VmSolution.MSolutionManager_OnCloseSolutionCallBack;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnProcedureUnRegister += VmSolution.MSolutionManager_OnProcedureUnRegister;
            // The communication receive, status and connect events are attached next to the camera
            // collect event. Each one goes to its own handler.
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnCommunicationRecvCallBack += VmSolution.MSolutionManager_OnCommuRecvData;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnCommunicationStatusCallBack += VmSolution.MSolutionManager_OnCommuStatus;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnCameraCollectCallBack += VmSolution.MSolutionManager_OnCameraCollect;
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnCommuConnectCallBack += VmSolution.MSolutionManager_OnCommuConnect;

            // The order of these += lines only affects the invocation order within a single event.
            // Each event here gets one handler, so reordering them does not change delivery.
            VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mSolutionManager.OnGlobalCameraAddCallBack += VmSolution.MSolutionManager_OnGlobalCameraAdd;
        }

        /// <summary>
        /// A call to this static method makes the runtime run the static constructor first if it
        /// has not already run. Later calls do nothing, so calling it more than once is harmless.
        /// </summary>
        public static void Init()
        {

        }
    }
}
