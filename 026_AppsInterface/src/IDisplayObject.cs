namespace Apps.Interface
{
    /// <summary>A result-display object.</summary>
    public interface IDisplayObject
    {
    }
}
