namespace VMControls.Interface
{
    /// <summary>A group module.</summary>
    public interface IVMGroup : IVmModuleSet
    {
        /// <summary>Sends the group's dynamic inputs and outputs to the server.</summary>
        void SetIoParams();
    }
}
