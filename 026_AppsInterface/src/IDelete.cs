namespace Apps.Interface
{
    /// <summary>An entry that can clear itself.</summary>
    public interface IDelete
    {
        void Delete();
    }
}
