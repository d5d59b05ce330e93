/*
 * Describes a shape by a list of polyline points, with IShape styling.
 */
using System.Collections.Generic;
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IPolyline : IShape
    {
        List<Point> PolylinePointList { get; }
    }
}
