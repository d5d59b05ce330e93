namespace Apps.Interface
{
    /// <summary>
    /// An object that carries a free tag, such as the group name of a region.
    /// </summary>
    public interface ITag
    {
        object Tag { get; set; }
    }
}
