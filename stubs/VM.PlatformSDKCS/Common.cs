// Stand-in for the vision platform server SDK (VM.PlatformSDKCS): its exception, the byte/string
// helpers and the connection handle. Written from the callers' use.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace VM.PlatformSDKCS
{
    /// <summary>An error reported by the server, with its error code.</summary>
    public class VmException : Exception
    {
        public int errorCode;
        public string errorMessage;

        public VmException(int errorCode) : this(errorCode, string.Format("0x{0:X8}", errorCode))
        {
        }

        public VmException(int errorCode, string errorMessage) : base(errorMessage)
        {
            this.errorCode = errorCode;
            this.errorMessage = errorMessage;
        }

        public VmException(string errorMessage) : this(ErrorCodes.Unknown, errorMessage)
        {
        }
    }

    /// <summary>Error codes the stand-in host reports (the values the callers test for).</summary>
    internal static class ErrorCodes
    {
        public const int Ok = 0;
        public const int Params = -536870911;
        public const int NoData = -536870910;
        public const int Unknown = -536870657;
    }

    /// <summary>The handle of the connection to the server, passed to every ServerSDKAPI call.</summary>
    public class CVmObjectBase
    {
        public static IntPtr mhandle = GCHandle.ToIntPtr(GCHandle.Alloc(ServerSDKManager.Host));
    }

    /// <summary>UTF-8 text in the fixed, NUL-padded byte fields of the SDK structs.</summary>
    public static class StringUtil
    {
        /// <summary>The UTF-8 bytes of str in a field of exactly len bytes (cut or NUL-padded).</summary>
        public static byte[] UTF8GetFixLenBytes(string str, int len)
        {
            byte[] result = new byte[len];
            if (!string.IsNullOrEmpty(str))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(str);
                Array.Copy(bytes, result, Math.Min(bytes.Length, len));
            }
            return result;
        }

        /// <summary>The UTF-8 bytes of str followed by one NUL.</summary>
        public static byte[] UTF8GetBytesPadZero(string str)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(str ?? "");
            byte[] result = new byte[bytes.Length + 1];
            Array.Copy(bytes, result, bytes.Length);
            return result;
        }

        /// <summary>The text up to the first NUL; "" for null.</summary>
        public static string UTF8GetString(byte[] bytes)
        {
            if (bytes == null) return "";
            int end = Array.IndexOf(bytes, (byte)0);
            return Encoding.UTF8.GetString(bytes, 0, end < 0 ? bytes.Length : end);
        }
    }

    /// <summary>Values to their raw bytes, as the server reads them.</summary>
    public static class DataTransf
    {
        public static byte[] IntToByte(int value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] FloatToByte(float value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>The marshalled bytes of a struct.</summary>
        public static byte[] Structure2Bytes(object structure)
        {
            int size = Marshal.SizeOf(structure);
            byte[] bytes = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(structure, ptr, false);
                Marshal.Copy(ptr, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return bytes;
        }
    }

    public enum MvProcessRunStop
    {
        MV_NO = 0,
        MV_YES = 1,
    }

    public enum MVMODULE_SELF_EXECUTE
    {
        CANNOT_SELF_EXECUTE = 0,
        CAN_SELF_EXECUTE = 1,
    }

    public enum EALG_RUN_MODE
    {
        NORMAL_OUTPUT_PARAM = 0,
        CONSTANT_OUTPUT_PARAM = 1,
    }

    /// <summary>Value types of process and group IO; the numbers of VM.Core.DataType, which groups send.</summary>
    public enum MVALG_IO_TYPE
    {
        MVALG_IO_EX_VALUE_INT = 1,
        MVALG_IO_EX_VALUE_FLOAT = 2,
        MVALG_IO_EX_VALUE_STRING = 3,
        MVALG_IO_EX_VALUE_BYTE = 4,
        MVALG_IO_EX_VALUE_POINTSET = 5,
        MVALG_IO_EX_VALUE_IMAGE = 7,
    }

    public enum MVALG_DATA_TYPE
    {
        MVDT_INT_VALUE = 1,
        MVDT_FLOAT_VALUE = 2,
        MVDT_STRING_VALUE = 3,
        MVDT_IMAGE_VALUE = 4,
        MVDT_POINTSET_VALUE = 5,
    }

    /// <summary>Pixel formats, numbered as in the GenICam pixel format naming convention.</summary>
    public enum PixelFormatDefine
    {
        PixelType_Gvsp_Mono8 = 0x01080001,
        PixelType_Gvsp_RGB8_Packed = 0x02180014,
    }

    /// <summary>The image formats of ImageBaseData_V2; same numbers as PixelFormatDefine.</summary>
    public enum VMPixelFormat
    {
        IMAGE_PIXEL_FORMAT_MONO8 = PixelFormatDefine.PixelType_Gvsp_Mono8,
        IMAGE_PIXEL_FORMAT_RGB24 = PixelFormatDefine.PixelType_Gvsp_RGB8_Packed,
    }
}
