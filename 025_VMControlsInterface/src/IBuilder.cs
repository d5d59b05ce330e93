using System.Collections.Generic;

namespace VMControls.Interface
{
    /// <summary>
    /// One undo step: the operations registered for it, in registration order.
    /// </summary>
    public interface IBuilder
    {
        string Description { get; }

        IList<IUnRedoOperation> Actions { get; }
    }
}
