/*
 * Describes a shape placed by a single point, with IShape styling.
 */
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IPoint : IShape
    {
        Point Point { get; }
    }
}
