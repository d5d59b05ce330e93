namespace VM.Core
{
    /// <summary>Status of a module's run, as a result's nStatus reports it.</summary>
    public enum VmTaskStatus
    {
        SUCCEEDED = 1,
        STOPPED = 2,
    }
}
