namespace VMControls.Interface
{
    /// <summary>An element that knows its parent.</summary>
    public interface IParent
    {
        object Parent { get; set; }
    }
}
