namespace VMControls.Interface
{
    /// <summary>An element of the solution tree.</summary>
    public interface IVmFrameBase
    {
        string FullName { get; }

        /// <summary>The nearest element of type T, starting with this one.</summary>
        T GetParent<T>() where T : class;
    }
}
