namespace Apps.Interface
{
    /// <summary>A filter (parameter entry) with the object that owns it.</summary>
    public interface IFilter
    {
        object Owner { get; }
    }
}
