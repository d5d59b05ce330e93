/*
 * A shape given by a list of points and a separate integer, PointNum.
 */
using System.Collections.Generic;
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IPointSet : IShape
    {
        int PointNum { get; }
        List<Point> PointList { get; }
    }
}
