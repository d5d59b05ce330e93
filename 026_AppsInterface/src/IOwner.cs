namespace Apps.Interface
{
    /// <summary>A node that belongs to an owner (a module).</summary>
    public interface IOwner
    {
        object Owner { get; }
    }
}
