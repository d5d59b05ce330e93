namespace Dorderix.Util
{
    public static class XmlUtil
    {
        /// <summary>
        /// 缩进：每层一个制表符，紧凑格式不缩进
        /// </summary>
        public static string GetTab(int depth, bool IsShort)
        {
            return IsShort || depth <= 0 ? string.Empty : new string('\t', depth);
        }
    }
}
