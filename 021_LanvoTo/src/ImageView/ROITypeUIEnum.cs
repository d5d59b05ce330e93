namespace LanvoTo.ImageView
{
    /// <summary>
    /// How region shapes are styled: as a level region, a cover (mask) or a circular-defect region.
    /// </summary>
    public enum ROITypeUIEnum
    {
        Cover,
        Level,
        CirDefect,
    }
}
