namespace VMControls.Interface
{
    /// <summary>A result-display object of a module.</summary>
    public interface IVmDisplayObject
    {
    }
}
