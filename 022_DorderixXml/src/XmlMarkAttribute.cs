using System;

namespace Dorderix.Xml
{
    /// <summary>
    /// 保存为节点属性（而非子节点）的字段
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class XmlMarkAttribute : Attribute
    {
        public XmlMarkAttribute(bool isMark)
        {
            IsMark = isMark;
        }

        public bool IsMark { get; private set; }
    }
}
