/*
 * Lets a node record and return its parent node, typed as object.
 */
namespace Dorderix.Xml
{
    /// <summary>
    /// 可挂接父节点的节点
    /// </summary>
    public interface IParentNode
    {
        void SetParentNode(object parentNode);

        object GetParentNode();
    }
}
