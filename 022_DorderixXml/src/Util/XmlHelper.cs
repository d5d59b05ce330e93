using System.Security;

namespace Dorderix.Util
{
    public static class XmlHelper
    {
        /// <summary>
        /// 转义为 Xml 文本（&amp; &lt; &gt; &quot; &apos;）
        /// </summary>
        public static string ChangeStringToXml(string str)
        {
            return SecurityElement.Escape(str);
        }
    }
}
