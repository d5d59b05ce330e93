namespace VMControls.Interface
{
    /// <summary>The operation log: adds one entry of a type with its text.</summary>
    public interface ILogManager
    {
        int LogCreate(string logtype, string logevent, bool ifLang = true);
    }
}
