namespace VMControls.Interface
{
    /// <summary>A node that decorates another object.</summary>
    public interface IDecorate
    {
        object DecorateSource { get; }
    }
}
