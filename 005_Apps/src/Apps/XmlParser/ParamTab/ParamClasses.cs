/*
 * Parameter items for a module's parameter tab that build their selectable lists at read time from
 * the platform SDK or helper services, and write the chosen value back to the module.
 * EnumerationDataCenter and EnumerationLight query a module list and then a binary queue or device
 * list on every read of their entry lists. They turn each record into an EnumEntry, put a
 * placeholder entry first, and encode the selection as a string for SetParamUnitByZmq.
 * GetParamUnit works the other way, mapping the module's stored parameter string back to a
 * selection. EnumerationSendEvent does the same over send events from CommunicationMgrHelper,
 * EnumerationG only holds a list and a trimmed string, and the ExternPanal classes create a nested
 * object from a type name. Selection commands compare Value with OldValue, so a parameter is
 * written only when the choice has changed.
 */
using Mvvm.Commands;
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Xml;
using VM.Controls;
using Dorderix.Util;
using Apps.Localization;
using Apps.Log;
using Dorderix.Xml;
using System.Windows;
using System.Collections.Generic;
using Apps.Data;
using System.Collections.ObjectModel;
using VM.PlatformSDKCS;
using StringUtil = Dorderix.Util.StringUtil;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// 枚举项:数据中心回溯数据队列/数据队列数据 中 的模块选择
    /// </summary>
    public class EnumerationDataCenter : Enumeration
    {
        /// <summary>
        /// 数据中心模块节点ID 基础值
        /// </summary>
        public const int ModuleNodeIDBase = 0; //数据中心模块节点ID 基础值，const 常量、不可变
        /// <summary>
        /// Module IDs at or above this value are shifted down by it for the label only, so a module
        /// reported as 12005 is shown as %5 Name% while its ValueA keeps 12005.
        /// </summary>
        public const int ModuleNodeIDBaseBefore = 12000; //数据中心模块节点ID 基础值，older ver

        /// <summary>
        /// Returns the same display type string as a plain enumeration rather than one of its own.
        /// </summary>
        public override string DisplayType
        {
            get
            {
                return "Enumeration";
            }
        }

        /// <summary>
        /// Wraps the base CurValue, which here holds a raw module node ID or -1 for the
        /// placeholder, and raises a change only when the ID actually changes.
        /// </summary>
        public override int CurValueA
        {
            get
            {
                return CurValue;
            }
            set
            {
                if (CurValue != value)
                {
                    CurValue = value;
                    OnPropertyChanged("CurValueA");
                }
            }
        }
        IList EnumEntrys;
        /// <summary>
        /// 枚举列表
        /// </summary>
        public System.Collections.IList EnumEntrysA
        {
            get
            {
                // Every read re-queries the server and rebuilds both ID dictionaries through the
                // out parameters, so QueueList, CurValue2Value and Value2CurValue use data as
                // current as the last read of this property; a failed query empties the
                // dictionaries and returns null.
                EnumEntrys = GetAllDataCenterModules(out dictNodeID4ModuleName, out dictNodeID4DisplayName);
                return EnumEntrys;
            }
            // An assigned list lasts only until the next read, because the getter always rebuilds
            // it.
            set
            {
                if (EnumEntrys != value)
                {
                    EnumEntrys = value;
                }
            }
        }

        IList queueList;
        public IList QueueList
        {
            get
            {
                // Queues are looked up for the selected module ID, which is found only after
                // EnumEntrysA, read directly or through Value, has filled dictNodeID4ModuleName;
                // otherwise the result is an empty list.
                queueList = GetAllQueues(CurValueA);
                return queueList;
            }
        }

        private DelegateCommand _SelectedChangedCommand = null;

        /// <summary>
        /// CommandBinding SelectedChangedCommand
        /// </summary>
        public ICommand SelectedChangedCommand
        {
            get
            {
                // The command is created on first access and then reused, so every binding gets
                // the same instance.
                if (_SelectedChangedCommand == null)
                    _SelectedChangedCommand = new DelegateCommand(SelectedChangedCmdExecute);
                return _SelectedChangedCommand;
            }
        }

        public override string Value
        {
            get
            {
                // Reading Value goes through EnumEntrysA, so each read also re-queries the module
                // list.
                return CurValue2Value();
            }
            set
            {
                // Only the numeric ID before the last '+' is used; the module name part is ignored
                // on the way in.
                CurValueA = Value2CurValue(value);
            }
        }

        /// <summary>
        /// Raised by SelectedChangedCmdExecute after a changed selection has been written, whatever
        /// SetParamUnit returned.
        /// </summary>
        public event SelectedChangedHandler OnSelectedChanged;//ITEM切换 就 执行
        public delegate void SelectedChangedHandler(object sender, EventArgs e);

        /// <summary>
        /// Keyed by the raw, unshifted module ID and filled only by GetAllDataCenterModules through
        /// EnumEntrysA; it supplies the name part of Value and the membership test in GetAllQueues.
        /// </summary>
        Dictionary<int, string> dictNodeID4ModuleName = new Dictionary<int, string>();
        Dictionary<int, string> dictNodeID4DisplayName = new Dictionary<int, string>();
        /// <summary>
        /// 设置枚举项列表（EnumEntry）：数据中心模块
        /// </summary>
        /// <returns></returns>
        private IList GetAllDataCenterModules(out Dictionary<int, string> NodeID4ModuleName, out Dictionary<int, string> NodeID4DisplayName)
        {
            IList RetList = new List<EnumEntry>();

            // The out dictionaries are replaced before the query, so a failed query still clears
            // the previous module data.
            NodeID4ModuleName = new Dictionary<int, string>();
            NodeID4DisplayName = new Dictionary<int, string>();

            VM.PlatformSDKCS.ImvsSdkDefine.IMVS_MODULE_BASIC_INFO_LIST stModuleBasicInfoList = new VM.PlatformSDKCS.ImvsSdkDefine.IMVS_MODULE_BASIC_INFO_LIST(); ;
            try
            {
                //根据模块类型，获取模块（数据中心模块type=4）信息列表
                stModuleBasicInfoList = VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mGlobalModuleManager.GetModuleListByType(4).Value;
            }
            catch (VM.PlatformSDKCS.VmException) //若没有找到模块则不报错
            {
                DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_DataQueueGetModuleListERR"), MessageIcons.Error);
                // Returns null rather than an empty list; the callers in this class test for null
                // before iterating.
                return null;
            }

            if (stModuleBasicInfoList.nNum != 0)
            {
                for (int i = 0; i < stModuleBasicInfoList.nNum; i++)
                {
                    EnumEntry item = new EnumEntry();
                    // Example: nModuleID 12003 becomes 3 for the label, while an ID of 3 stays 3.
                    uint moduleID = stModuleBasicInfoList.astModuleInfo[i].nModuleID >= ModuleNodeIDBaseBefore ? stModuleBasicInfoList.astModuleInfo[i].nModuleID - ModuleNodeIDBaseBefore : stModuleBasicInfoList.astModuleInfo[i].nModuleID; //兼容之前的...
                    item.DisplayNameA = "%" + moduleID + " " + StringUtil.UTF8GetString(stModuleBasicInfoList.astModuleInfo[i].strDisplayName) + "%";
                    item.DescriptionA = "%" + moduleID + " " + StringUtil.UTF8GetString(stModuleBasicInfoList.astModuleInfo[i].strDisplayName) + "%";
                    // ValueA keeps the unshifted ID so that it matches the dictionary keys and the
                    // ID written into Value.
                    item.ValueA = (int)(stModuleBasicInfoList.astModuleInfo[i].nModuleID);
                    RetList.Add(item);

                    // Dictionary.Add throws on a repeated key, so the module IDs in the list must
                    // be distinct.
                    NodeID4DisplayName.Add((int)(stModuleBasicInfoList.astModuleInfo[i].nModuleID), StringUtil.UTF8GetString(stModuleBasicInfoList.astModuleInfo[i].strDisplayName));
                    NodeID4ModuleName.Add((int)(stModuleBasicInfoList.astModuleInfo[i].nModuleID), StringUtil.UTF8GetString(stModuleBasicInfoList.astModuleInfo[i].strModuleName));
                }
            }

            // The -1 placeholder is added only when at least one module exists, so an empty module
            // list gives an empty enumeration with no prompt entry.
            if (RetList.Count > 0)//添加
            {
                EnumEntry item = new EnumEntry();
                item.DisplayNameA = strChoice;//"请选择"
                item.DescriptionA = strChoice;//"请选择"
                item.ValueA = -1;
                RetList.Insert(0, item);
            }

            return RetList;
        }

        private IList GetAllQueues(int moduNodeID)
        {
            IList RetList = new ObservableCollection<object>();

            // A negative ID, such as the -1 placeholder, or an ID not in the current module
            // dictionary yields an empty list without calling the server.
            if (moduNodeID < 0 || dictNodeID4ModuleName == null || !dictNodeID4ModuleName.ContainsKey(moduNodeID))
                return RetList;

            IntPtr pBufferInput = IntPtr.Zero;
            // A positive return means the buffer holds an IMVS_DATAQUEUE_LIST; any other result
            // leaves the list empty.
            int nRet = ServerSDKManager.serverSDKManager.mModuleManager.GetBinaryData((uint)moduNodeID, "DataQueueList", out pBufferInput, 3000);

            if (nRet > 0)
            {
                IMVS_DATAQUEUE_LIST stDataQueueList = Marshal.PtrToStructure<IMVS_DATAQUEUE_LIST>(pBufferInput);

                for (int i = 0; i < stDataQueueList.nCount; i++)
                {
                    IMVS_DATAQUEUE stDataQueueInfo = stDataQueueList.stDataQueue[i];
                    EnumEntry item = new EnumEntry();
                    item.DisplayNameA = "%" + StringUtil.UTF8GetString(stDataQueueInfo.chszQueueName) + "%";
                    item.DescriptionA = "%" + StringUtil.UTF8GetString(stDataQueueInfo.chszQueueName) + "%";
                    // The queue's data type is kept in ReservedProperty so that a menu can filter
                    // queues by it.
                    item.ReservedProperty = stDataQueueInfo.chszDataType;//menu filter property
                    // Queues are numbered from 1 in server order, leaving 0 for the placeholder
                    // inserted below; for example, three queues get 1, 2 and 3.
                    item.ValueA = i + 1;
                    RetList.Add(item);
                }
            }

            // The buffer is freed whenever one was returned, including when nRet was not positive.
            if (pBufferInput != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pBufferInput);//释放内存
            }

            if (RetList.Count > 0)//添加
            {
                EnumEntry item = new EnumEntry();
                item.DisplayNameA = strChoice;//"请选择"
                item.DescriptionA = strChoice;//"请选择"
                item.ValueA = 0;//0
                RetList.Insert(0, item);
            }

            return RetList;
        }

        bool flagFirstQueue = true;
        private void SelectedChangedCmdExecute()
        {
            // Nothing is written while disconnected, and OldValue is left unchanged, so the
            // difference is still seen the next time the command runs.
            if (IsUnConnect()) return;

            string value = Value;
            // OldValue holds the last value read from or written to the module; comparing against
            // it avoids rewriting an unchanged selection.
            if (OldValue != value)
            {           
                // The return code is not checked, so OldValue is updated and OnSelectedChanged is
                // raised even if the write fails.
                SetParamUnit();//带参设置  
                OldValue = value;
                if (OnSelectedChanged != null)
                {
                    EventArgs e = new EventArgs();
                    OnSelectedChanged(this, e);
                }
            }
        }

        //修改value值
        private String CurValue2Value()
        {
            string strValue = string.Empty;
            IList enumEntrys = EnumEntrysA;
            if (enumEntrys != null)
            {
                for (int i = 0; i < enumEntrys.Count; i++)
                {
                    var item = enumEntrys[i] as EnumEntry;
                    // The -1 placeholder is skipped, and an ID missing from the dictionary gives
                    // an empty string; for example, CurValueA 5 with module name Foo yields
                    // "5+Foo".
                    if (item.ValueA > -1 && item.ValueA == CurValueA && dictNodeID4ModuleName.ContainsKey(item.ValueA))
                    {
                        strValue = item.ValueA + "+" + dictNodeID4ModuleName[item.ValueA];
                        break;
                    }
                }
            }
            return strValue;
        }

        //修改value值
        private int Value2CurValue(string value)
        {
            int nRet = 0;
            IList enumEntrys = EnumEntrysA;
            // Null or blank input gives 0, which Value maps back to an empty string unless a
            // module with ID 0 exists.
            if (enumEntrys != null && !string.IsNullOrWhiteSpace(value))
            {
                // Example: "5+Foo" gives "5", which converts to 5.
                string temp = value.Substring(0, value.LastIndexOf('+'));
                nRet = Convert.ToInt32(temp);
            }
            return nRet;
        }

        /// <summary>
        /// 从VM设置参数
        /// </summary>
        public override int SetParamUnit()
        {
            // Value is rebuilt from a fresh module list, so the ID and name sent are current.
            string value = Value;
            return base.SetParamUnitByZmq(value);
        }
        public override int GetParamUnit()
        {
            // The item is marked initialised up front; only an exception outside the inner try
            // sets it back to NeedInit.
            MyItemState = ItemState.Initioned;
            string v = string.Empty;
            VM.Core.VmModule vmModule = GetVmModule();

            try
            {
                if (vmModule != null)
                {
                    v = vmModule.Params[Name];
                }
                string vPrev = v;

                string vCur = Value;                
                try
                {
                    // When the module's stored string differs, both OldValue and Value take it, so
                    // the next selection command will not resend it; the Value setter keeps only
                    // the ID part.
                    if (vCur != vPrev)
                    {
                        OldValue = vPrev;
                        Value = vPrev;
                    }                       
                }
                catch (Exception ex)
                {
                    // Errors while applying the value are shown and logged, but the method still
                    // returns 0 and leaves the item initialised.
                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_ParamGet") + ex.Message, MessageIcons.Error);
                    LogHelper.Error("获取失败！！！！！名称：" + Name + " des:" + Description + "  获取值:" + v + "");
                }
                return 0;
            }
            catch (Exception ex)
            {
                // A failure while reading the module parameter returns -1 and marks the item to be
                // initialised again.
                MyItemState = ItemState.NeedInit;
                return -1;
            }
        }
    }
    /// <summary>
    /// 枚举项(全局)
    /// </summary>
    public class EnumerationG : NameValueItem
    {
        IList EnumEntrys;
        private string CurValue;
        public String CurValueA
        {
            get
            {
                return CurValue;
            }
            set
            {
                if (value != null)
                {
                    // Everything from the first '[' is dropped when that character is not at the
                    // start, so "Mode[2]" is stored as "Mode" while "[2]" is kept whole; null
                    // passes through unchanged.
                    int nPlace = value.IndexOf('[', 0);
                    if (nPlace > 0)
                    {
                        value = value.Remove(nPlace);
                    }
                }
                if (CurValue != value)
                {
                    CurValue = value;
                    OnPropertyChanged("CurValueA");
                }
            }
        }
        /// <summary>
        /// 枚举项列表
        /// </summary>
        public IList EnumEntrysA
        {
            get
            {
                return EnumEntrys;
            }
            set
            {
                if (EnumEntrys != value)
                {
                    // Assigning a different list clears the selection directly, without a
                    // CurValueA notification; the EnumEntrysA change is raised even when the same
                    // list is assigned again.
                    CurValue = null;
                    EnumEntrys = value;
                }
                OnPropertyChanged("EnumEntrysA");
            }
        }
        /// <summary>
        /// 是否需要初始化标志
        /// </summary>
        public override bool NeedInit
        {
            get
            {
                // Always false, and the get and set overrides below do nothing and return 0, so
                // this item exchanges no values with a module.
                return false;
            }
        }
        /// <summary>
        /// 获取参数
        /// </summary>
        /// <returns></returns>
        public override int GetParamUnit()
        {
            return 0;
        }
        /// <summary>
        /// 设置参数
        /// </summary>
        /// <returns></returns>
        public override int SetParamUnit()
        {
            return 0;
        }
    }

    /// <summary>
    /// 枚举项:光源
    /// </summary>
    public class EnumerationLight : NameValueItem
    {
        public int DefaultValue;

        #region 需要修改

        public override void OnInniterBusinessFinish()
        {
            // Registers GetLight and DeleteLight with the camera function registry so that outside
            // callers can refresh this item; each name is unregistered before it is registered
            // again.
            FunctionCameraManager.UnRegister("GetLight");
            FunctionCameraManager.Register("GetLight", GetLight);

            FunctionCameraManager.UnRegister("DeleteLight");
            FunctionCameraManager.Register("DeleteLight", DeleteLight);
        }

        public override string DisplayType
        {
            get
            {
                return "EnumerationLight";
            }
            // The setter ignores assignments, so the display type stays fixed.
            set
            {

            }
        }

        public void GetLight()
        {
            // Raising both notifications makes bindings re-read EnumEntrysA, which queries the
            // device list again, and CurValueA, which re-reads the stored index from the module's
            // UserData.
            OnPropertyChanged("EnumEntrysA");
            OnPropertyChanged("CurValueA");
        }

        public void DeleteLight()
        {
            // Re-syncs the selection from the module parameter, so a device that no longer matches
            // any entry falls back to the placeholder.
            GetParamUnit();
        }
        #endregion
        public int DefaultValueA
        {
            get
            {
                return DefaultValue;
            }
            set
            {
                DefaultValue = value;
            }
        }
        /// <summary>
        /// Position of the selected entry in EnumEntrysA, where 0 is the placeholder.
        /// </summary>
        public int CurValue;
        public virtual int CurValueA
        {
            get
            {
                try
                {
                    // The selection is kept per item in the module's UserData under NameA plus
                    // "CurVal"; a missing key or any lookup or parse failure is ignored and the
                    // cached CurValue is returned.
                    byte[] curval = (this.GetVmModule()).UserData[NameA + "CurVal"];
                    if (curval != null)
                    {
                        CurValue = Convert.ToInt32(VM.PlatformSDKCS.StringUtil.UTF8GetString(curval));
                    }
                }
                catch (Exception e)
                {

                }
                return CurValue;
            }
            set
            {
                if (CurValue != value)
                {
                    CurValue = value;
                    try
                    {
                        // The new index is written to the owning module's UserData as a
                        // zero-padded UTF-8 string; failures are swallowed, so the in-memory value
                        // and the change notification still apply.
                        if (((this.GetTopBaseNode()) as AlgorithmTabRoot).Owner as VM.Core.VmModule != null)
                            (((this.GetTopBaseNode()) as AlgorithmTabRoot).Owner as VM.Core.VmModule)
                            .UserData[NameA + "CurVal"] = VM.PlatformSDKCS.StringUtil.UTF8GetBytesPadZero(CurValue.ToString());
                    }
                    catch (Exception e)
                    {

                    }
                    OnPropertyChanged("CurValueA");
                }
            }
        }

        public string DeviceType;
        /// <summary>
        /// Device type codes accepted when DeviceType is "Light" (Lights) or "IO" (IOs); any other
        /// DeviceType accepts every device.
        /// </summary>
        private IList Lights = new int[] { 1, 2, 4, 3, 7 };
        private IList IOs = new int[] { 2, 5, 3, 6, 7 };

        private DelegateCommand _SelectedChangedCommand = null;
        private DelegateCommand _ClickCommand = null;
        private IList EnumEntrys;
        /// <summary>
        /// 枚举项列表
        /// </summary>
        public IList EnumEntrysA
        {
            get
            {
                // Each read rebuilds the list from the server, so the entries, and the indices
                // into them, can change between reads.
                EnumEntrys = GetAllConnectedLightSourceDevices();
                return EnumEntrys;
            }
            set
            {
                if (EnumEntrys != value)
                {
                    EnumEntrys = value;
                    OnPropertyChanged("EnumEntrysA");
                }
            }
        }
        public override string Value
        {
            get
            {
                if (EnumEntrysA != null && CurValueA < EnumEntrysA.Count)
                {
                    // The selected entry's ReservedProperty string is the value sent to the
                    // module: "nIndex#moduleId#deviceType#guid" for a device, or "-1" for the
                    // placeholder; null is returned when there is no list or the index lies beyond
                    // it.
                    return (EnumEntrysA[CurValue] as EnumEntry).ReservedProperty.ToString();
                }
                return null;
            }
        }
        /// <summary>
        /// CommandBinding SelectedChangedCommand
        /// </summary>
        public ICommand SelectedChangedCommand
        {
            get
            {
                if (_SelectedChangedCommand == null)
                    _SelectedChangedCommand = new DelegateCommand(SelectedChangedCmdExecute);
                return _SelectedChangedCommand;
            }
        }
        public ICommand ClickCommand
        {
            get
            {
                if (_ClickCommand == null)
                    _ClickCommand = new DelegateCommand(ClickCmdExecute);
                return _ClickCommand;
            }
        }
        /// <summary>
        /// 设置枚举项列表（EnumEntry）
        /// </summary>
        /// <returns></returns>
        private IList GetAllConnectedLightSourceDevices()
        {
            VM.PlatformSDKCS.ImvsSdkDefine.IMVS_MODULE_BASIC_INFO_LIST stModuleBasicInfoList = new VM.PlatformSDKCS.ImvsSdkDefine.IMVS_MODULE_BASIC_INFO_LIST(); ;
            try
            {
                //根据模块类型，获取模块（光源模块type=7）信息列表
                stModuleBasicInfoList = VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mGlobalModuleManager.GetModuleListByType(7).Value;
            }
            catch (VM.PlatformSDKCS.VmException ex)
            {
                DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_GetGlobalLightListERR"), MessageIcons.Error);
                // Returns null when the module list cannot be fetched, and an empty list when the
                // server reports no such module.
                return null;
            }

            IList RetList = new List<object>();

            if (stModuleBasicInfoList.nNum != 0)//光源初始化成功了，进行参数获取
            {
                // Only the first module in the returned list is used as the source of devices.
                uint moduleId = (uint)stModuleBasicInfoList.astModuleInfo[0].nModuleID;

                //获取设备列表节点
                IntPtr pBufferInput = IntPtr.Zero;
                try
                {
                    // A positive return means the buffer holds an IMVS_LIGHT_DEVICE_LIST;
                    // otherwise the list stays empty.
                    int nRet = VM.PlatformSDKCS.ServerSDKManager.serverSDKManager.mModuleManager.GetBinaryData(moduleId, "LightDeviceList", out pBufferInput, 3000);
                    if (nRet > 0)
                    {
                        IMVS_LIGHT_DEVICE_LIST imvsLightDeviceList = Marshal.PtrToStructure<IMVS_LIGHT_DEVICE_LIST>(pBufferInput);
                        int arrayLength = 0;
                        for (int i = 0; i < imvsLightDeviceList.nCount; i++)
                        {
                            int deviceType = imvsLightDeviceList.stLightDevice[i].nDeviceType;
                            // Example: with DeviceType "Light" and devices of types 1, 5 and 2,
                            // type 5 is skipped and the other two get ValueA 1 and 2.
                            if ((DeviceType == "Light" && !Lights.Contains(deviceType)) || (DeviceType == "IO" && !IOs.Contains(deviceType)))
                            {
                                continue;
                            }
                            EnumEntry enumEntryTemp = new EnumEntry();
                            enumEntryTemp.DisplayNameA = StringUtil.UTF8GetString(imvsLightDeviceList.stLightDevice[i].chszDeviceName);
                            // ValueA counts only the kept devices, so once the placeholder is
                            // inserted at index 0, each entry's ValueA equals its index; Value
                            // relies on this when it indexes by CurValue.
                            enumEntryTemp.ValueA = arrayLength + 1;
                            enumEntryTemp.ReservedProperty = imvsLightDeviceList.stLightDevice[i].nIndex.ToString() + "#" + moduleId + "#" + deviceType + "#" + imvsLightDeviceList.stLightDevice[i].chszDeviceGuid;
                            RetList.Add(enumEntryTemp);
                            arrayLength += 1;


                        }
                        if (RetList.Count > 0)//添加
                        {
                            string id = AppLocalizationService.GetLang("Lang_PlzChoose");
                            // ReservedProperty -1 makes Value read "-1" for the placeholder, the
                            // same value SetParamUnit sends when nothing is selected.
                            EnumEntry item = new EnumEntry { DisplayNameA = id, DescriptionA = id, ValueA = 0, ReservedProperty = -1 };
                            RetList.Insert(0, item);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    if (pBufferInput != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(pBufferInput);//释放内存
                        pBufferInput = IntPtr.Zero;
                    }
                }
            }
            return RetList; ;
        }

        /// <summary>
        /// 从VM设置参数
        /// </summary>
        public override int SetParamUnit()
        {
            string value = Value;
            if (string.IsNullOrEmpty(value))
            {
                value = "-1";//这是光源这个specific情况
            }
            return base.SetParamUnitByZmq(value);
        }

        /// <summary>
        /// 从VM获取参数
        /// </summary>
        public override int GetParamUnit()
        {
            MyItemState = ItemState.Initioned;
            string v = string.Empty;
            VM.Core.VmModule vmModule = GetVmModule();
            try
            {
                if (vmModule != null)
                    v = vmModule.Params[Name];
                var vPrev = v;
                var vCur = Value;
                // OldValue takes the module value even when it already matches the current
                // selection.
                OldValue = vPrev;
                try
                {
                    if (vCur != vPrev)
                    {
                        bool huntBool = false;
                        foreach (var item in EnumEntrysA)
                        {
                            var tempItem = item as EnumEntry;
                            if (tempItem != null)
                            {
                                // The stored string is compared with each entry's ReservedProperty
                                // text; for example, a stored "-1" matches the placeholder and
                                // selects 0.
                                if (tempItem.ReservedProperty.ToString() == vPrev)
                                {
                                    CurValueA = tempItem.ValueA;
                                    huntBool = true;
                                    break;
                                }
                            }
                        }
                        if (!huntBool)
                        {
                            // A stored value that matches no current device falls back to the
                            // placeholder.
                            CurValueA = 0;
                        }

                    }

                }
                catch (Exception ex)
                {
                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_ParamGet") + ex.Message, MessageIcons.Error);
                    LogHelper.Error("获取失败！！！！！名称：" + Name + " des:" + Description + "  获取值:" + v + "");
                }
                return 0;
            }
            catch (Exception ex)
            {
                MyItemState = ItemState.NeedInit;
                return -1;
            }
        }

        /// <summary>
        /// 枚举项选择改变命令
        /// </summary>
        public void SelectedChangedCmdExecute()
        {
            if (IsUnConnect()) return;
            string v = Value;
            if (OldValue != v)
            {
                int ret = SetParamUnit();
                // OldValue is updated only after a successful write, so a failed write is
                // attempted again on the next selection command.
                if (ret == 0)
                {
                    OldValue = v;
                    // Only a "Light" item whose owning module is not named ImageAcquisitionModule
                    // triggers the root refresh after a successful change.
                    if ((DeviceType == "Light") && (GetTopBaseNode() as AlgorithmTabRoot) != null && ((GetTopBaseNode() as AlgorithmTabRoot).Owner as VM.Core.VmModule)?.StrModuleName != "ImageAcquisitionModule")
                    {
                        (GetTopBaseNode() as AlgorithmTabRoot).GetItemsValueUnit();////刷新所有idle状态的item父窗体                        
                    }
                }
            }
        }

        /// <summary>
        /// 按钮点击命令
        /// </summary>
        public void ClickCmdExecute()
        {
            OpenGlobalLight();
        }

        /// <summary>
        /// Runs the registered "GlobalLightSet" function; any exception is logged and reported as
        /// false instead of propagating.
        /// </summary>
        public virtual bool OpenGlobalLight()
        {
            try
            {
                FunctionManager.Execute("GlobalLightSet");
                return true;
            }
            catch (Exception ex)
            {
                Apps.Log.LogHelper.Error("function GlobalCameraSet execute error:" + ex.ToString());
                return false;
            }
        }
    }

    public class EnumerationSendEvent : NameValueItem
    {
        public int CurValue;

        private DelegateCommand _SelectedChangedCommand = null;

        IList EnumEntrys = null;
        const int ModuleId = 0;
        IList eventParamsList;
        public override string DisplayType
        {
            get
            {
                return "EnumerationSendEvent";
            }
        }
        public int CurValueA
        {
            get
            {
                return CurValue;
            }
            set
            {
                if (CurValue != value)
                {
                    CurValue = value;
                    OnPropertyChanged("CurValueA");
                }
            }
        }

        /// <summary>
        /// Value is the selected event number in decimal text.
        /// </summary>
        public override string Value
        {
            get
            {
                return CurValue.ToString();
            }
            set
            {
                // int.Parse throws on a null or non-numeric string, so callers must supply a
                // decimal number.
                CurValueA = int.Parse(value);
            }
        }

        /// <summary>
        /// 枚举项列表
        /// </summary>
        public IList EnumEntrysA
        {
            get
            {
                // Fetched again from CommunicationMgrHelper on every read.
                EnumEntrys = CommunicationMgrHelper.GetAllSendEvents();
                return EnumEntrys;
            }
            set
            {
                if (EnumEntrys != value)
                {
                    EnumEntrys = value;
                    OnPropertyChanged("EnumEntrysA");
                }
            }
        }

        public IList EventParamsList
        {
            get
            {
                // Parameters are fetched for the currently selected event number on each read.
                eventParamsList = CommunicationMgrHelper.GetAllSendEventParams(CurValueA);
                return eventParamsList;
            }
        }

        /// <summary>
        ///事件 被 选择就 执行
        /// </summary>
        public event SelectedChangedHandler OnSelectedChanged;//ITEM切换 就 执行
        public delegate void SelectedChangedHandler(object sender, EventArgs e);

        /// <summary>
        /// CommandBinding SelectedChangedCommand
        /// </summary>
        public ICommand SelectedChangedCommand
        {
            get
            {
                if (_SelectedChangedCommand == null)
                    _SelectedChangedCommand = new DelegateCommand(SelectedChangedCmdExecute);
                return _SelectedChangedCommand;
            }
        }

        public void SelectedChangedCmdExecute()
        {
            if (IsUnConnect()) return;
            if (OldValue != Value)
            {
                int ret = SetParamUnit();
                // OldValue advances only on a successful write, but OnSelectedChanged is raised
                // for every detected change, including a failed one.
                if (ret == 0)
                    OldValue = Value;
                if (OnSelectedChanged != null)
                {
                    EventArgs e = new EventArgs();
                    OnSelectedChanged(this, e);
                }
            }
            if (CurValueA <= 0) return;
            VM.Core.VmModule vmModule = GetVmModule();
            if (vmModule == null) return;
        }

        /// <summary>
        /// 从VM设置参数
        /// </summary>
        public override int SetParamUnit()
        {
            return base.SetParamUnit();
        }

        /// <summary>
        /// 从VM获取参数
        /// </summary>
        public override int GetParamUnit()
        {
            return base.GetParamUnit();
        }
    }

    public class ExternPanal : NameValueItem
    {
        public string ExternPanalFullName;
        /// <summary>
        /// NaN is the default height; when bound to a WPF Height, NaN means the element sizes to
        /// its content.
        /// </summary>
        public double PanalHeight = double.NaN;
        public override Dorderix.Xml.BaseNode Init(XmlNode node)
        {
            // ExternPanalFullName is checked only after base.Init, so a value set during base
            // initialisation is used.
            base.Init(node);
            if (!string.IsNullOrEmpty(ExternPanalFullName))
            {
                try
                {
                    if (Application.Current != null)
                    {
                        // Dispatcher.Invoke runs the creation synchronously on the UI thread, so
                        // the panel exists when Init returns; without an Application.Current
                        // nothing is created.
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            CurValueA = ActivatorWrap.CreateInstance(ExternPanalFullName);
                            // A created object that implements IParentNode is linked back to this
                            // item as its parent.
                            if (CurValueA is Dorderix.Xml.IParentNode)
                                (CurValueA as Dorderix.Xml.IParentNode).SetParentNode(this);
                        });
                    }
                }
                catch
                {
                    // Any failure is replaced by a new exception that carries the localized item
                    // name and message; the original exception is not kept.
                    throw new Exception(AppLocalizationService.GetLang(Name) + AppLocalizationService.GetLang("目标生成失败") + " !");
                }
            }
            return this;
        }

        private object CurValue;
        public object CurValueA
        {
            get
            {
                return CurValue;
            }
            set
            {
                CurValue = value;
                OnPropertyChanged("CurValueA");
            }
        }

        public double PanalHeightA
        {
            get
            {
                return PanalHeight;
            }
            set
            {
                PanalHeight = value;
                OnPropertyChanged("PanalHeightA");
            }
        }
        /// <summary>
        /// 从VM获取参数
        /// </summary>
        public override int GetParamUnit()
        {

            return 0;
        }
        /// <summary>
        /// 从VM设置参数
        /// </summary>
        public override int SetParamUnit()
        {
            return 0;
        }
    }

    public class ExternPanalF : NameValueItem
    {
        public string ExternPanalFullName;
        private object CurValue;
        public double PanalHeight = double.NaN;

        /// <summary>
        /// Uses the same display type string as ExternPanal.
        /// </summary>
        public override string DisplayType
        {
            get
            {
                return "ExternPanal";
            }
        }

        public object CurValueA
        {
            get
            {
                // The object is created lazily on the first read, on whatever thread performs that
                // read, and a creation failure is not wrapped.
                if (CurValue == null)
                {
                    CurValue = ActivatorWrap.CreateInstance(ExternPanalFullName);
                    if (CurValue is Dorderix.Xml.IParentNode)
                        (CurValue as Dorderix.Xml.IParentNode).SetParentNode(this);
                }
                return CurValue;
            }
        }

        public double PanalHeightA
        {
            get
            {
                // A zero height is replaced by NaN when read and stays NaN, so 0 is never
                // returned.
                if (PanalHeight == 0) PanalHeight = double.NaN;
                return PanalHeight;
            }
            set
            {
                if (PanalHeight != value)
                {
                    PanalHeight = value;
                    OnPropertyChanged("PanalHeightA");
                }
            }
        }

        public override void OnShownFinish()
        {
            base.OnShownFinish();
            // Clearing the cached object after display makes the next read of CurValueA create a
            // fresh instance.
            CurValue = null;
        }
        /// <summary>
        /// 从VM获取参数
        /// </summary>
        public override int GetParamUnit()
        {
            return 0;
        }
        /// <summary>
        /// 从VM设置参数
        /// </summary>
        public override int SetParamUnit()
        {
            return 0;
        }
    }

    /// <summary>
    /// Adds only a second type-name field; panel creation is inherited unchanged from ExternPanal.
    /// </summary>
    public class ExternPanalFM : ExternPanal
    {
        public string ConfigPanalFullName;
    }
}
