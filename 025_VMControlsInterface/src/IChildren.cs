using System.Collections;

namespace VMControls.Interface
{
    /// <summary>An element with child elements.</summary>
    public interface IChildren
    {
        IList Children { get; }
    }
}
