using System;
using System.Text;

namespace VM.Utility
{
    public static class Base64Helper
    {
        /// <summary>
        /// Base64 of the UTF-8 bytes of text.
        /// </summary>
        public static string String2Base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
