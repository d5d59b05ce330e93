using System.Collections;

namespace Apps.Interface
{
    /// <summary>An item told when it enters or leaves an object collection.</summary>
    public interface IObjectCollection
    {
        void OnAddCollection(IList ls);

        void OnRemoveCollection();
    }
}
