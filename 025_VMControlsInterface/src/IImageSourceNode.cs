namespace VMControls.Interface
{
    /// <summary>A node that is the source of an image (a module set that takes images in).</summary>
    public interface IImageSourceNode
    {
    }
}
