namespace DirectoryBrowser
{
    /// <summary>
    /// Result codes of the FTP SDK calls; every other value is a device error code.
    /// </summary>
    public enum FTPErrorCodeType
    {
        CaseOK = 0,
    }
}
