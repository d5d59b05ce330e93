// Stand-in for the vision platform server SDK (VM.PlatformSDKCS): the lists that the global modules
// (global variables, data queues, light controllers) hand out as binary data. Layouts are fixed so
// that Marshal.PtrToStructure reads them from the bytes the host returns.
using System.Runtime.InteropServices;

namespace VM.PlatformSDKCS
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct IMVS_GLOBALVALUE
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] chszValueName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string chszValueType;
        public int nCount;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct IMVS_GLOBALVALUE_LIST
    {
        internal const int MaxCount = 256;
        public int nCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxCount)]
        public IMVS_GLOBALVALUE[] stGlobalValue;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct IMVS_DATAQUEUE
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] chszQueueName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string chszDataType;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct IMVS_DATAQUEUE_LIST
    {
        public int nCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public IMVS_DATAQUEUE[] stDataQueue;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct IMVS_LIGHT_DEVICE
    {
        public int nIndex;
        public int nDeviceType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] chszDeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string chszDeviceGuid;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct IMVS_LIGHT_DEVICE_LIST
    {
        public int nCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public IMVS_LIGHT_DEVICE[] stLightDevice;
    }
}
