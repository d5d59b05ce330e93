namespace VMControls.Interface
{
    /// <summary>Looks up a child node by key.</summary>
    public interface IGetNode
    {
        object GetNode(string key);
    }
}
