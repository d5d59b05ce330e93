/*
 * Implements the handlers behind the bottom buttons of a module's parameter window. Most handlers
 * start from GetTopBaseNode(), cast it to AlgorithmTabRoot, and act on its Owner module or on a
 * named child control found in its tabs. A single run calls module.Run directly. A continuous run
 * starts a long-running task that polls ContinuousSelfExcute, gated by a flag that is cleared
 * before each run and set again by the module's result callback. Clearing
 * VmSolution.IsContinuousSelfExecute ends the loop through StopContinuousSelfExecute, which joins
 * the task and unsubscribes. Other handlers write trigger values into module.Params, drive child
 * controls through IBottomCommand.ExecuteFunction, or close the window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Apps.Data;
using Apps.ErrorCode;
using Apps.Log;
using Apps.Localization;
using LanvoTo.Commom;
using Microsoft.Win32;
using VM.Controls;
using VM.Core;
using VM.PlatformSDKCS;
using VM.Utility;
using VMControls.Interface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// 通用控件命令
    /// </summary>
    public class BottomCommand : Command
    {
        #region 通用

        /// <summary>
        /// 是否弹出提示框，默认false
        /// </summary>
        public bool NeedPopTip = false;
        /// <summary>
        /// 提示的消息内容
        /// </summary>
        public string ToolTipMessage = String.Empty;



        /// <summary>
        /// 关闭参数列表
        /// </summary>
        public void CloseParamsTabControl()
        {
            // With a null target the routed command starts from the element that has keyboard
            // focus, so the window closed is the one holding focus whose bindings handle
            // CloseWindowCommand; with no such binding nothing happens.
            SystemCommands.CloseWindowCommand.Execute(null, null);
        }

        #region 连续自执行

        /// <summary>
        /// Stop request read by the loop task; each start sets it false and
        /// StopContinuousSelfExecute sets it true.
        /// </summary>
        bool cancel = false;
        /// <summary>
        /// Loop task; while it is non-null a new start only resets cancel and creates no second
        /// task.
        /// </summary>
        Task continuousSelfExecuteTask = null;
        /// <summary>
        /// Gate that keeps runs from overlapping: ContinuousSelfExcute clears it before module.Run
        /// and OnModuleCallBackArrived sets it when the module reports a result; it starts true so
        /// the first pass can run.
        /// </summary>
        bool isModuleCallBackArrived = true;
        /// <summary>
        /// Guards writes to isModuleCallBackArrived between the loop thread and the thread raising
        /// the module callback.
        /// </summary>
        object _lock = new object();//用于线程同步

        private void StartContinuousSelfExecute()
        {
            // Cleared first so a restart after a stop is not ended by the old request.
            cancel = false;
            if (continuousSelfExecuteTask == null)
            {
                CurrentUIHelper.Instance.Dispatcher.Invoke(new Action(() =>
                {

                }));


                // LongRunning asks the scheduler for a dedicated thread, since this loop blocks
                // for the whole session and would otherwise tie up a pool thread.
                continuousSelfExecuteTask = new Task(new Action(() =>
                {
                    // Each pass calls ContinuousSelfExcute then sleeps 300 ms; a pass that finds
                    // the previous result still pending sleeps another 300 ms itself, so polling
                    // while waiting is about every 600 ms.
                    while (!cancel)
                    {
                        ContinuousSelfExcute();
                        Thread.Sleep(300);
                    }

                }), TaskCreationOptions.LongRunning);
                LogHelper.objLog.Info("ContinuousSelfExecute task is start");
                continuousSelfExecuteTask.Start();
            }
        }

        /// <summary>
        /// 解决方案是否正在运行
        /// </summary>
        protected virtual bool IsBusy
        {
            get
            {
                // Virtual so a derived command can supply its own busy test; by default it is true
                // while the whole solution runs.
                return VM.Core.VmSolution.Instance.IsRunning;
            }
        }

        /// <summary>
        /// 执行一次
        /// </summary>
        public void SelfExcuteModule()
        {
            // A single run is refused while the solution runs, with a localized error message.
            if (this.IsBusy)
            {
                DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_PlzLoopStop"), MessageIcons.Error);
                return;
            }

            try
            {
                // The tab root's Owner is the module being configured; if either cast fails the
                // method does nothing.
                var context = this.GetTopBaseNode() as AlgorithmTabRoot;
                VmModule module;
                if (context != null && (module = context.Owner as VmModule) != null)
                {
                    // A module that is not ready is reported with an error and not run.
                    if (module.IsReady == false)
                    {
                        DorderixMessageBox.Show(AppLocalizationService.GetLang("组件参数未配置完整"), MessageIcons.Error);
                        return;
                    }

                    // During solution loading the request is dropped without any message.
                    if (VM.Core.VmSolution.IsLoading)
                    {
                        return;
                    }

                    //清空显示
                    ParamRoot root = module["[Display]"] as ParamRoot;
                    // Values held by the module's [Display] items are cleared before the run so
                    // the view does not keep the previous run's values; items that are not of type
                    // Object are skipped.
                    var displayList = root?.GetDisplayList();
                    if (displayList != null)
                    {
                        foreach (var item in displayList)
                        {
                            (item as Object)?.ClearValueStore();
                        }
                    }
                    // Run is called synchronously on the calling thread; a VmException from it is
                    // turned into text through ErrorCodeInfo and shown.
                    module.Run();
                }
            }
            catch (VmException ex)
            {
                string msg = ErrorCodeInfo.GetErrorInfo(ex.errorCode);
                DorderixMessageBox.Show(msg, MessageIcons.Error);
            }
        }

        /// <summary>
        /// 连续自执行
        /// </summary>
        public void ContinuousSelfExcute()
        {
            // Resolved on every pass, so the loop works on whatever module the window's tab root
            // owns at that moment.
            VM.Core.VmModule module = (this.GetTopBaseNode() as AlgorithmTabRoot)?.Owner as VmModule;
            // Skips this pass while the last run's result callback is still pending or while the
            // module's Root reports running; a null module or Root does not block here and is
            // handled below.
            if (!isModuleCallBackArrived || (((VmModule)module?.Root)?.IsRunning == true))
            {
                Thread.Sleep(300);
                return;
            }

            var sol = VM.Core.VmSolution.Instance;
            // The solution-wide IsContinuousSelfExecute flag is the stop switch;
            // StopSelfExcuteModule, a loading solution or a run error clears it.
            if (sol.IsContinuousSelfExecute)
            {
                if (module != null)
                {
                    try
                    {
                        lock (_lock)
                        {
                            // Cleared before Run so the next pass waits for this run's callback.
                            isModuleCallBackArrived = false;
                        }

                        if (VmSolution.IsLoading)
                        {
                            // Loading turns continuous mode off and skips the run.
                            sol.IsContinuousSelfExecute = false;
                            return;
                        }

                        //清空显示
                        ParamRoot root = module["[Display]"] as ParamRoot;
                        var displayList = root?.GetDisplayList();
                        if (displayList != null)
                        {
                            foreach (var item in displayList)
                            {
                                (item as Object)?.ClearValueStore();
                            }
                        }
                        // module.Run is called on the loop thread, not the UI thread.
                        module.Run();
                    }
                    catch (VmException ex)
                    {
                        // On a run error continuous mode is turned off, the message is shown on
                        // the UI thread through the dispatcher, and the stop is queued on another
                        // task.
                        sol.IsContinuousSelfExecute = false;
                        string msg = ErrorCodeInfo.GetErrorInfo(ex.errorCode);
                        CurrentUIHelper.Instance.Dispatcher.Invoke(new Action(() =>
                        {
                            DorderixMessageBox.Show(msg, MessageIcons.Error);
                        }));
                        // The stop runs on a separate task because StopContinuousSelfExecute waits
                        // for the loop task, and waiting on it from inside that same task would
                        // block forever.
                        Task.Run(() =>
                        {
                            StopContinuousSelfExecute();
                        });
                    }
                }
                else
                {
                    LogHelper.objLog.Error("ContinuousSelfExecute CurrentModuleInfo is null");
                }
            }
            else
            {
                // Continuous mode was switched off elsewhere; the stop is queued off the loop
                // thread for the same reason as in the catch above.
                Task.Run(() =>
                {
                    StopContinuousSelfExecute();
                });
                
            }
        }
        #region(连续自执行辅助函数)

        private bool NeedExecuteProcess(VmProcedure procedure)
        {
            // True for a non-null procedure that has not run yet (ExecuteCount 0) or that cannot
            // self-execute; a null procedure gives false.
            if (procedure != null && (((VmModule)procedure).ExecuteCount == 0 || !((IVmProcedure)procedure).CanModuleSelfExecute))
            {
                return true;//只有执行一次的才需要连续执行，自执行的程序不需要
            }

            return false;
        }
        #endregion


        public void ContinuousSelfExcuteModule()
        {
            // When the solution is running, continuous mode is switched off and the start is
            // refused.
            if (this.IsBusy)
            {
                VM.Core.VmSolution.Instance.IsContinuousSelfExecute = false;
                DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_PlzLoopStop"), MessageIcons.Error);
                return;
            }

            // Resolved as IVmModule here, while the loop itself casts the owner to VmModule.
            var module = (this.GetTopBaseNode() as AlgorithmTabRoot)?.Owner as IVmModule;
            if (module != null)
            {
                if (module.IsReady == false)
                {
                    DorderixMessageBox.Show(AppLocalizationService.GetLang("组件参数未配置完整"), MessageIcons.Error);
                    return;
                }

                // The flag is set before the task starts so the first pass sees continuous mode
                // on.
                VM.Core.VmSolution.Instance.IsContinuousSelfExecute = true;
                // Removing before adding keeps a single subscription when the button is pressed
                // again.
                module.ModuleResultCallBackArrived -= OnModuleCallBackArrived;
                module.ModuleResultCallBackArrived += OnModuleCallBackArrived;
                // If a loop task already exists, only cancel is reset and no second task is
                // created.
                StartContinuousSelfExecute();
            }
            else
            {
                LogHelper.objLog.Error("ContinuousSelfExecute CurrentModuleInfo is null");
            }


        }

        public void OnModuleCallBackArrived(object sender, EventArgs e)
        {
            lock (_lock)
            {
                // Reopens the gate so the loop's next pass may run the module again.
                isModuleCallBackArrived = true;
            }
        }

        public void StopContinuousSelfExecute()
        {
            LogHelper.Debug("StopContinuousSelfExecute");
            // Sets cancel, then blocks until the loop finishes its current pass and sleep, which
            // can take several hundred milliseconds plus the length of a run.
            cancel = true;
            if (continuousSelfExecuteTask != null)
            {
                continuousSelfExecuteTask.Wait();
                // Cleared so a later start creates a fresh task.
                continuousSelfExecuteTask = null;
            }

            LogHelper.Debug("ContinuousSelfExecute task is cancel");

            var module = (this.GetTopBaseNode() as AlgorithmTabRoot)?.Owner as IVmModule;
            if (module != null)
            {
                module.ModuleResultCallBackArrived -= OnModuleCallBackArrived;
            }
            else
            {
                LogHelper.Debug("module is null");
            }

            lock (_lock)
            {
                // Reset to true so a run whose callback never arrived cannot hold back the next
                // continuous start.
                isModuleCallBackArrived = true;//判断一次识别是否完成
            }

        }

        /// <summary>
        /// 停止连续执行
        /// </summary>
        public void StopSelfExcuteModule()
        {

            var context = this.GetTopBaseNode() as AlgorithmTabRoot;
            if (context != null)
            {
                if (context.Owner != null)
                {
                    var module = context.Owner as VM.Core.VmModule;
                    // Stops only by clearing the solution flag; the loop sees it on a later pass
                    // and queues StopContinuousSelfExecute itself.
                    VM.Core.VmSolution.Instance.IsContinuousSelfExecute = false;
                }

            }



        }

        #endregion


        #region 格式化
        private IBottomCommand GetFormat()
        {
            IBottomCommand control = null;
            try
            {
                AlgorithmTabRoot context;
                if ((context = this.GetTopBaseNode() as AlgorithmTabRoot) != null)
                {
                    // Looks up the child node named StringInput; any exception during lookup is
                    // swallowed and yields null, so the callers below then do nothing.
                    control = context.FindBaseNodeByName("StringInput") as IBottomCommand;
                }
            }
            catch
            {

            }
            return control;
        }

        /// <summary>
        /// 测试
        /// </summary>
        public void TestExpression_FormatModule()
        {

            IBottomCommand control = GetFormat();
            if (control == null)
            {
                return;
            }

            // Runs the control's OKCommand without closing the window.
            control.ExecuteFunction("OKCommand");
        }

         

        /// <summary>
        /// 确认
        /// </summary>
        public void Save_FormatModule()
        {
            IBottomCommand control = GetFormat();
            if (control == null)
            {
                return;
            }

            // The result is compared as text, so a bool false ("False") keeps the window open and
            // any other result closes it.
            if (control.ExecuteFunction("OKCommand").ToString() == "False")
            {
                return;
            }
            var context = this.GetTopBaseNode() as AlgorithmTabRoot;
            VmModule module = null;
            if (context != null)
            {
                module = context.Owner as VmModule;
                if (module != null)
                {
                    // NeedConfirm is held false only while the window closes and is set to true
                    // afterwards, whatever it was before.
                    module.NeedConfirm = false;
                }
            }
            CloseParamsTabControl();
            if (module != null)
            {
                module.NeedConfirm = true;
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public void Cancel_FormatModule()
        {
            // Cancel does not call the control; it closes with the same NeedConfirm handling as
            // Save.
            var context = this.GetTopBaseNode() as AlgorithmTabRoot;
            VmModule module = null;
            if (context != null)
            {
                module = context.Owner as VmModule;
                if (module != null)
                {
                    module.NeedConfirm = false;
                }
            }
            CloseParamsTabControl();
            if (module != null)
            {
                module.NeedConfirm = true;
            }
        }
        #endregion




        #region 计算器
        private IBottomCommand GetCalculator()
        {
            IBottomCommand control = null;
            try
            {
                AlgorithmTabRoot context;
                if ((context = this.GetTopBaseNode() as AlgorithmTabRoot) != null)
                {
                    // Same lookup as GetFormat, for the node named CalculatorPro.
                    control = context.FindBaseNodeByName("CalculatorPro") as IBottomCommand;
                }
            }
            catch
            {

            }
            return control;
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Rest_CalculateModule()
        {
            IBottomCommand control = GetCalculator();
            if (control != null)
            {
                // Reset passes null, while Execute and Close pass command names.
                control.ExecuteFunction(null);
            }
        }

        /// <summary>
        /// 执行
        /// </summary>
        public void Execute_CalculateModule()
        {
            IBottomCommand control = GetCalculator();
            if (control != null)
            {
                control.ExecuteFunction("RunOnceCommand");
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Close_CalculateModule()
        {
            IBottomCommand control = GetCalculator();
            if (control != null)
            {
                // Closes only when OKCommand does not return false.
                if (control.ExecuteFunction("OKCommand").ToString() == "False")
                {
                    return;
                }
                CloseParamsTabControl();
            }
        }
        #endregion

        #region 标定结果过滤器

        private void SetDicByFilter(Dictionary<Filter, IndexFilter> dic, Filter filter, Filter outputFilter)
        {
            // Replaces the value for a key already present, pairing the key's
            // RelativeIndexStringName with outputFilter; a filter not in the dictionary is
            // ignored, never added.
            if (dic.Keys.Contains(filter))
            {
                dic[filter] = new IndexFilter(filter.RelativeIndexStringName, outputFilter);
            }
        }


        #endregion

        #region 标定模块


        /// <summary>
        /// 保存标定文件路径
        /// </summary>
        public void SaveCalibPath()
        {
            var context = this.GetTopBaseNode() as AlgorithmTabRoot;
            if (context != null)
            {
                foreach (Tab tab in context.Tabs)
                {
                    // Tabs are searched in order and only the first SaveFileDialog control named
                    // SaveCalibPath is triggered.
                    var control = tab.FindBaseNodeByName("SaveCalibPath");
                    if (control != null && control is SaveFileDialog)
                    {
                        (control as SaveFileDialog).DoSaveFile();
                        break;
                    }
                }
            }
        }

        /// <summary>
        ///  实时相机图像采集控件（实时设置相机参数）
        /// </summary>
        public void RealTimeImgAcq()
        {
            var context = this.GetTopBaseNode() as AlgorithmTabRoot;
            if (context != null)
            {
                foreach (Tab tab in context.Tabs)
                {
                    var control = tab.FindBaseNodeByName("RealTimeImgAcq");
                    
                }
            }
        }
        

        /// <summary>
        /// 清除标定图片
        /// </summary>
        public void Clear()
        {
            var context = this.GetTopBaseNode() as AlgorithmTabRoot;
            if (context != null)
            {
                VmModule module = context.Owner as VmModule;
                if (module != null)
                {
                    try
                    {
                        // Writing "1" to the Clear parameter is the clear-image request;
                        // ClearCalibPoint writes "0" to the same parameter.
                        module.Params["Clear"] = "1";
                        // Messages appear only when NeedPopTip is set; otherwise success and
                        // failure are both silent.
                        if (NeedPopTip)
                        {
                            DorderixMessageBox.Show("Lang_InfoTips", "Lang_ClearImageSuc", MessageButtons.Sure, MessageIcons.Ok);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (NeedPopTip)
                        {
                            DorderixMessageBox.Show("Lang_Err", "Lang_ClearImageErr", MessageButtons.Sure, MessageIcons.Error);
                        }
                        return;
                    }

                }
            }
        }


        /// <summary>
        /// 清除标定点
        /// </summary>
        public void ClearCalibPoint()
        {
            var context = this.GetTopBaseNode() as AlgorithmTabRoot;
            if (context != null)
            {
                VmModule module = context.Owner as VmModule;
                if (module != null)
                {
                    try
                    {
                        // Same pattern as Clear with the value "0"; the message box takes a title
                        // key and a message key.
                        module.Params["Clear"] = "0";
                        if (NeedPopTip)
                        {
                            DorderixMessageBox.Show("Lang_InfoTips", "Lang_ClearCalibPointSuc", MessageButtons.Sure, MessageIcons.Ok);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (NeedPopTip)
                        {
                            DorderixMessageBox.Show("Lang_Err", "Lang_ClearCalibPointErr", MessageButtons.Sure, MessageIcons.Error);
                        }
                        return;
                    }
                    
                }
            }
        }

        #endregion

        #region 手动保存文件控件
        /// <summary>
        /// 保存文件
        /// </summary>
        public void SaveFilePath()
        {
            DoSaveTextFile();
        }

        public void DoSaveTextFile()
        {
            AlgorithmTabRoot context = this.GetTopBaseNode() as AlgorithmTabRoot;
            if (context != null)
            {
                VmModule module = context.Owner as VmModule;
                if (module != null)
                {
                    string fileExtensionExp = string.Empty;

                    try
                    {
                        // OutputType selects the file type: "0" gives a txt filter and "1" a csv
                        // filter; a read failure or any other value reports a save failure and
                        // opens no dialog.
                        fileExtensionExp = module.Params["OutputType"];
                    }
                    catch
                    {
                        DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_FileSaveFail"), MessageIcons.Error);
                        return;
                    }
                    if (fileExtensionExp != "0" && fileExtensionExp != "1")
                    {
                        DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_FileSaveFail"), MessageIcons.Error);
                        return;
                    }
                    try
                    {
                        // Remote mode uses the DirectoryBrowser dialog and a separately remembered
                        // remote path; local mode uses the Win32 dialog. Both remember the last
                        // directory per module directory in the INI settings.
                        if (VM.Utility.SingleInstance.RemoteOperate.IsRemoteMode)
                        {
                            var path = ConfigurationHelper.INIGetDefaultOpenRemotePath(module?.ModuleDir);
                            DirectoryBrowser.SaveFileDialog saveFileDialog = new DirectoryBrowser.SaveFileDialog()
                            {
                                Filter = fileExtensionExp == "0" ? "txt|*.txt" : "csv|*.csv",
                            };
                            // A null remembered path leaves the dialog's initial directory at its
                            // default.
                            if (path != null)
                                saveFileDialog.InitialDirectory = path;
                            bool? result = saveFileDialog.ShowDialog();
                            if (result == true)
                            {
                                //保存文件的路径，存到参数列表：SaveTempFile
                                string strFileFullName = saveFileDialog.FilePath;
                                try
                                {
                                    // No file is written here; only the chosen path is stored in
                                    // the SaveTempFile parameter, and success is announced once
                                    // the module accepts it.
                                    module.Params["SaveTempFile"] = strFileFullName;

                                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_FileSaveSuc"), MessageIcons.Ok);
                                   
                                }
                                catch
                                {
                                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_FileSaveFail"), MessageIcons.Error);
                                    return;
                                }
                                // The directory is remembered only after the parameter write
                                // succeeded, since a failure returns first.
                                string dir = saveFileDialog.GetDirectoryName();
                                ConfigurationHelper.INISetDefaultOpenRemotePath(dir, module?.ModuleDir);
                            }
                        }
                        else
                        {
                            var path = ConfigurationHelper.INIGetDefaultOpenPath(module?.ModuleDir);
                            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog()
                            {
                                Filter = fileExtensionExp == "0" ? "txt|*.txt" : "csv|*.csv",
                                FilterIndex = 1,
                                RestoreDirectory = true,
                            };
                            if (path != null)
                                saveFileDialog.InitialDirectory = path;
                            bool? result = saveFileDialog.ShowDialog();
                            if (result == true)
                            {
                                //保存文件的路径，存到参数列表：SaveTempFile
                                string strFileFullName = saveFileDialog.FileName;
                                try
                                {
                                    module.Params["SaveTempFile"] = strFileFullName;
                                    VM.Controls.DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_FileSaveSuc"), VM.Controls.MessageIcons.Ok);
                                }
                                catch(Exception e)
                                {
                                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_FileSaveFail"), MessageIcons.Error);
                                    return;
                                }
                                // For C:\out\log.csv this stores C:\out as the next initial
                                // directory.
                                string dir = Path.GetDirectoryName(strFileFullName);
                                ConfigurationHelper.INISetDefaultOpenPath(dir, module?.ModuleDir);
                            }
                        }
                    }
                    catch (VmException ex)
                    {
                        // VmException text comes from its error code; any other exception shows
                        // its own message.
                        DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_FileSaveFail"), new string[] { AppLocalizationService.GetLang("Lang_SysErr"), ":", ErrorCodeInfo.GetErrorInfo(ex.errorCode) }, MessageIcons.Error);
                        return;
                    }
                    catch (Exception ex)
                    {
                        DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_FileSaveFail"), new string[] { AppLocalizationService.GetLang("Lang_SysErr"), ":", ex.Message }, MessageIcons.Error);
                        return;
                    }
                }
            }
        }
        #endregion

        #region 算子面板

        /// <summary>
        /// 获取算子代码编译错误信息
        /// </summary>
        public void CompileShellCode()
        {
            var context = this.GetTopBaseNode() as AlgorithmTabRoot;
            if (context != null)
            {
                foreach (Tab tab in context.Tabs)
                {
                    // Only the first tab holding ShellContent is used, and its
                    // ExecuteFunction(null) result is cast to bool.
                    var control = tab.FindBaseNodeByName("ShellContent");
                    if (control != null)
                    {
                        bool b = (bool)(control as IBottomCommand).ExecuteFunction(null);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 保存算子代码
        /// </summary>
        public void SaveShellCode()
        {
            var context = this.GetTopBaseNode() as AlgorithmTabRoot;
            if (context != null)
            {
                bool bIsCompileSucceed = false;
                foreach (Tab tab in context.Tabs)
                {
                    var control = tab.FindBaseNodeByName("ShellContent") as IBottomCommand;
                    if (control != null)
                    {
                        // Passes true instead of null; the bool result is read as compile success
                        // and gates the close below.
                        bIsCompileSucceed = (bool)control.ExecuteFunction(true);
                        break;
                    }

                }
                // The window stays open when no ShellContent control was found, since the flag
                // starts false.
                if (context.Owner != null && bIsCompileSucceed)
                {

                    CloseParamsTabControl();
                }
            }
        }
        #endregion

        /// <summary>
        /// 清空图片缓存
        /// </summary>
        public void ClearStitchImageBuffer()
        {
            // Refused while the solution runs.
            if (VM.Core.VmSolution.Instance.IsRunning)
            {
                DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_PlzLoopStop"), MessageIcons.Error);
                return;
            }
            var context = this.GetTopBaseNode() as AlgorithmTabRoot;
            if (context != null)
            {
                if (context.Owner != null)
                {
                    var module = context.Owner as IVmModule;
                    // Writing an empty string to ClearImageBuffer through the IUserStringData view
                    // is the clear request; a VmException shows the mapped error text.
                    try
                    {
                        ((IUserStringData)module.Params)["ClearImageBuffer"] = "";
                        DorderixMessageBox.Show("Lang_ImageIsEmpty", MessageIcons.Ok, true);
                    }
                    catch (VmException ex)
                    {
                        string msg = ErrorCodeInfo.GetErrorInfo(ex.errorCode);
                        DorderixMessageBox.Show(msg, MessageIcons.Error);
                    }
                }
            }

        }

        /// <summary>
        /// 填写命令
        /// </summary>
        public void SetCommand()
        {
            var context = this.GetTopBaseNode() as AlgorithmTabRoot;
            if (context != null)
            {
                VmModule module = context.Owner as VmModule;
                if (module != null)
                {
                    try
                    {
                        // Writes this item's current value (CurValueA) to the module parameter
                        // named by this item's Name.
                        module.Params[Name] = CurValueA;
                        // The success text is ToolTipMessage passed through localization, shown
                        // only when NeedPopTip is set.
                        if (NeedPopTip)
                        {
                            DorderixMessageBox.Show(AppLocalizationService.GetLang(ToolTipMessage), MessageIcons.Ok);
                        }
                    }
                    catch (VmException ex)
                    {
                        // Marks this item as errored, then maps the code to text, localizes it,
                        // shows it and logs it together with ComName.
                        MyItemState = ItemState.Error;
                        string errorInfo = ErrorCodeInfo.GetErrorInfo(ex.errorCode);
                        string errInfoDesc = AppLocalizationService.GetLang(errorInfo);
                        DorderixMessageBox.Show(errInfoDesc, MessageIcons.Error);
                        Log.LogHelper.Error("设置参数：" + ComName + "失败：" + errInfoDesc);
                    }
                    catch (Exception ex)
                    {
                        MyItemState = ItemState.Error;
                        int tempErr = 0;
                        try
                        {
                            // The exception message is read as a hex error code, so "1A" gives 26;
                            // a message that is not hex leaves 0, which is then looked up like any
                            // other code.
                            tempErr = Convert.ToInt32(ex.Message, 16);
                        }
                        catch
                        {
                        }
                        string errorInfo = ErrorCodeInfo.GetErrorInfo(tempErr);
                        string errInfoDesc = AppLocalizationService.GetLang(errorInfo);
                        DorderixMessageBox.Show(errInfoDesc, MessageIcons.Error);
                        Log.LogHelper.Error("设置参数：" + ComName + "失败：" + ex.Message + errInfoDesc);
                    }
                }
            }

        }
        #endregion

    }
}
