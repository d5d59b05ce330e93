using System;

namespace VMControls.Interface
{
    /// <summary>
    /// An operation built from redo/undo delegates; ParentNode is the step that holds it.
    /// </summary>
    public interface IUnRedoActionOperation : IUnRedoOperation, IDisposable
    {
        IUnRedoParams Params { get; set; }

        IBuilder ParentNode { get; set; }

        ExecutePriority ExecutePriority { get; set; }

        bool IsDataComplete { get; set; }

        void Update();
    }
}
