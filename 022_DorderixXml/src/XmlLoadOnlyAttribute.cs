using System;

namespace Dorderix.Xml
{
    /// <summary>
    /// 只加载不保存的字段
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class XmlLoadOnlyAttribute : Attribute
    {
    }
}
