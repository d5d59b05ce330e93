namespace Apps.Data
{
    /// <summary>
    /// Unknow is 0, so an unset format reads as Unknow.
    /// </summary>
    public enum MPixelFormat
    {
        Unknow, Gray8, Rgb24
    }
}
