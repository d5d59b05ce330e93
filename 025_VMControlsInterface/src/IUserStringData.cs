namespace VMControls.Interface
{
    /// <summary>Named text values of a module.</summary>
    public interface IUserStringData
    {
        string this[string key] { get; set; }
    }
}
