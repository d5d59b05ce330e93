namespace VM.Controls
{
    /// <summary>
    /// Icon of DorderixMessageBox. Exclamation is another name of Warning, Success of Ok, so they
    /// show the same images.
    /// </summary>
    public enum MessageIcons
    {
        None,
        Question,
        Warning,
        Error,
        Ok,
        Exclamation = Warning,
        Success = Ok
    }
}
