namespace Apps.Interface
{
    /// <summary>The root of a parameter page.</summary>
    public interface IRoot
    {
    }
}
