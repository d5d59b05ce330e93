/*
 * Describes a shape by a list of points, with IShape styling.
 */
using System.Collections.Generic;
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IPolygon : IShape
    {
        List<Point> Points { get; }
    }
}
