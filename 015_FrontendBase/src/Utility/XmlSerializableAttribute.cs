using System;

namespace Frontend.Base.Utility
{
    /// <summary>
    /// 序列化
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class XmlSerializableAttribute : Attribute
    { }
}
