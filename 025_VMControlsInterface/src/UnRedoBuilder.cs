/*
 * One undo step: a fixed description plus an operation list that UnRedoService fills.
 */
using System.Collections.Generic;

namespace VMControls.Interface
{
    /// <summary>
    /// One undo step of UnRedoService.
    /// </summary>
    public class UnRedoBuilder : IBuilder
    {
        public UnRedoBuilder(string description)
        {
            Description = description;
        }

        public string Description { get; }

        /// <summary>
        /// Register appends to this list in order; Undo walks it last to first, Redo first to last.
        /// </summary>
        public IList<IUnRedoOperation> Actions { get; } = new List<IUnRedoOperation>();
    }
}
