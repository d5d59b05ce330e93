namespace Apps.Interface
{
    /// <summary>Tells whether the object is shown.</summary>
    public interface IIsVisible
    {
        bool IsVisible { get; }
    }
}
