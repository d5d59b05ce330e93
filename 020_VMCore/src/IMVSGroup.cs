/*
 * Wraps a group module on top of serverSDKManager. It mirrors the group's loop flag through the
 * "EnableLoop" parameter, exports the group to .grox files, reads per-iteration loop results back
 * from the module history, and pushes the group's dynamic inputs and outputs to the server. Export
 * and ExportFile go through mCollectionManager with the depth from GetDeepLevel, while SaveAs uses
 * mModuleManager with depth 0. Rename notifications have surrounding percent signs stripped before
 * the group's own events are raised. The static LoadAssemblies finds and loads the group's
 * companion DLLs and caches the folder it finds in VmSolution.ModulePathList.
 */
using System;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Forms;

using System.Linq;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using System.Security.Cryptography;
using System.IO;

using Dorderix.Util;
using Apps.Log;
using Apps.Localization;
using VMControls;
using VM.PlatformSDKCS;
using VM.Core;
using VM.Utility.SingleInstance;
using VMControls.Interface;
using static VM.PlatformSDKCS.ImvsSdkDefine;
using static VM.PlatformSDKCS.ServerSDKManager;
using System.Runtime.CompilerServices;
using StringUtil = VM.PlatformSDKCS.StringUtil;

namespace VM.Core
{
    public class IMVSGroup : VmModuleSet, IVMGroup
    {

       /// <summary>
       /// Cached copy of the "EnableLoop" parameter; it is returned unchanged while the group is
       /// being disposed.
       /// </summary>
       private bool isEnableLoop;
       /// <summary>
       ///  CH: 循环GroupTool标志 | EN: Loop GroupTool
       /// </summary>
       public bool IsEnableLoop
       {
           // While a solution is loading, the parameter store is not read. The getter returns
           // false and starts a background task that polls every 100 ms until loading ends, then
           // raises a property change so bindings read the real value; each read during loading
           // starts another such task.
           get
           {
               if (VmSolution.IsLoading)
               {
                   Task.Run(() =>
                   {
                       while (VmSolution.IsLoading)
                       {
                           Thread.Sleep(100);
                       }
                       this.OnPropertyChanged("IsEnableLoop");
                   });
                   this.isEnableLoop = false;
               }
               else if (IsOnDispose)
                  return isEnableLoop;
                   
               else
               {
                   // bool.Parse throws if the stored text is not a true/false string.
                   this.isEnableLoop = bool.Parse(this.Params["EnableLoop"]);
               }

               return isEnableLoop;
           }
           set
           {


               // The parameter is written only when the new value differs from the stored one, so
               // assigning the current value leaves Params untouched.
               if (value != bool.Parse(this.Params["EnableLoop"]))
               {
                   this.Params["EnableLoop"] = value.ToString();
                   this.isEnableLoop = value;
               }
           }
       }

        
       public override bool IsDynamicModu {
        get { return true; }  }
     
        public IMVSGroup()
        { }


        public IMVSGroup(Object param) : base(param, "IMVSGroup")
        { }

        public IMVSGroup(IMVS_MODULE_INFO module) : base(module)
        { }


        /// <summary>
        /// Upper bound on how many history entries GetLoopResult scans, read in pages of 40.
        /// </summary>
        private int MaxStackLenth = 500;

        /// <summary>
        /// Relays parameter change notifications as property changes; only "EnableLoop" is mapped,
        /// to IsEnableLoop.
        /// </summary>
        internal override void OnModuleParamChanged(string key)
        {
            switch (key)
            {
                case "EnableLoop":
                    this.OnPropertyChanged("IsEnableLoop");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Exports the group synchronously to a free numbered file under TempFiles in the
        /// application base directory. It returns a VmModuleDataInfo describing the group and that
        /// file, with pData and nDataLen left unset.
        /// </summary>
        protected internal override object Export()
        {
            //  参数说明strPath 组合模块文件实际路径
            string strPath = "";

            strPath = AppDomain.CurrentDomain.BaseDirectory;
            if (!Directory.Exists(strPath + "\\TempFiles"))
            {
                Directory.CreateDirectory(strPath + "\\TempFiles");
            }
            var exportGroFilePath = strPath + "TempFiles\\0.grox";
            // For the file in history
            var workPath = System.IO.Path.GetDirectoryName(exportGroFilePath);
            var preString = ".grox";
            var tempExportGroFilePath = exportGroFilePath;
            string exportFilePath = null;
            // 0.grox is used if it is absent; otherwise the first missing name from 1.grox to
            // 799.grox is taken. If every one of those exists, exportFilePath stays null and is
            // passed on as null.
            if (File.Exists(tempExportGroFilePath))
            {
                for (uint i = 1; i < 800; i++)
                {
                    tempExportGroFilePath = $"{workPath}\\{i}{preString}";
                    if (File.Exists(tempExportGroFilePath))
                    {
                        continue;
                    }

                    exportFilePath = tempExportGroFilePath;
                    break;
                }
            }
            else
            {
                exportFilePath = tempExportGroFilePath;
            }

            // Uses an empty password and the depth from GetDeepLevel, which is 0.
            serverSDKManager.mCollectionManager.SyncExportGroupModule(this.ID, this.GetDeepLevel(), exportFilePath, "");

            VmModuleDataInfo data = new VmModuleDataInfo();
            // A solution parent is recorded with the fixed ID 10999 and the name "VmSolution"; any
            // other non-null parent is read as a VmModule. With no parent, both fields keep their
            // defaults, 0 and null.
            if (this.Parent is VmSolution)
            {
                data.nParentNodeID = 10999;
                data.strParentName = "VmSolution";
            }
            else if (this.Parent != null)
            {
                data.nParentNodeID = (this.Parent as VmModule).ID;
                data.strParentName = (this.Parent as VmModule).Name;
            }
            data.nModuleID = this.ID;
            data.strModuleFullName = this.FullName;
            data.strModuDisplayName = this.Name;
            data.strModuTypeName = this.StrModuleName;
            data.nWaitTime = 5000;
            data.strPath = exportFilePath;
   

            return data;
        }

        /// <summary>
        /// Collects up to count history results of this group that belong to execution
        /// nExecuteCount, one per loop iteration, keyed by the "LoopIndex" parameter; a count of 0
        /// throws. History is read in pages of 40 from offset 0 up to MaxStackLenth. With 500 that
        /// gives offsets 0, 40, ..., 480, and the last page holds 20 entries.
        /// </summary>
        internal IMVS_MODULE_RESULT_INFO_LIST_EX_Data[] GetLoopResult(int count, uint nExecuteCount, int startIndex, int endIndex)
        {
            if (count == 0) throw new Exception("Error");
            int size = 0;
            IMVS_MODULE_RESULT_INFO_LIST_EX_Data[] preVmrs = new IMVS_MODULE_RESULT_INFO_LIST_EX_Data[count];
            int num = 0;
            // Direction decides which entries are kept. Ascending keeps an entry only when its
            // LoopIndex is strictly below the last kept one, and descending only when it is
            // strictly above; int.MaxValue or int.MinValue lets the first match through.
            bool isAscending = endIndex >= startIndex;
            int lastIndex = isAscending ? int.MaxValue : int.MinValue;
            while (true)
            {
                int nStartIndex = size * 40;
                size++;
                if (nStartIndex >= MaxStackLenth) break;

                var nSize = (uint)((nStartIndex + 40) <= MaxStackLenth ? 40 : MaxStackLenth - nStartIndex);
                var preRes = serverSDKManager.mModuleManager.QueryModuleHistoryResult(this.ID, nStartIndex, nSize, true, true);
                bool reachedEnd = false;
                if (preRes != null)
                {
                    for (var i = 0; i < preRes.Value.nNum && num < count; i++)
                    {
                        if (preRes.Value.pastModuResultList[i].nExecuteCount != nExecuteCount) continue;
                        var item = serverSDKManager.mModuleManager.PreProData(preRes.Value.pastModuResultList[i]);

                        // Single throws if the result has no "LoopIndex" parameter or has more
                        // than one.
                        var index = item.pInfo.Single(p => p.strParamName == "LoopIndex").pIntValue[0];
                        if (isAscending && index < lastIndex || (!isAscending && index > lastIndex))
                        {
                            lastIndex = index;
                            preVmrs[num] = item;
                            num++;
                        }
                        // Scanning stops at the entry whose LoopIndex equals startIndex when
                        // ascending, or endIndex - 1 when descending. That entry is tested for
                        // keeping before the stop.
                        if (isAscending && index == startIndex || (!isAscending && index == (endIndex - 1)))
                        {
                            reachedEnd = true;
                            break;
                        }
                    }
                }
                if (reachedEnd || num >= count) break;
            }
            // Example: ascending, startIndex 0, count 5, indices 2, 1, 0 kept and then the stop.
            // The array [2,1,0,null,null] becomes [null,null,0,1,2], so unfilled slots end up at
            // the front.
            preVmrs = preVmrs.Reverse().ToArray();
            // preVmrs always has count slots, so this holds only when num is 0; null means no
            // matching entry was found.
            if ((count - num) >= preVmrs.Count())
            {
                return null;
            }

            return preVmrs;
        }


        /// <summary>
        /// Sends the group's IO definition to the server in one SetGroupIO call, with up to 1024
        /// inputs and 1024 outputs counted separately.
        /// </summary>
        void IVMGroup.SetIoParams()
        {
            IMVS_GROUP_IO_INFO_LIST m_stGroupIO = new IMVS_GROUP_IO_INFO_LIST();
            m_stGroupIO.nGroupId = this.ID;
            m_stGroupIO.stGroupInput = new IMVS_GROUP_IO_INFO[1024];
            m_stGroupIO.stGroupOutput = new IMVS_GROUP_IO_INFO[1024];

            uint nInputNum = 0;
            uint nOutputNum = 0;
            GetGroupIoList(this.Inputs, m_stGroupIO.stGroupInput, ref nInputNum);
            m_stGroupIO.nInputNum = nInputNum;

            GetGroupIoList(this.Outputs, m_stGroupIO.stGroupOutput, ref nOutputNum);
            m_stGroupIO.nOutputNum = nOutputNum;
            serverSDKManager.mModuleManager.SetGroupIO(m_stGroupIO);
        }

        private void GetGroupIoList(VmIOCollection inputs, IMVS_GROUP_IO_INFO[] stGroupInput, ref uint inputNum)
        {
            // Only leaf IOs of type DynamicVmIO are sent. inputNum is shared through ref, so the
            // caller gets the count, and the 1024 limit is checked before each slot is written.
            var ioList = inputs.GetAllLeafIO(null).OfType<DynamicVmIO>();
            foreach (var item in ioList)
            {
                if (inputNum >= 1024)
                {
                    throw new VmException(0, "输入输出数量超出最大限制！");
                }
                AddFilterToList(ref stGroupInput[inputNum], item);
                inputNum++;
            }
        }

        private void AddFilterToList(ref IMVS_GROUP_IO_INFO iMVS_GROUP_IO_INFO, VmIO item)
        {
            // An unsupported type name throws a plain Exception, which aborts SetIoParams before
            // SetGroupIO is called.
            switch (item.TypeName)
            {
                case "int":
                    iMVS_GROUP_IO_INFO.nValueType = (uint)(DataType.DATA_TYPE_INT);
                    break;
                case "float":
                    iMVS_GROUP_IO_INFO.nValueType = (uint)(DataType.DATA_TYPE_FLOAT);
                    break;
                case "string":
                    iMVS_GROUP_IO_INFO.nValueType = (uint)(DataType.DATA_TYPE_STRING);
                    break;
                case "image":
                    iMVS_GROUP_IO_INFO.nValueType = (uint)(DataType.DATA_TYPE_IMAGE);
                    break;
                case "pointset":
                    iMVS_GROUP_IO_INFO.nValueType = (uint)(DataType.DATA_TYPE_POINTSET);
                    break;
                case "byte":
                    iMVS_GROUP_IO_INFO.nValueType = (uint)(DataType.DATA_TYPE_BYTE);
                    break;
                default:
                    throw new Exception();
            }
            // The name is stored as UTF-8 in a fixed 128-byte field.
            iMVS_GROUP_IO_INFO.strParamName = StringUtil.UTF8GetFixLenBytes(item.Name, 128);
        }

        /// <summary>
        /// Always 0; used as the depth argument to both export calls.
        /// </summary>
        private uint GetDeepLevel()
        {
            return 0;
        }

        /// <summary>
        /// Strips exactly one leading and one trailing '%' when both are present. "%Width%" gives
        /// "Width" and "%%" gives "", while "%" alone, "%a", null and empty strings come back
        /// unchanged.
        /// </summary>
        private string RemovePercentSign(string name)
        {
            var result = name;
            if (!string.IsNullOrEmpty(result))
            {
                if (result.First() == '%' && result.Last() == '%' && result.Length > 1)
                {
                    result = result.Substring(1, result.Length - 2);
                }
            }

            return result;
        }

        protected override void LoadModules()
        {
            LoadModules(20);
        }

        /// <summary>
        /// Removes the group on the server by its ID.
        /// </summary>
        protected override void CloseModuleInterface()
        {
            serverSDKManager.mModuleManager.DeleteGroupModule(this.ID);
        }

        /// <summary>
        /// Loads IMVSGroupCs.dll, IMVSGroupControl.dll and the shared
        /// DynamicObjectConfigControl.dll, each only if the file exists. The module folder comes
        /// from the cache or, failing that, from the first subfolder of Module(sp)\x64 that
        /// contains an "IMVSGroup" folder.
        /// </summary>
        public static void LoadAssemblies()
        {
            string strModuleName = "IMVSGroup";
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies()
                       .FirstOrDefault(p => string.Equals(p.GetName().Name, string.Format(@"{0}Cs", strModuleName)));
            string workPath = string.Empty;
            if (VmSolution.ModulePathList.Keys.Contains(strModuleName))
            {
                workPath = VmSolution.ModulePathList[strModuleName];
            }
            else
            {
                DirectoryInfo dir = new DirectoryInfo(CurrentPathHelper.Instance.GetCurrentPath() + "\\Module(sp)\\x64");
                foreach (DirectoryInfo info in dir.GetDirectories())
                {
                    if (info.GetDirectories().Select(p => p.Name).Contains(strModuleName))
                    {
                        workPath = string.Format(@"{0}\{1}", info.FullName, strModuleName);
                        // Add cannot hit a duplicate key here, because this branch runs only when
                        // the key is absent.
                        VmSolution.ModulePathList.Add(strModuleName, workPath);
                        break;
                    }
                }
            }

            if (File.Exists(string.Format(@"{0}\{1}Cs.dll", workPath, strModuleName)))
            {
                ActivatorWrap.LoadAssembly(string.Format(@"{0}\{1}Cs.dll", workPath, strModuleName), true);
                if (assembly == null)
                {
                    assembly = AppDomain.CurrentDomain.GetAssemblies()
                       .FirstOrDefault(p => string.Equals(p.GetName().Name, string.Format(@"{0}Cs", strModuleName)));
                }

            }
            if (File.Exists(string.Format(@"{0}\{1}Control.dll", workPath, strModuleName)))
            {
                ActivatorWrap.LoadAssembly(string.Format(@"{0}\{1}Control.dll", workPath, strModuleName), true);
            }

            var path = System.IO.Path.Combine(CurrentPathHelper.Instance.GetCurrentPath(), @"Module(sp)\x64\.CommonControl\DynamicObjectConfigControl.dll");
            if (File.Exists(path))
            {
                ActivatorWrap.LoadAssembly(path, true);
            }

        }

        public override Object GetNode(string key)
        {
            var node = base.GetNode(key);
            return node;
        }


        /// <summary>
        /// 刷新Group的准备状态
        /// </summary>
        public override void ReFlashReadyState() { }

        /// <summary>
        /// CH: 弃用,推荐(SaveAs(string path, string passWord = null)) | EN: Obsolete,recommend(SaveAs(string path, string password = null))
        /// </summary>
        /// <param name="path"></param>
        /// <param name="password"></param>
        /// <param name="isExportAs"></param>
        /// <param name="initDir"></param>
        /// <returns></returns>
        [Obsolete("CH: 弃用,推荐(SaveAs(string path, string passWord = null)) | EN: Obsolete,recommend(SaveAs(string path, string password = null))", false)]
        public override string ExportFile(string path = null, string password = null, bool isExportAs = false, string initDir = null)
        {
            // Password precedence is the explicit argument, then the stored ModuleFilePassword,
            // then an empty string.
            string exportPass = "";
            if (password == null)
            {
                if (this.ModuleFilePassword != null)
                {
                    exportPass = this.ModuleFilePassword;
                }
            }
            else
            {
                exportPass = password;
            }

            // Path precedence is the explicit argument, then the stored ModuleFilePath unless
            // isExportAs is set, then a save dialog filtered to .grox that opens in initDir. If
            // that still leaves null, an error is logged and null is returned.
            if (path == null)
            {
                if (!isExportAs && this.ModuleFilePath != null)
                {
                    path = this.ModuleFilePath;
                }
                else
                {
                    path = serverSDKManager.mCollectionManager.OpenExportDialog("Group文件", "|*.grox", initDir);
                }
            }
            if (path != null)
            {
                LogHelper.Info("Export group path: " + path);
                try
                {
                    serverSDKManager.mCollectionManager.ExportGroup(this.ID, this.GetDeepLevel(), path, exportPass);
                    // Path and password are remembered only when no path was stored before, so
                    // later exports to other paths leave the stored target unchanged.
                    if (string.IsNullOrEmpty(this.ModuleFilePath))
                    {
                        this.ModuleFilePassword = exportPass;
                        this.ModuleFilePath = path;
                    }
                    return path;
                }
                catch (VM.PlatformSDKCS.VmException err)
                {
                    // Logs the error code in hex with its localized description, then rethrows to
                    // the caller.
                    string strErrorInfo = AppLocalizationService.GetLang("errCode:") + string.Format("{0:X}", err.errorCode) + "\r\n";
                    strErrorInfo += AppLocalizationService.GetLang("errInfo:") + Apps.ErrorCode.ErrorCodeInfo.GetErrorInfo(err.errorCode);
                    LogHelper.Error("Export group error:" + strErrorInfo);

                    throw err;
                }

            }
            LogHelper.Error("Export group path is empty.");
            return null;

        }


        public event RenameDelegate OnModuleIONameChanged;

        /// <summary>
        /// Both Invoke methods strip surrounding percent signs from the old and new names before
        /// raising their event; with no subscribers nothing happens.
        /// </summary>
        public override void InvokeOnModuleIONameChanged(string oldName, string newName)
        {
            oldName = RemovePercentSign(oldName);
            newName = RemovePercentSign(newName);
            OnModuleIONameChanged?.Invoke(oldName, newName);
        }

        public event RenameDelegate OnModuleDisplayParamNameChanged;
        public override void InvokeOnModuleDisplayParamNameChanged(string oldName, string newName)
        {
            oldName = RemovePercentSign(oldName);
            newName = RemovePercentSign(newName);

            OnModuleDisplayParamNameChanged?.Invoke(oldName, newName);
        }
        #region 接口实现调试

        /// <summary>
        /// CH: 保存文件，另存为文件 | EN: Save as file
        /// </summary>
        /// <param name="strGroPath">CH: 保存的路径 | EN: Saved path</param>
        /// <param name="strPassword">CH: 保存的密码 | EN: Saved Password</param>
        public override string SaveAs(string strGroPath, string strPassword = null)
        {
            // Always returns null, unlike ExportFile, which returns the path; a null password is
            // passed through as is.
            serverSDKManager.mModuleManager.SyncExportGroupModule(this.ID, 0, strGroPath, strPassword);
            return null;
        }

        #endregion
    }
}
