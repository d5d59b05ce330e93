using System.Xml.Linq;

public static class Extend
{
    /// <summary>
    /// 获取元素的名称，name 为元素缩写 gif ele rect etc
    /// </summary>
    /// <returns></returns>
    internal static string ElementName(this XElement element)
    {
        // Name.ToString() puts the namespace in braces before the local name, so namespaced
        // elements won't equal a bare name.
        return element.Name.ToString();
    }

    /// <summary>
    /// 获取元素的属性
    /// </summary>
    /// <param name="element">xml节点</param>
    /// <param name="name">属性名称</param>
    /// <returns></returns>
    internal static XAttribute GetAttribute (this XElement element, string name)
    {
        // Returns null when the attribute is absent.
        return element.Attribute(name);
    }
}
