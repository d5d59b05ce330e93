namespace VM.Controls
{
    /// <summary>
    /// Buttons of DorderixMessageBox. OK and Sure (确定) are other names of Normal, the box with the
    /// OK button alone.
    /// </summary>
    public enum MessageButtons
    {
        Normal,
        YesOrNoOrCancel,
        YesOrNo,
        OkOrCancel,
        NoButton,
        OK = Normal,
        Sure = Normal
    }
}
