/*
 * Declares one read-write boolean, IsAngleEnable, for implementers to expose.
 */
namespace VMControls.RenderInterface
{
    public interface IAngleEnable
    {
        bool IsAngleEnable { get; set; }
    }
}
