using System;
using Dorderix.Xml;

namespace Apps.XmlParser
{
    /// <summary>
    /// 索引过滤类，对端口进行过滤
    /// </summary>
    public class IndexFilter
    {
        /// <summary>
        /// 端口索引
        /// </summary>
        public string Index = string.Empty;

        /// <summary>
        /// 端口过滤对象
        /// </summary>
        public Filter Filter = null;

        /// <summary>
        /// 端口名称
        /// </summary>
        public string Name = string.Empty;

        /// <summary>
        /// Only Index and Filter are set here. Name stays empty until assigned.
        /// </summary>
        public IndexFilter(string index, Filter filter)
        {
            this.Index = index;
            this.Filter = filter;
        }
    }
}
