namespace Apps.Interface
{
    /// <summary>
    /// A region being drawn, as handed to a substitute-drawing callback.
    /// </summary>
    public interface IRoi
    {
    }
}
