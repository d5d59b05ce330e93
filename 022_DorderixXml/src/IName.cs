namespace Dorderix.Xml
{
    /// <summary>
    /// 带名字的节点（NameList 的元素）
    /// </summary>
    public interface IName
    {
        string Name { get; set; }
    }
}
