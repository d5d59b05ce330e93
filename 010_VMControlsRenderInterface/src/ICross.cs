/*
 * Describes a shape placed by a single center point, with IShape styling.
 */
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface ICross : IShape
    {
        Point CenterPoint { get; }
    }
}
