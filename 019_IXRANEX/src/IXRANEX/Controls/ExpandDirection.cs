namespace IXRANEX.Controls
{
    /// <summary>
    /// Direction in which an ExpanderButton's content opens.
    /// </summary>
    public enum ExpandDirection
    {
        LeftToRight,
        RightToLeft,
        UpToDown,
        DownToUp
    }
}
