/*
 * Backs a parameter-tree node whose value is a chosen communication device, stored as the device
 * id in CurValue, where 0 means none. The device list comes from CommunicationMgrHelper,
 * optionally filtered by the semicolon list in CommunicationType, and is fetched again on every
 * read of EnumEntrysA. The parameter text exchanged with the module is a pipe address
 * "nodeId+moduleName#deviceId#TYPE", which GetPipeAddress builds and AnalyzePipeAddress parses
 * back through its second '#' field. Choosing a device writes that text through SetParamUnit on a
 * background task and derives ProtocolType, which groups TCP, UDP and serial devices as Basic.
 */
using Apps.Data;
using Apps.Data.Common;
using Apps.Localization;
using Apps.Log;
using Apps.UIHelper;
using GateWayServer;
using Dorderix.Util;
using log4net;
using Mvvm.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using VM.Controls;
using VM.Core;
using VM.PlatformSDKCS;
using static GateWayServer.GatewaySdkDefine;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// 枚举类型的参数树节点
    /// </summary>
    public class EnumerationCommunication : NameValueItem
    {
        #region 常量
        public const string COMM_TYPE_NONE = "None";
        public const string COMM_TYPE_TCPCLIENT = "TCPClient";
        public const string COMM_TYPE_TCPSERVER = "TCPServer";
        public const string COMM_TYPE_UDP = "UDP";
        public const string COMM_TYPE_SERIAL = "Serial";
        public const string COMM_TYPE_BASIC = "Basic";
        public const string COMM_TYPE_IO = "IO";
        public const string COMM_TYPE_PLC = "PLC";
        public const string COMM_TYPE_MODBUS = "Modbus";
        public const string COMM_TYPE_EIP = "Eip";
        #endregion

        #region 属性
        #region 公有属性
        /// <summary>
        /// 设备类型
        /// </summary>
        public string deviceType = COMM_TYPE_NONE;

        public delegate void SelectedChangedHandler(object sender, EventArgs e);  // 声明代理

        /// <summary>
        /// Raised from the background selection task only when the written value changed and the
        /// protocol is Modbus, PLC, EIP or Basic.
        /// </summary>
        public event SelectedChangedHandler OnSelectedChanged; //声明委托事件

        /// <summary>
        /// These three properties are copied from CommunicationMgrHelper's static properties after
        /// each device query, so they describe the first module of the latest query; GetPipeAddress
        /// uses ModuNodeID and ModuName.
        /// </summary>
        public int ModuNodeID { get; set; }

        public string ModuDisplayName { get; set; }

        public string ModuName { get; set; }

        /// <summary>
        /// 默认值
        /// </summary>
        public int DefaultValue;

        /// <summary>
        /// 当前通信序号
        /// </summary>
        public int CurValue;

        /// <summary>
        /// 枚举输入类型
        /// </summary>
        private IList EnumEntrys;

        /// <summary>
        /// 浏览器字段：通信类型
        /// </summary>
        public String CommunicationType = "All";

        /// <summary>
        /// 默认值
        /// </summary>
        public int DefaultValueA
        {
            get { return DefaultValue; }
            set
            {
                DefaultValue = value;
            }
        }

        /// <summary>
        /// 当前值
        /// </summary>
        public int CurValueA
        {
            get { return CurValue; }

            set
            {
                if (CurValue == value)
                {
                    return;
                }
                CurValue = value;
                OnPropertyChanged("CurValueA");
            }
        }

        /// <summary>
        /// 通信协议类型
        /// </summary>
        public string ProtocolType;

        /// <summary>
        /// 通信协议类型
        /// </summary>
        public string ProtocolTypeA
        {
            get
            {
                return ProtocolType;
            }
            set
            {
                if (ProtocolType != value)
                {
                    ProtocolType = value;
                    OnPropertyChanged("ProtocolTypeA");
                }
            }
        }

        public CommunicationType DeviceType
        {
            get
            {
                return (CommunicationType)Enum.Parse(typeof(CommunicationType), deviceType);
            }
        }

        public IList EnumEntrysA
        {
            get
            {
                // Each read queries the SDK again and replaces EnumEntrys and the Modu*
                // properties, so a list stored through the setter is overwritten by the next read.
                EnumEntrys = GetAllCommunicationDevices();
                return EnumEntrys;
            }
            set
            {
                if (EnumEntrys == value)
                    return;
                EnumEntrys = value;
            }
        }
        /// <summary>
        /// 当前选中的事件、地址
        /// </summary>
        public int NumA = -1, NumB = -1;

        /// <summary>
        /// 删除
        /// </summary>
        public bool isDelete = false;

        /// <summary>
        /// 地址列表
        /// </summary>
        private IList addressList;

        public IList AddressList
        {
            get
            {
                // Queries the addresses of the current device on every read; with no device
                // selected this sends index 0.
                addressList = CommunicationMgrHelper.GetAllAddresses(CurValue);
                return addressList;
            }
        }
        /// <summary>
        /// Maps a device type to the text stored in deviceType and in the third part of the pipe
        /// address. A type missing here throws KeyNotFoundException in SetProtocolType or
        /// GetPipeAddress.
        /// </summary>
        private Dictionary<MODULE_DEVICE_TYPE, string> TypeDict = new Dictionary<MODULE_DEVICE_TYPE, string>
        {
            { MODULE_DEVICE_TYPE.gw_mdt_tcpclient,COMM_TYPE_TCPCLIENT },
            { MODULE_DEVICE_TYPE.gw_mdt_tcpserver,COMM_TYPE_TCPSERVER },
            { MODULE_DEVICE_TYPE.gw_mdt_udp,COMM_TYPE_UDP },
            { MODULE_DEVICE_TYPE.gw_mdt_serial,COMM_TYPE_SERIAL },
            { MODULE_DEVICE_TYPE.gw_mdt_plc,COMM_TYPE_PLC },
            { MODULE_DEVICE_TYPE.gw_mdt_modbus,COMM_TYPE_MODBUS },
            { MODULE_DEVICE_TYPE.gw_mdt_eip,COMM_TYPE_PLC }
        };

        public override string Value
        {
            get
            {
                // With node 5, module Comm and device 12 of type tcpclient, this returns
                // "5+Comm#12#TCPClient". It returns an empty string when nothing matches,
                // including when CurValue is 0.
                return GetPipeAddress();
            }
            set
            {
                // CurValueA must be set before SetProtocolType runs, because SetProtocolType looks
                // up the new id.
                CurValueA = AnalyzePipeAddress(value);
                SetProtocolType();
            }
        }

        public override void OnInniterBusinessFinish()
        {
            // Registers GetComm with FunctionCameraManager under the key "GetComm".
            FunctionCameraManager.Register("GetComm", GetComm);
        }

        #endregion

        #endregion

        #region 参数读写
        #region 参数
        /// <summary>
        /// 获取抓拍单元的参数
        /// </summary>
        public override int GetParamUnit()
        {
            // The state is set to Succeed up front and changed only when the outer catch runs.
            MyItemState = ItemState.Succeed;
            string refStrValue = String.Empty;
            VmModule vmModule = GetVmModule();
            try
            {
                if (vmModule != null)
                    refStrValue = vmModule.Params[Name];
                string strValue = refStrValue;
                string localValue = Value;
                try
                {
                    // Value is reassigned only when the module's text differs from the current
                    // pipe address, and the module's text is kept in OldValue so that
                    // SelectedChangedCmdExecute can tell whether a later selection needs writing.
                    if (localValue != strValue)
                    {
                        OldValue = strValue;
                        Value = strValue;
                    }
                }
                catch (Exception e)
                {

                    // A failure while applying the value is reported and logged, but the method
                    // still returns 0.
                    string lang = AppLocalizationService.GetLang("Lang_ParamGet");
                    DorderixMessageBox.Show(lang + e.Message, MessageIcons.Error, false);
                    LogHelper.Error("获取失败！！！！！名称：" + Name + " des:" + Description + "  获取值:" + refStrValue);
                }
                return 0;
            }
            catch
            {
                // Only failures outside that inner block, such as reading Params, mark the node as
                // failed and return -1.
                MyItemState = ItemState.Faile;
                return -1;
            }
        }

        /// <summary>
        /// 设置抓拍单元的参数
        /// </summary>
        public override int SetParamUnit()
        {
            // Writes the current pipe address, which is empty when no device is selected.
            var typeValue = Value;
            return SetParamUnitByZmq(typeValue);
        }
        #endregion
        #endregion

        #region 命令
        /// <summary>
        /// 选中事件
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
        private DelegateCommand _SelectedChangedCommand = null;
        public void SelectedChangedCmdExecute()
        {
            // Nothing is done while IsUnConnect reports true.
            if (IsUnConnect()) return;

            // An id above the largest listed id, or below zero, resets the selection to 0 without
            // writing the parameter.
            if (CurValueA > GetMaxID() || CurValueA < 0)
            {
                CurValueA = 0;
                //下拉列表与所绑定的数据源取同一个IList，故需重新绑定，否则不能及时更新
                EnumEntrys = GetAllCommunicationDevices();
                OnPropertyChanged("EnumEntrysA");
            }
            else
                TaskAsyncHelper.RunAsync((() =>
                {
                    SetProtocolType();//为了刷新界面的Visibility属性
                    string strValue = Value;
                    // Writes only when the address differs from OldValue, and OldValue is advanced
                    // only when SetParamUnit returns 0, so a failed write is retried on the next
                    // selection.
                    if (OldValue != strValue)
                    {
                        int nRet = SetParamUnit();
                        if (nRet == 0)
                            OldValue = strValue;
                        // Raises OnSelectedChanged for Modbus, PLC or EIP protocols, and in the
                        // next check for Basic; ?.Invoke skips the call when there are no
                        // subscribers.
                        if (OnSelectedChanged != null && (ProtocolType == COMM_TYPE_MODBUS || ProtocolType == COMM_TYPE_PLC) || ProtocolType == COMM_TYPE_EIP)
                        {
                            EventArgs eventArgs = new EventArgs();
                            OnSelectedChanged?.Invoke(this, eventArgs);
                        }
                        if (OnSelectedChanged != null && ProtocolType == COMM_TYPE_BASIC)
                        {
                            EventArgs eventArgs = new EventArgs();
                            OnSelectedChanged?.Invoke(this, eventArgs);
                        }
                    }
                    // When a device is selected in an AlgorithmTabRoot tree whose module is named
                    // ReadDatasModule, the first visible output gets its TypeName set to "string".
                    if (CurValueA > 0)
                    {
                        var root = GetTopBaseNode() as AlgorithmTabRoot;
                        if (root == null)
                            return;
                        VmModule vmModule = GetVmModule();
                        if (vmModule == null)
                            return;
                        if (vmModule.StrModuleName != "ReadDatasModule")
                            return;
                        VmIOCollection outputs = vmModule.Outputs;
                        if (outputs != null)
                        {
                            VmIO vmIO = outputs.FirstOrDefault(p => p != null && p.CustomVisibleA);
                            if (vmIO != null)
                            {
                                vmIO.TypeName = "string";
                            }
                        }
                    }
                }), null);
        }
        #endregion

        #region 方法
        private void GetComm()
        {
            // Re-queries the devices, falls back to selection 0 if the current id is no longer
            // listed, notifies the drop-down, and then reloads the value from the module. The
            // foreach reads EnumEntrysA, which queries the SDK once more.
            int curValue = CurValueA;
            bool isValueNotIn = true;
            EnumEntrys = GetAllCommunicationDevices();
            foreach (EnumEntry cameraID in EnumEntrysA)
            {
                if (cameraID.Value == curValue)
                {
                    isValueNotIn = false;
                    break;
                }
            }

            // A negative id is also reset, since GetMaxID-style range checks are not applied here.
            if (isValueNotIn || curValue < 0)
            {
                CurValueA = 0;
                SetProtocolType();
            }

            OnPropertyChanged("EnumEntrysA");
            OnPropertyChanged("CurValueA");

            // Runs last, so that the parameter read from the module can override the fallback
            // selection.
            GetParamUnit();
        }

        private IList GetAllCommunicationDevices()
        {
            IList enumEntrys;
            // Passing null for commTypes is valid only with true, because the helper returns an
            // empty list for a null filter.
            bool isAllCommType = "All" == CommunicationType;
            if (isAllCommType)
            {
                enumEntrys = CommunicationMgrHelper.GetAllCommunicationDevices(true, null);
            }
            else
            {
                var commTypes = CommunicationType.ToLower().Split(';');
                enumEntrys = CommunicationMgrHelper.GetAllCommunicationDevices(false, commTypes);
            }

            // Copied after the call so that these properties match the list just returned.
            ModuNodeID = CommunicationMgrHelper.ModuNodeID;
            ModuName = CommunicationMgrHelper.ModuName;
            ModuDisplayName = CommunicationMgrHelper.ModuDisplayName;

            return enumEntrys;
        }

        private void SetProtocolType()
        {
            // Selection 0 always means None for both deviceType and ProtocolType.
            if (CurValueA == 0)
            {
                deviceType = COMM_TYPE_NONE;
                ProtocolTypeA = COMM_TYPE_NONE;
                return;
            }
            IList enumEntrys = EnumEntrysA;
            if (enumEntrys != null)
            {
                foreach (EnumEntry item in enumEntrys)
                {
                    // The ValueA > 0 check skips the prompt entry. If no entry matches, deviceType
                    // and ProtocolType keep their previous values.
                    if ((item.ValueA > 0) && (item.ValueA == CurValueA))
                    {
                        deviceType = TypeDict[(MODULE_DEVICE_TYPE)item.ReservedProperty];

                        // TCP client, TCP server, UDP and serial devices share the Basic protocol;
                        // the other types keep their own name.
                        if (COMM_TYPE_TCPCLIENT == deviceType || COMM_TYPE_TCPSERVER == deviceType || COMM_TYPE_UDP == deviceType || COMM_TYPE_SERIAL == deviceType)
                        {
                            ProtocolTypeA = COMM_TYPE_BASIC;
                        }
                        else
                        {
                            ProtocolTypeA = deviceType;
                        }
                        break;
                    }
                }
            }
        }

        private string GetPipeAddress()
        {
            string str = string.Empty;
            IList enumEntrys = EnumEntrysA;
            if (enumEntrys != null)
            {
                foreach (EnumEntry item in enumEntrys)
                {
                    if ((item.ValueA > 0) && (item.ValueA == CurValueA))
                    {
                        // The id written into the middle part is the entry's Value, and the type
                        // text comes from this class's TypeDict.
                        str = ModuNodeID + "+" + ModuName + "#" + item.Value + "#" + TypeDict[(MODULE_DEVICE_TYPE)item.ReservedProperty];
                        break;
                    }
                }
            }
            return str;
        }

        private int AnalyzePipeAddress(string pipeAddress)
        {
            int value = 0;
            if (!string.IsNullOrWhiteSpace(pipeAddress))
            {
                string str = "-1";
                // For "5+Comm#12#TCPClient" the second '#' field is "12", giving 12. Text without
                // a '#' keeps "-1", which is then reset to 0.
                string[] strArray = pipeAddress.Split('#');
                if (strArray.Length >= 2)
                {
                    str = strArray[1];
                }
                // If the field is not a number, TryParse leaves value at 0.
                int.TryParse(str, out value);
                // An id outside 0..GetMaxID() falls back to 0, so a saved device that no longer
                // exists clears the selection.
                if (value < 0 || value > GetMaxID())
                {
                    value = 0;
                }
            }
            return value;
        }
        #region 界面切换
        /// <summary>
        /// 通信重新加载，刷新节点
        /// </summary>
        internal void RefreshDataSource(int index)
        {
            // Compares the device id with the list count, which includes the prompt entry; with
            // three devices listed, Count is 4, so an id of 4 or more is cleared. Clearing sets
            // the field directly, updates ProtocolTypeA and writes the resulting empty address.
            EnumEntrys = GetAllCommunicationDevices();
            if (CurValueA >= EnumEntrys.Count)//大于等于最大的序号
            {
                CurValue = 0;
                ProtocolTypeA = COMM_TYPE_NONE;
                SetParamUnit();
            }
            else if (CurValueA >= index)//大于等于选中的序号
            {
                CurValue = 0;
                ProtocolTypeA = COMM_TYPE_NONE;
                SetParamUnit();
            }
        }

        internal void RefreshCommunication(int index)
        {
            EnumEntrys = GetAllCommunicationDevices();
            if (CurValueA >= EnumEntrys.Count)//大于等于最大的序号
            {
                CurValue = 0;
                ProtocolTypeA = COMM_TYPE_NONE;
                SetParamUnit();
            }
            else if (CurValueA == index + 1 || CurValueA == index + 2)//输出通信选中的序号或下一个通信
            {
                CurValue = 0;
                ProtocolTypeA = COMM_TYPE_NONE;
                SetParamUnit();
            }
        }

        /// <summary>
        /// Only stores the index and the flag; nothing in this class reads them again.
        /// </summary>
        internal void GetNumA(int index, bool IsDelete)
        {
            NumA = index;
            isDelete = IsDelete;
        }

        internal void GetNumB(int index)
        {
            NumB = index;
        }

        /// <summary>
        /// 设置当前选中序号
        /// </summary>
        /// <param name="strValue"></param>
        internal void SetCurValue(string strValue)
        {
            // Sets the field directly, without a change notification and without updating the
            // protocol type.
            if (string.IsNullOrWhiteSpace(strValue))
            {
                CurValue = 0;
            }
            else
            {
                CurValue = AnalyzePipeAddress(strValue);
            }
        }

        private int GetMaxID()
        {
            // Returns the largest Value in the current list, or 0 when the list is empty. Reading
            // EnumEntrysA here queries the SDK again.
            int maxID = 0;
            List<int> IDList = (EnumEntrysA as List<EnumEntry>).Select(p => p.Value).ToList();
            if (IDList.Count > 0)
            {
                IDList.Sort();
                maxID = IDList.Last();
            }
            return maxID;
        }
        #endregion
        #endregion
    }
}
