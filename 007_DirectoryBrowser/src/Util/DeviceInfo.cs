using System;

namespace DirectoryBrowser.Util
{
    /// <summary>
    /// A value type, so a failed FirstOrDefault lookup yields null strings, IntPtr.Zero and Index 0
    /// rather than null. Index is what the serial-number connect passes to the SDK.
    /// </summary>
    public struct DeviceInfo
    {
        /// <summary>
        /// IP地址
        /// </summary>
        public String CurrentIP { get; set; }

        /// <summary>
        /// 子网掩码
        /// </summary>
        public String SubNetMask { get; set; }

        /// <summary>
        /// 默认网关
        /// </summary>
        public String DefaultGateway { get; set; }

        /// <summary>
        /// 低位IP
        /// </summary>
        public String LowIpAddress { get; set; }

        /// <summary>
        /// 高位IP
        /// </summary>
        public String HighIpAddress { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public String SerialNumber { get; set; }

        /// <summary>
        /// 连接句柄
        /// </summary>
        public IntPtr DevicePtr { get; set; }

        /// <summary>
        /// 是否是控制相机
        /// </summary>
        public Boolean IsController { get; set; }

        /// <summary>
        /// 设备ID
        /// </summary>
        public String DeviceID { get; set; }

        /// <summary>
        /// 设备Index
        /// </summary>
        public Int32 Index { get; set; }
    }
}
