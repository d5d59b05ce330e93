namespace Apps.Interface
{
    /// <summary>Gives the procedure and module the object belongs to.</summary>
    public interface IGetProcessID
    {
        int ProcessID { get; }

        int ModuleID { get; }
    }
}
