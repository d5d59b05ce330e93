/*
 * Exchanges global-variable data with the module whose ID is 13000. GetSlectGlobalVar builds the
 * choice list for a selector. As a side effect it stores the first module of type 5 in the static
 * ModuNodeID, ModuDisplayName and ModuName, which CommunicationAddress combines. GetBindTargetVar
 * and InitGlobalVarOutputIO both decode the module's GlobalValueList parameter by copying its
 * bytes into unmanaged memory and marshalling them as IMVS_GLOBALVALUE_LIST. The first lists the
 * variables with a nonzero count; the second makes the module's outputs match the list and
 * renumbers them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using VM.Core;
using Apps.Localization;
using VM.PlatformSDKCS;
using VM.Controls;
using Apps.Log;
using Dorderix.Util;
using VMControls.Interface;

namespace Apps.XmlParser.ParamTab
{
    public class GlobalVarHelper
    {
        internal const int MaxNameLen = 256;
        internal const int MaxRunParamsCount = 32;
        internal const int MaxNameLenEx = 128;
        internal const int MaxContentLen = 256;
        internal const int MaxVariableLen = 4096;
        internal const int SizeCount = 2048;
        internal const int RunParamsCount = 32;

        /// <summary>
        /// Static and shared by all callers; set only by GetSlectGlobalVar, and left unchanged when
        /// that finds no module.
        /// </summary>
        public static int ModuNodeID { get; set; }
        public static string ModuDisplayName { get; set; }
        public static string ModuName { get; set; }
        private static string strChoice = AppLocalizationService.GetLang("Lang_PlzChoose");

        /// <summary>
        /// ""表示未选择
        /// </summary>
        public static string CommunicationAddress
        {
            // Joined as ID, plus sign, name: ID 7 with name Var gives "7+Var". A blank name or an
            // ID of 0 returns the empty string instead.
            get
            {
                if (string.IsNullOrWhiteSpace(ModuName) || ModuNodeID == 0)
                    return "";

                return ModuNodeID + "+" + ModuName;
            }
        }

        public static IList GetAllGlobalVars(bool isAllVarType = true, params string[] varTypes)
        {
            IList entrys = new List<EnumEntry>();

            if (!isAllVarType && varTypes == null)
                return entrys;

            if (entrys.Count > 0)
            {
                EnumEntry entry = new EnumEntry();
                entry.DisplayName = strChoice;
                entry.Description = strChoice;
                entry.Value = 0;
                entrys.Insert(0, entry);
            }
            return entrys;
        }

        /// <summary>
        /// Returns either an empty list or two entries: the prompt with value 0, followed by the
        /// global variable module with value 1. The module entry is added only when module 13000
        /// exists with at least one output and the type 5 query returns at least one module. The
        /// prompt is added only in front of a non-empty list. A failed query shows a warning and
        /// returns the empty list without touching the static fields.
        /// </summary>
        public static IList GetSlectGlobalVar()
        {
            IList entrys = new List<EnumEntry>();

            ImvsSdkDefine.IMVS_MODULE_BASIC_INFO_LIST stModuleBasicInfoList = new ImvsSdkDefine.IMVS_MODULE_BASIC_INFO_LIST();
            try
            {
                stModuleBasicInfoList = ServerSDKManager.serverSDKManager.mGlobalModuleManager.GetModuleListByType(5u).Value;
            }
            catch
            {
                DorderixMessageBox.Show("Lang_GlobalVariableGetModuleListERR", VM.Controls.MessageIcons.Warning, false);
                return entrys;
            }
            VmModule globalModule = VM.Core.VmSolution.Instance.Modules.FirstOrDefault(x => x.ID == 13000u);
            if (globalModule != null && globalModule.Outputs.Count() > 0)
            {
                if (stModuleBasicInfoList.nNum != 0)
                {
                    // Only the first returned module is used; its ID and UTF-8 decoded names are
                    // kept for CommunicationAddress.
                    ModuNodeID = (int)stModuleBasicInfoList.astModuleInfo[0].nModuleID;
                    ModuDisplayName = Dorderix.Util.StringUtil.UTF8GetString(stModuleBasicInfoList.astModuleInfo[0].strDisplayName);
                    ModuName = Dorderix.Util.StringUtil.UTF8GetString(stModuleBasicInfoList.astModuleInfo[0].strModuleName);
                    EnumEntry entry = new EnumEntry();
                    entry.DisplayName = AppLocalizationService.GetLang("GlobalVariableModule");
                    entry.Description = AppLocalizationService.GetLang("GlobalVariableModule");
                    entry.Value = 1;
                    entrys.Add(entry);
                }
            }

            if (entrys.Count > 0)
            {
                EnumEntry entry = new EnumEntry();
                entry.DisplayName = strChoice;
                entry.Description = strChoice;
                entry.Value = 0;
                entrys.Insert(0, entry);
            }
            return entrys;
        }


        /// <summary>
        /// Returns the names of list entries whose nCount is above zero, in list order. The list is
        /// empty when module 13000 or its GlobalValueList data is absent or when decoding fails;
        /// errors outside the decoding block are logged.
        /// </summary>
        public static List<string> GetBindTargetVar()
        {
            List<string> bindTargetVarList = new List<string>();
            try
            {
                VmModule globalVarModule = VM.Core.VmSolution.Instance.Modules.FirstOrDefault(x => x.ID == 13000u);
                if (globalVarModule != null)
                {
                    byte[] result = ((IUserBytesData)globalVarModule.Params)["GlobalValueList"];
                    if (result != null && result.Length > 0)
                    {
                        // The unmanaged buffer matches the byte count and is freed in finally
                        // whether or not marshalling succeeds.
                        IntPtr ptrParam = Marshal.AllocHGlobal(result.Length);
                        try
                        {
                            Marshal.Copy(result, 0, ptrParam, result.Length);
                            int size = Marshal.SizeOf(typeof(IMVS_GLOBALVALUE_LIST));
                            IMVS_GLOBALVALUE_LIST globalValueList = Marshal.PtrToStructure<IMVS_GLOBALVALUE_LIST>(ptrParam);

                            for (int i = 0; i < globalValueList.nCount; i++)
                            {
                                if (globalValueList.stGlobalValue[i].nCount > 0)
                                {
                                    bindTargetVarList.Add(VM.PlatformSDKCS.StringUtil.UTF8GetString(globalValueList.stGlobalValue[i].chszValueName));
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            Marshal.FreeHGlobal(ptrParam);
                            ptrParam = IntPtr.Zero;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetBindTargetVar is error,ex:" + ex.Message);
            }
            return bindTargetVarList;
        }

        /// <summary>
        /// 将全局变量的输出IO加入
        /// </summary>
        /// <param name="vmModule"></param>
        public static void InitGlobalVarOutputIO(VmModule vmModule)
        {
            // Maps each variable name to its 1-based position in the list, for the renumbering at
            // the end. A duplicated name makes Dictionary.Add throw, which ends the sync early;
            // the renumbering still runs with the names recorded so far.
            Dictionary<string, int> varIndexNames = new Dictionary<string, int>();
            try
            {
                byte[] result = ((IUserBytesData)vmModule.Params)["GlobalValueList"];
                List<string> globalVarNames = new List<string>();
                if (result != null && result.Length > 0)
                {
                    IntPtr ptrParam = Marshal.AllocHGlobal(result.Length);
                    try
                    {
                        Marshal.Copy(result, 0, ptrParam, result.Length);
                        int size = Marshal.SizeOf(typeof(IMVS_GLOBALVALUE_LIST));
                        IMVS_GLOBALVALUE_LIST globalValueList = Marshal.PtrToStructure<IMVS_GLOBALVALUE_LIST>(ptrParam);

                        for (int i = 0; i < globalValueList.nCount; i++)
                        {
                            IMVS_GLOBALVALUE p_GlobalValue = globalValueList.stGlobalValue[i];

                            string varName = VM.PlatformSDKCS.StringUtil.UTF8GetString(globalValueList.stGlobalValue[i].chszValueName);
                            string varType = globalValueList.stGlobalValue[i].chszValueType;

                            // A missing variable becomes a DynamicVmIO output carrying the
                            // variable's type name and 1-based index; an existing output with the
                            // same name is kept as it is.
                            if (vmModule.Outputs.GetIO(varName) == null)
                            {
                                DynamicVmIO io = new DynamicVmIO()
                                {
                                    Name = varName,
                                    TypeName = varType,
                                    Root = vmModule,
                                    Index = i + 1,
                                };
                                vmModule.Outputs.Add(io);
                            }
                            globalVarNames.Add(varName);
                            varIndexNames.Add(varName, i + 1);
                        }

                        // Names are snapshot before any output is disposed, so the loop does not
                        // enumerate Outputs while disposing its members.
                        List<string> oldOutputNames = vmModule.Outputs
                                                                .Select(p => p.Name)
                                                                .ToList();

                        foreach (var oldName in oldOutputNames)
                        {
                            // Outputs named in VmModule.fTimeStamp are never disposed here, and
                            // they are also skipped by the renumbering below.
                            if (VmModule.fTimeStamp.Contains(oldName))
                                continue;

                            if (globalVarNames.FindIndex(x => x == oldName) < 0)
                            {
                                vmModule.Outputs.GetIO(oldName)?.Dispose();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(ptrParam);
                        ptrParam = IntPtr.Zero;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("InitGlobalVarOutputIO is error,ex:" + ex.Message);
            }

            //通讯只认序号, 序号不对, 数据绑定时会被认为是没有更改数据, 故会无法传值
            if (vmModule.Outputs != null)
            {
                // Listed variables get their list position; any other non-timestamp output gets
                // the running count of non-timestamp outputs seen so far. Example: outputs A, B, C
                // with a list of B then A: A gets 2, B gets 1, C gets 3.
                int index = 0;
                foreach (VmIO io in vmModule.Outputs)
                {
                    if (VmModule.fTimeStamp.Contains(io.Name))
                        continue;

                    index++;
                    io.Index = varIndexNames.ContainsKey(io.Name) ? varIndexNames[io.Name] : index;
                }
            }
        }
    }
}
