namespace VMControls.Interface
{
    /// <summary>A module that contains modules.</summary>
    public interface IVmModuleSet : IVmModule, IChildren
    {
        uint UnReadyModuleID { get; }

        string UnReadyModuleName { get; }
    }
}
