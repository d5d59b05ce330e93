namespace VMControls.Interface
{
    /// <summary>
    /// One recorded user operation that can be undone and redone. IsPart marks an operation that
    /// is a part of a step rather than the step's root.
    /// </summary>
    public interface IUnRedoOperation
    {
        bool IsPart { get; set; }

        void Redo();

        void Undo();
    }
}
