namespace VMControls.Interface
{
    /// <summary>Resolves a path whose first segment is bracketed, such as "[Display].x".</summary>
    public interface IVmExternPath
    {
        object GetExternNode(string path);
    }
}
