namespace VMControls.Interface
{
    /// <summary>Something that runs once or continuously.</summary>
    public interface IVMRun
    {
        bool IsRunning { get; }

        bool ContinuousRunEnable { get; set; }
    }
}
