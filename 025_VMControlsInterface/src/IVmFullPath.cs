namespace VMControls.Interface
{
    /// <summary>An element addressable by its full dotted path in the solution.</summary>
    public interface IVmFullPath
    {
        string FullPath { get; }
    }
}
