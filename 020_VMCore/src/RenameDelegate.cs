namespace VM.Core
{
    /// <summary>Reports a rename from oldName to newName.</summary>
    public delegate void RenameDelegate(string oldName, string newName);
}
