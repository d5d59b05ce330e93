/*
 * Describes a shape whose geometry is a list of points, with IShape styling.
 */
using System.Collections.Generic;
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IArrowPath : IShape
    {
        List<Point> Points { get; }
    }
}
