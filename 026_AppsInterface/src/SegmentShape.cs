using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;

namespace Apps.Interface
{
    /// <summary>
    /// One segment of an edited path: its defining points, the handles drawn on them, the path
    /// segment object it describes and whether it is stroked.
    /// </summary>
    public class SegmentShape
    {
        protected SegmentShape(ShapeType shapeType, List<Point> pointSet)
        {
            ShapeType = shapeType;
            PointSet = pointSet;
        }

        /// <summary>
        /// A copy with its own point list; handles and segment object are shared.
        /// </summary>
        public SegmentShape(SegmentShape other)
        {
            ShapeType = other.ShapeType;
            PointSet = new List<Point>(other.PointSet);
            RectangleList = new List<Rectangle>(other.RectangleList);
            SegmentObj = other.SegmentObj;
            IsDisplay = other.IsDisplay;
        }

        public ShapeType ShapeType { get; }

        public List<Point> PointSet { get; }

        public List<Rectangle> RectangleList { get; } = new List<Rectangle>();

        public object SegmentObj { get; private set; }

        public bool IsDisplay { get; set; } = true;

        public void SetSegmentObj(object segmentObj)
        {
            SegmentObj = segmentObj;
        }
    }
}
