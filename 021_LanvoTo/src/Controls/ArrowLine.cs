/*
 * Draws an arrow as a path of three straight segments that follow the figure's start: to
 * MidStartPoint, across to MidEndPoint, then on to EndPoint. It overrides ArrowBase hooks to
 * supply those segments through FillFigure and the arrow-head points through the three Get
 * methods. Setting any of the three points invalidates measure.
 */
using System.Windows;
using System.Windows.Media;

namespace LanvoTo.Controls
{
    /// <summary>
    /// Arrow Line
    /// </summary>
    public class ArrowLine : ArrowBase
    {
        /// <summary>
        /// The three segments are created once and kept. Each FillFigure call moves their points
        /// and returns them in a new collection.
        /// </summary>
        readonly LineSegment _lineSegmentStart = new LineSegment();
        readonly LineSegment _lineSegmentMiddle = new LineSegment();
        readonly LineSegment _lineSegmentEnd = new LineSegment();

        #region properties

        /// <summary>
        /// AffectsMeasure makes any change to this point start a new measure pass, so the shape is
        /// rebuilt from the new value.
        /// </summary>
        public static readonly DependencyProperty MidStartPointProperty =
            DependencyProperty.Register("MidStartPoint", typeof(Point), typeof(ArrowLine),
                new FrameworkPropertyMetadata(default(Point), FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty MidEndPointProperty =
            DependencyProperty.Register("MidEndPoint", typeof(Point), typeof(ArrowLine),
                new FrameworkPropertyMetadata(default(Point), FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty EndPointProperty =
            DependencyProperty.Register("EndPoint", typeof(Point), typeof(ArrowLine),
                new FrameworkPropertyMetadata(default(Point), FrameworkPropertyMetadataOptions.AffectsMeasure));

        public Point MidStartPoint
        {
            get { return (Point)GetValue(MidStartPointProperty); }
            set { SetValue(MidStartPointProperty, value); }
        }

        public Point MidEndPoint
        {
            get { return (Point)GetValue(MidEndPointProperty); }
            set { SetValue(MidEndPointProperty, value); }
        }

        public Point EndPoint
        {
            get { return (Point)GetValue(EndPointProperty); }
            set { SetValue(EndPointProperty, value); }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The order of the collection is the drawing order. Swapping the middle two entries would
        /// join MidStartPoint straight to EndPoint.
        /// </summary>
        protected override PathSegmentCollection FillFigure()
        {
            _lineSegmentStart.Point = MidStartPoint;
            _lineSegmentMiddle.Point = MidEndPoint;
            _lineSegmentEnd.Point = EndPoint;

            return new PathSegmentCollection { _lineSegmentStart, _lineSegmentMiddle, _lineSegmentEnd };
        }

        /// <summary>
        /// The start arrow head is aimed along the first segment, so its far end is the first bend.
        /// </summary>
        protected override Point GetStartArrowEndPoint()
        {
            return MidStartPoint;
        }

        /// <summary>
        /// The end arrow head lies on the last segment, from the second bend to EndPoint.
        /// </summary>
        protected override Point GetEndArrowStartPoint()
        {
            return MidEndPoint;
        }

        protected override Point GetEndArrowEndPoint()
        {
            return EndPoint;
        }

        #endregion
    }
}
