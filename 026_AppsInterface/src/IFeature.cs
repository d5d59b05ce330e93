namespace Apps.Interface
{
    /// <summary>One feature (value) of a display object.</summary>
    public interface IFeature
    {
    }
}
