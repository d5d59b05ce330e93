// Stand-in for the platform's gateway SDK (GateWayServer): the structs and enums of the gateway's
// communication modules, events and addresses. The front end reads them from the binary data the
// server's communication modules hand out (Marshal.PtrToStructure), so their layouts are fixed.
// Written from the callers' use.
using System.Runtime.InteropServices;

namespace GateWayServer
{
    public class GatewaySdkDefine
    {
        /// <summary>The value type of a field of an event.</summary>
        public enum GW_PF_eFIELD_TYPE
        {
            GW_PF_FIELD_TYPE_INT = 0,
            GW_PF_FIELD_TYPE_FLOAT = 1,
            GW_PF_FIELD_TYPE_CHAR_ARR = 2,
            GW_PF_FIELD_TYPE_BYTE = 3,
        }

        /// <summary>The kind of a communication device module.</summary>
        public enum MODULE_DEVICE_TYPE
        {
            gw_mdt_tcpclient = 0,
            gw_mdt_tcpserver = 1,
            gw_mdt_udp = 2,
            gw_mdt_serial = 3,
            gw_mdt_plc = 4,
            gw_mdt_modbus = 5,
            gw_mdt_eip = 6,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MODULE_INFO
        {
            public int nModuleId;
            public MODULE_DEVICE_TYPE eModuleType;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] byModuleName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] byDisplayName;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct GW_EVENT_INFO
        {
            public int nEventId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] szEventName;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct GW_ALL_EVENT_INFO
        {
            public int nNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public GW_EVENT_INFO[] stSendEventInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SEND_EVENT_INPUT_RULE
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] strParamName;
            public GW_PF_eFIELD_TYPE eFieldType;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECV_EVENT_OUTPUT_RULE
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] byParamName;
            public GW_PF_eFIELD_TYPE eFieldType;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ADDRESS_INFO
        {
            public int nAddressId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] byDisplayName;
        }
    }
}
