/*
 * Lays out image and device settings as a plain struct, so it can be marshalled to native code
 * field by field.
 */
using System.Runtime.InteropServices;

namespace Apps.XmlParser.ParamTab
{
    public struct IMVS_IMAGE_CONFIG
    {
        public int nSerial;
        public double nFloatExposure;
        public double nFloatGain;
        public int nIntTriggerTime;
        public int nIntChannel;
        public int nIntBright;
        public double nFloatDistribution;
        public double nFloatIrradiation;
        public int nIndex;
        public int nId;//设备ID
        public int nDeviceType;//设备类型
        /// <summary>
        /// Marshalled inline as 16 characters including the terminating null, so at most 15
        /// characters reach native code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string nchDeviceGuid;//GUID，设备唯一标识符
        /// <summary>
        /// Marshalled as four 32-bit integers stored inline in the struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)(4), ArraySubType = UnmanagedType.I4)]
        public int[] nReserved;//保留
    }
}
