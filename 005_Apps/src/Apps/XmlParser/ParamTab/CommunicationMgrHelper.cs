/*
 * Queries the gateway SDK for the global communication modules and turns the native buffers it
 * returns into EnumEntry lists for drop-downs: devices, send and receive events, the parameters of
 * one event, and the addresses of one device. The three list methods take the first module
 * returned by GetModuleListByType(3u), store its id, display name and name in the shared static
 * properties, and then ask that module for a binary blob. The per-event and per-address methods
 * instead query module 11000u with a key built from the index. Each blob is read either as an
 * array of fixed-size structs or as one header struct, and is freed with Marshal.FreeHGlobal in a
 * finally block. A list that ends up non-empty gets a localized prompt entry inserted at the
 * front.
 */
using Apps.Data;
using Apps.Localization;
using Apps.Log;
using GateWayServer;
using Dorderix.Util;
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using VM.Controls;
using VM.PlatformSDKCS;
using StringUtil = Dorderix.Util.StringUtil;
using static GateWayServer.GatewaySdkDefine;
using static VM.PlatformSDKCS.ImvsSdkDefine;

namespace Apps.XmlParser.ParamTab
{
    public class CommunicationMgrHelper
    {
        /// <summary>
        /// Taken by the three index-keyed queries, so that only one of them at a time queries
        /// module 11000u and parses its buffer; the module-list methods do not take it.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Text of the prompt entry placed at index 0 of non-empty lists. It is looked up only
        /// once, when the class is first used, so a later language change does not update it.
        /// </summary>
        private static string strChoice = AppLocalizationService.GetLang("Lang_PlzChoose");
        /// <summary>
        /// Maps a parameter's field type to the type name stored in ReservedProperty of each
        /// event-parameter entry. A field type missing here throws KeyNotFoundException, which the
        /// callers' empty catch swallows, so the list ends at that record.
        /// </summary>
        public static Dictionary<GW_PF_eFIELD_TYPE, string> typeDict = new Dictionary<GW_PF_eFIELD_TYPE, string>
        {
            { GW_PF_eFIELD_TYPE.GW_PF_FIELD_TYPE_INT  , "int" },
            { GW_PF_eFIELD_TYPE.GW_PF_FIELD_TYPE_FLOAT ,"float" },
            { GW_PF_eFIELD_TYPE.GW_PF_FIELD_TYPE_CHAR_ARR , "string"},
            { GW_PF_eFIELD_TYPE.GW_PF_FIELD_TYPE_BYTE , "byte"}
        };
        /// <summary>
        /// Lowercase names matched against the commTypes filter of GetAllCommunicationDevices; it
        /// is not consulted when isAllCommType is true. A module type missing here throws while
        /// filtering, which ends the loop and keeps only the entries gathered so far.
        /// </summary>
        private static Dictionary<MODULE_DEVICE_TYPE, string> TypeDict = new Dictionary<MODULE_DEVICE_TYPE, string>
        {
            { MODULE_DEVICE_TYPE.gw_mdt_tcpclient,"tcpclient" },
            { MODULE_DEVICE_TYPE.gw_mdt_tcpserver,"tcpserver" },
            { MODULE_DEVICE_TYPE.gw_mdt_udp,"udp" },
            { MODULE_DEVICE_TYPE.gw_mdt_plc,"plc" },
            { MODULE_DEVICE_TYPE.gw_mdt_modbus,"modbus" },
            { MODULE_DEVICE_TYPE.gw_mdt_serial,"serial" },
            { MODULE_DEVICE_TYPE.gw_mdt_eip,"eip" }
        };

        /// <summary>
        /// 模块实例ID
        /// </summary>
        public static int ModuNodeID { get; set; }

        /// <summary>
        /// Overwritten, like ModuNodeID and ModuName, by each of the three module-list methods
        /// whenever the module list is non-empty; otherwise all three keep their previous values.
        /// </summary>
        public static string ModuDisplayName { get; set; }

        public static string ModuName { get; set; }

        public static string CommunicationAddress
        {
            get
            {
                // Returns empty unless both a non-blank name and a nonzero id are stored; for id 5
                // and name Comm the result is "5+Comm".
                if (string.IsNullOrWhiteSpace(ModuName) || ModuNodeID == 0)
                    return "";
                return ModuNodeID + "+" + ModuName;
            }
        }

        /// <summary>
        /// Returns every device of the first communication module as an EnumEntry, or, when
        /// isAllCommType is false, only those whose lowercase TypeDict name appears in commTypes.
        /// Filtering with a null commTypes returns an empty list. If the module-list query throws
        /// VmException, an error box is shown and null is returned.
        /// </summary>
        public static IList GetAllCommunicationDevices(bool isAllCommType = true, params string[] commTypes)
        {
            IList array = new List<EnumEntry>();
            if (!isAllCommType && null == commTypes)
                return array;

            IMVS_MODULE_BASIC_INFO_LIST iMVS_MODULE_BASIC_INFO_LIST;
            try
            {
                iMVS_MODULE_BASIC_INFO_LIST = ServerSDKManager.serverSDKManager.mGlobalModuleManager.GetModuleListByType(3u).Value;
            }
            catch (VmException)
            {
                DorderixMessageBox.Show("Lang_GlobalCommGetModuleListERR", MessageIcons.Error, true);
                return null;
            }
            // With no modules, the static properties keep their old values and an empty list is
            // returned, without the prompt entry.
            if (iMVS_MODULE_BASIC_INFO_LIST.nNum != 0)
            {
                ModuNodeID = (int)iMVS_MODULE_BASIC_INFO_LIST.astModuleInfo[0].nModuleID;
                ModuDisplayName = StringUtil.UTF8GetString(iMVS_MODULE_BASIC_INFO_LIST.astModuleInfo[0].strDisplayName);
                ModuName = StringUtil.UTF8GetString(iMVS_MODULE_BASIC_INFO_LIST.astModuleInfo[0].strModuleName);


                IntPtr moduleInfoGet = new IntPtr();
                // The returned length is a byte count, and the buffer written to moduleInfoGet is
                // released in the finally block below.
                int binaryDataLength = ServerSDKManager.serverSDKManager.mModuleManager.GetBinaryData((uint)ModuNodeID, "GetAllModules", out moduleInfoGet, 3000u);

                try
                {
                    if (binaryDataLength > 0)
                    {
                        int nModuleInfolen = Marshal.SizeOf(typeof(MODULE_INFO));
                        // Counts whole records only: a 600-byte buffer of 200-byte MODULE_INFO
                        // records gives 3 entries, and any trailing partial record is ignored.
                        int nTotalLen = binaryDataLength / nModuleInfolen;
                        for (int i = 0; i < nTotalLen; i++)
                        {
                            // Reads record i from byte offset i * nModuleInfolen, measured from
                            // the start of the buffer.
                            MODULE_INFO stModuleInfo = (MODULE_INFO)Marshal.PtrToStructure(moduleInfoGet + (i * nModuleInfolen), typeof(MODULE_INFO));
                            // Value holds the device's module id, and both texts put that id in
                            // front of the display name, for example "7 Cam". ReservedProperty
                            // keeps the raw module type, which callers map to a type name.
                            EnumEntry enumEntry = new EnumEntry
                            {
                                Name = StringUtil.UTF8GetString(stModuleInfo.byModuleName),
                                DisplayNameA = stModuleInfo.nModuleId.ToString() + " " + StringUtil.UTF8GetString(stModuleInfo.byDisplayName),
                                DescriptionA = stModuleInfo.nModuleId.ToString() + " " + StringUtil.UTF8GetString(stModuleInfo.byDisplayName),
                                Value = stModuleInfo.nModuleId,
                                ReservedProperty = stModuleInfo.eModuleType
                            };
                            if (isAllCommType)
                            {
                                array.Add(enumEntry);
                            }
                            else if (commTypes.Contains(TypeDict[stModuleInfo.eModuleType]))
                            {
                                array.Add(enumEntry);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The zero check skips freeing when no buffer was handed back; clearing the
                    // pointer afterwards stops the local from referring to released memory.
                    if (moduleInfoGet != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(moduleInfoGet);
                        moduleInfoGet = IntPtr.Zero;
                    }
                }
            }
            // The prompt entry has ValueA 0 and is added only when at least one device was found,
            // so an empty result stays empty.
            if (array.Count > 0)
            {
                EnumEntry enumEntry = new EnumEntry()
                {
                    DisplayNameA = strChoice,
                    DescriptionA = strChoice,
                    ValueA = 0
                };
                array.Insert(0, enumEntry);
            }
            return array;
        }

        #region 订阅部分
        /// <summary>
        /// Performs the same module lookup and static updates as GetAllCommunicationDevices, but
        /// reads a single GW_ALL_EVENT_INFO header whose first nNum items in stSendEventInfo are
        /// the send events.
        /// </summary>
        public static IList GetAllSendEvents()
        {
            IList array = new List<EnumEntry>();
            IMVS_MODULE_BASIC_INFO_LIST iMVS_MODULE_BASIC_INFO_LIST;
            try
            {
                iMVS_MODULE_BASIC_INFO_LIST = ServerSDKManager.serverSDKManager.mGlobalModuleManager.GetModuleListByType(3u).Value;
            }
            catch (VmException)
            {
                DorderixMessageBox.Show("Lang_GlobalCommGetModuleListERR", MessageIcons.Error, true);
                return null;
            }

            if (iMVS_MODULE_BASIC_INFO_LIST.nNum != 0)
            {
                ModuNodeID = (int)iMVS_MODULE_BASIC_INFO_LIST.astModuleInfo[0].nModuleID;
                ModuDisplayName = StringUtil.UTF8GetString(iMVS_MODULE_BASIC_INFO_LIST.astModuleInfo[0].strDisplayName);
                ModuName = StringUtil.UTF8GetString(iMVS_MODULE_BASIC_INFO_LIST.astModuleInfo[0].strModuleName);
                IntPtr eventDatas;
                int binaryDataLength = ServerSDKManager.serverSDKManager.mModuleManager.GetBinaryData((uint)ModuNodeID, "GetAllSendEventInfo", out eventDatas, 3000u);
                try
                {
                    if (binaryDataLength > 0)
                    {
                        GW_ALL_EVENT_INFO stEvents = (GW_ALL_EVENT_INFO)Marshal.PtrToStructure(eventDatas, typeof(GW_ALL_EVENT_INFO));

                        for (int i = 0; i < stEvents.nNum; i++)
                        {
                            GW_EVENT_INFO info = stEvents.stSendEventInfo[i];
                            // The displayed number is the event id minus 2000, wrapped in percent
                            // signs: id 2003 named Start shows "%3 Start%". ValueA and
                            // ReservedProperty keep the full id.
                            EnumEntry enumEntry = new EnumEntry
                            {
                                Name = StringUtil.UTF8GetString(info.szEventName),
                                DisplayNameA = string.Format("%{0} {1}%", info.nEventId - 2000, StringUtil.UTF8GetString(info.szEventName)),
                                DescriptionA = string.Format("%{0} {1}%", info.nEventId - 2000, StringUtil.UTF8GetString(info.szEventName)),
                                ValueA = info.nEventId,
                                ReservedProperty = info.nEventId
                            };
                            array.Add(enumEntry);
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (eventDatas != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(eventDatas);
                        eventDatas = IntPtr.Zero;
                    }
                }
            }
            // Prompt entry with ValueA 0, added only when at least one event was read.
            if (array.Count > 0)
            {
                EnumEntry enumEntry = new EnumEntry()
                {
                    DisplayNameA = strChoice,
                    DescriptionA = strChoice,
                    ValueA = 0
                };
                array.Insert(0, enumEntry);
            }
            return array;
        }

        /// <summary>
        /// Lists the input parameters of one send event, queried from module 11000u under a key
        /// such as "GetSendEventInputRule-3". An index of zero or below returns an empty collection
        /// without calling the SDK.
        /// </summary>
        public static IList GetAllSendEventParams(int eventIndex)
        {
            IList collectionList = new ObservableCollection<object>();
            if (eventIndex <= 0)
                return collectionList;

            // Held across the query, the parsing and the freeing, so concurrent callers of the
            // index-keyed methods run one at a time.
            lock (_lock)
            {
                IntPtr temp = IntPtr.Zero;
                try
                {
                    int length = ServerSDKManager.serverSDKManager.mModuleManager.GetBinaryData(11000u, string.Format("{0}-{1}", "GetSendEventInputRule", eventIndex), out temp, 3000u);
                    if (length > 0)
                    {
                        int sndEvtRulelen = Marshal.SizeOf(typeof(SEND_EVENT_INPUT_RULE));
                        // Number of whole SEND_EVENT_INPUT_RULE records in the buffer; leftover
                        // bytes are ignored.
                        int totalLen = length / sndEvtRulelen;

                        if (eventIndex >= 0)
                        {
                            for (int i = 0; i < totalLen; i++)
                            {
                                SEND_EVENT_INPUT_RULE stInputRule = (SEND_EVENT_INPUT_RULE)Marshal.PtrToStructure(temp + (i * sndEvtRulelen), typeof(SEND_EVENT_INPUT_RULE));
                                // Value is the record's 1-based position in the buffer, not an id
                                // from the data. ReservedProperty becomes a type name such as
                                // "int" through typeDict, and both names are wrapped in percent
                                // signs only for display.
                                EnumEntry item = new EnumEntry()
                                {
                                    Name = StringUtil.UTF8GetString(stInputRule.strParamName),
                                    DisplayName = "%" + StringUtil.UTF8GetString(stInputRule.strParamName) + "%",
                                    Value = i + 1,
                                    ReservedProperty = typeDict[stInputRule.eFieldType]
                                };
                                collectionList.Add(item);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The buffer is freed even when parsing throws, because the empty catch runs
                    // before this finally block.
                    if (temp != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(temp);
                        temp = IntPtr.Zero;
                    }
                }
            }
            return collectionList;
        }

        #endregion

        #region 订阅部分
        /// <summary>
        /// Mirrors GetAllSendEvents for the receive side. It queries "GetAllRecvEventInfo", reads
        /// the list from the same stSendEventInfo field, subtracts 1000 instead of 2000 for
        /// display, and gives the prompt entry ValueA -1 instead of 0.
        /// </summary>
        public static IList GetAllReceiveEvents()
        {
            IList array = new List<EnumEntry>();
            IMVS_MODULE_BASIC_INFO_LIST iMVS_MODULE_BASIC_INFO_LIST;
            try
            {
                iMVS_MODULE_BASIC_INFO_LIST = ServerSDKManager.serverSDKManager.mGlobalModuleManager.GetModuleListByType(3u).Value;
            }
            catch (VmException)
            {
                DorderixMessageBox.Show("Lang_GlobalCommGetModuleListERR", MessageIcons.Error, true);
                return null;
            }

            if (iMVS_MODULE_BASIC_INFO_LIST.nNum != 0)
            {
                ModuNodeID = (int)iMVS_MODULE_BASIC_INFO_LIST.astModuleInfo[0].nModuleID;
                ModuDisplayName = StringUtil.UTF8GetString(iMVS_MODULE_BASIC_INFO_LIST.astModuleInfo[0].strDisplayName);
                ModuName = StringUtil.UTF8GetString(iMVS_MODULE_BASIC_INFO_LIST.astModuleInfo[0].strModuleName);
                IntPtr eventDatas;
                int binaryDataLength = ServerSDKManager.serverSDKManager.mModuleManager.GetBinaryData((uint)ModuNodeID, "GetAllRecvEventInfo", out eventDatas, 3000u);
                try
                {
                    if (binaryDataLength > 0)
                    {
                        GW_ALL_EVENT_INFO stEvents = (GW_ALL_EVENT_INFO)Marshal.PtrToStructure(eventDatas, typeof(GW_ALL_EVENT_INFO));

                        for (int i = 0; i < stEvents.nNum; i++)
                        {
                            GW_EVENT_INFO info = stEvents.stSendEventInfo[i];
                            // Event id 1004 named Trigger shows "%4 Trigger%"; ValueA and
                            // ReservedProperty keep 1004.
                            EnumEntry enumEntry = new EnumEntry
                            {
                                Name = StringUtil.UTF8GetString(info.szEventName),
                                DisplayNameA = string.Format("%{0} {1}%", info.nEventId - 1000, StringUtil.UTF8GetString(info.szEventName)),
                                DescriptionA = string.Format("%{0} {1}%", info.nEventId - 1000, StringUtil.UTF8GetString(info.szEventName)),
                                ValueA = info.nEventId,
                                ReservedProperty = info.nEventId
                            };
                            array.Add(enumEntry);
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (eventDatas != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(eventDatas);
                        eventDatas = IntPtr.Zero;
                    }
                }
            }
            // This prompt's ValueA is -1, unlike the 0 used by the other lists, so callers can
            // tell it apart from an event id.
            if (array.Count > 0)
            {
                EnumEntry enumEntry = new EnumEntry()
                {
                    DisplayNameA = strChoice,
                    DescriptionA = strChoice,
                    ValueA = -1
                };
                array.Insert(0, enumEntry);
            }
            return array;
        }

        /// <summary>
        /// Follows the same flow as GetAllSendEventParams, but reads RECV_EVENT_OUTPUT_RULE records
        /// from a key such as "GetRecvEventOutputExternalRule-3". An index of zero or below again
        /// returns an empty collection without calling the SDK.
        /// </summary>
        public static IList GetAllReceiveEventParams(int eventIndex)
        {
            IList collectionList = new ObservableCollection<object>();
            if (eventIndex <= 0)
                return collectionList;

            lock (_lock)
            {
                IntPtr temp = IntPtr.Zero;
                try
                {
                    int eventLen = ServerSDKManager.serverSDKManager.mModuleManager.GetBinaryData(11000u, string.Format("{0}-{1}", "GetRecvEventOutputExternalRule", eventIndex), out temp, 3000u);
                    if (eventLen > 0)
                    {
                        int sndEvtRulelen = Marshal.SizeOf(typeof(RECV_EVENT_OUTPUT_RULE));
                        int totalLen = eventLen / sndEvtRulelen;

                        if (eventIndex >= 0)
                        {
                            for (int i = 0; i < totalLen; i++)
                            {
                                RECV_EVENT_OUTPUT_RULE stInputRule = (RECV_EVENT_OUTPUT_RULE)Marshal.PtrToStructure(temp + (i * sndEvtRulelen), typeof(RECV_EVENT_OUTPUT_RULE));

                                // Value is the 1-based record position, and the type name comes
                                // from typeDict, exactly as for send-event parameters.
                                EnumEntry item = new EnumEntry()
                                {
                                    Name = StringUtil.UTF8GetString(stInputRule.byParamName),
                                    DisplayName = "%" + StringUtil.UTF8GetString(stInputRule.byParamName) + "%",
                                    Value = i + 1,
                                    ReservedProperty = typeDict[stInputRule.eFieldType]
                                };
                                collectionList.Add(item);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (temp != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(temp);
                        temp = IntPtr.Zero;
                    }
                }
            }
            return collectionList;
        }
        #endregion

        #region  通信详细地址
        /// <summary>
        /// Lists the addresses of one device, queried from module 11000u with the key
        /// "GetModuleAllAddressInfo-" plus devIndex. Unlike the event-parameter methods, it calls
        /// the SDK for any devIndex, including 0 and negative values.
        /// </summary>
        public static IList GetAllAddresses(int devIndex)
        {
            IList collectionList = new ObservableCollection<object>();
            lock (_lock)
            {
                IntPtr temp = IntPtr.Zero;
                try
                {
                    int length = ServerSDKManager.serverSDKManager.mModuleManager.GetBinaryData(11000u, "GetModuleAllAddressInfo-" + devIndex, out temp, 3000u);
                    if (length > 0)
                    {
                        int addrListLen = Marshal.SizeOf(typeof(ADDRESS_INFO));
                        int totalLen = length / addrListLen;
                        // A negative index returns the empty collection after the query. The
                        // finally block still frees the buffer, because the return passes through
                        // it, and no prompt entry is added.
                        if (devIndex < 0)
                        {
                            return collectionList;
                        }
                        for (int i = 0; i < totalLen; i++)
                        {
                            ADDRESS_INFO stDevAddress = (ADDRESS_INFO)Marshal.PtrToStructure(temp + (i * addrListLen), typeof(ADDRESS_INFO));
                            // Value is the address id, and both texts read "%id name%", for
                            // example "%2 Reg%" for id 2.
                            EnumEntry item = new EnumEntry
                            {
                                Name = StringUtil.UTF8GetString(stDevAddress.byDisplayName),
                                DisplayName = "%" + stDevAddress.nAddressId + " " + StringUtil.UTF8GetString(stDevAddress.byDisplayName) + "%",
                                Description = "%" + stDevAddress.nAddressId + " " + StringUtil.UTF8GetString(stDevAddress.byDisplayName) + "%",
                                Value = stDevAddress.nAddressId
                            };
                        collectionList.Add(item);
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (temp != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(temp);
                        temp = IntPtr.Zero;
                    }
                }
            }
            // Prompt entry with ValueA 0, added only when at least one address was read.
            if (collectionList.Count > 0)
            {
                EnumEntry enumEntry = new EnumEntry()
                {
                    DisplayNameA = strChoice,
                    DescriptionA = strChoice,
                    ValueA = 0
                };
                collectionList.Insert(0, enumEntry);
            }
            return collectionList;
        }
        #endregion
    }
}
