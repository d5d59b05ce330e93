/*
 * A shape placed by one point; it has the same members as IPoint but is a separate type.
 */
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IMicroPoint : IShape
    {
        Point Point { get; }
    }
}
