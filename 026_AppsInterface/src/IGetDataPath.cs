namespace Apps.Interface
{
    /// <summary>Gives the path of the data behind the object.</summary>
    public interface IGetDataPath
    {
        string GetDataPath();
    }
}
