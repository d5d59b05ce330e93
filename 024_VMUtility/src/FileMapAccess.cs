namespace VM.Utility
{
    /// <summary>
    /// Win32 FILE_MAP_* access rights for MemoryHelper.
    /// </summary>
    public enum FileMapAccess : uint
    {
        FileMapRead = 4
    }
}
