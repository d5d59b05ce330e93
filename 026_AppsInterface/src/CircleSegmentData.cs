using System.Collections.Generic;
using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// An arc path segment through the three points of PointSet (start, middle, end).
    /// </summary>
    public class CircleSegmentData : SegmentShape
    {
        public CircleSegmentData(List<Point> pointSet) : base(ShapeType.Circle, pointSet)
        {
        }
    }
}
