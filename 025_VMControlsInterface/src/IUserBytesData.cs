namespace VMControls.Interface
{
    /// <summary>Named binary values of a module.</summary>
    public interface IUserBytesData
    {
        byte[] this[string key] { get; set; }
    }
}
