/*
 * Declares a read-write IsVisible flag; IROI declares its own flag rather than inheriting this
 * one.
 */
namespace VMControls.RenderInterface
{
    public interface IIsVisible
    {
        bool IsVisible { get; set; }
    }
}
