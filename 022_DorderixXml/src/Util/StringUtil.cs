using System;
using System.Globalization;
using System.Text;

namespace Dorderix.Util
{
    /// <summary>
    /// 字符串转换：UTF-8 定长缓冲区与数值解析（十进制或 0x 开头的十六进制）
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// UTF-8 缓冲区转字符串，到第一个 0 为止
        /// </summary>
        public static string UTF8GetString(byte[] bytes)
        {
            if (bytes == null) return string.Empty;
            int len = Array.IndexOf(bytes, (byte)0);
            return Encoding.UTF8.GetString(bytes, 0, len < 0 ? bytes.Length : len);
        }

        /// <summary>
        /// 字符串转 UTF-8 字节，末尾补 0
        /// </summary>
        public static byte[] UTF8GetBytesPadZero(string str)
        {
            byte[] data = Encoding.UTF8.GetBytes(str ?? string.Empty);
            byte[] result = new byte[data.Length + 1];
            Array.Copy(data, result, data.Length);
            return result;
        }

        /// <summary>
        /// 字符串转定长 UTF-8 字节数组，不足补 0，超长截断
        /// </summary>
        public static byte[] UTF8GetFixLenBytes(string str, int len)
        {
            byte[] data = Encoding.UTF8.GetBytes(str ?? string.Empty);
            byte[] result = new byte[len];
            Array.Copy(data, result, Math.Min(data.Length, len));
            return result;
        }

        public static int ParseInt(string str)
        {
            return IsHex(str) ? Convert.ToInt32(Hex(str), 16) : int.Parse(str);
        }

        public static uint ParseUInt(string str)
        {
            return IsHex(str) ? Convert.ToUInt32(Hex(str), 16) : uint.Parse(str);
        }

        public static byte ParseByte(string str)
        {
            return IsHex(str) ? Convert.ToByte(Hex(str), 16) : byte.Parse(str);
        }

        public static short ParseShort(string str)
        {
            return IsHex(str) ? Convert.ToInt16(Hex(str), 16) : short.Parse(str);
        }

        public static ushort ParseUShort(string str)
        {
            return IsHex(str) ? Convert.ToUInt16(Hex(str), 16) : ushort.Parse(str);
        }

        public static long ParseLong(string str)
        {
            return IsHex(str) ? Convert.ToInt64(Hex(str), 16) : long.Parse(str);
        }

        public static ulong ParseULong(string str)
        {
            return IsHex(str) ? Convert.ToUInt64(Hex(str), 16) : ulong.Parse(str);
        }

        private static bool IsHex(string str)
        {
            return str != null && str.Trim().StartsWith("0x", StringComparison.OrdinalIgnoreCase);
        }

        private static string Hex(string str)
        {
            return str.Trim().Substring(2);
        }
    }
}
