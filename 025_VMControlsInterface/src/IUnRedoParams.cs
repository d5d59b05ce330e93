namespace VMControls.Interface
{
    /// <summary>
    /// Extra parameters handed to the redo and undo delegates of an operation.
    /// </summary>
    public interface IUnRedoParams
    {
    }
}
