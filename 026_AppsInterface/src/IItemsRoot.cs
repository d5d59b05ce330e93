namespace Apps.Interface
{
    /// <summary>A container whose items can be looked up by name.</summary>
    public interface IItemsRoot
    {
        object GetItemByName(string name);
    }
}
