namespace VM.Controls
{
    /// <summary>
    /// Result of DorderixMessageBox. None is the value of a box closed without a button; SDKModel is
    /// returned instead of showing a box in SDK mode.
    /// </summary>
    public enum DialogResult
    {
        None,
        Ok,
        Yes,
        No,
        Cancel,
        SDKModel
    }
}
