using System.Collections.Generic;
using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// A straight path segment: PointSet holds its start and end.
    /// </summary>
    public class LineSegmentData : SegmentShape
    {
        public LineSegmentData(List<Point> pointSet) : base(ShapeType.Line, pointSet)
        {
        }
    }
}
