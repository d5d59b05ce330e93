using System;
using System.Text;

namespace Dorderix.Util
{
    /// <summary>
    /// 字符串与字节流互转（UTF-8）
    /// </summary>
    public static class ByteUtil
    {
        public static byte[] GetBytes(string str)
        {
            return Encoding.UTF8.GetBytes(str ?? string.Empty);
        }

        /// <summary>
        /// 字节流转字符串，到第一个 0 为止（平台缓冲区末尾补 0）
        /// </summary>
        public static string GetStringFromByte(byte[] data)
        {
            return StringUtil.UTF8GetString(data);
        }

        /// <summary>
        /// UTF-8 字节流转字符串，去掉 BOM
        /// </summary>
        public static string GetStringFromUTF8Byte(byte[] data)
        {
            return Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        }
    }
}
