/*
 * Draws arrow connectors as WPF shapes. Subclasses supply the line's segments and the points each
 * arrow head lines up with, and the base builds one geometry holding the line plus a head for each
 * chosen end. Every arrow setting is a dependency property registered with AffectsMeasure, so
 * changing any of them makes WPF measure again and read DefiningGeometry afresh. PropertyChanged
 * is exposed through OnPropertyChanged, though the base class itself never calls it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LanvoTo.Controls
{
    /// <summary>
    /// Which ends of an arrow connector carry an arrow head.
    /// </summary>
    [Flags]
    public enum ArrowEnds
    {
        /// <summary>
        /// These are bit flags with Both equal to Start | End, so DefiningGeometry tests each bit
        /// on its own and Both draws two heads.
        /// </summary>
        None = 0,
        Start = 1,
        End = 2,
        Both = 3,
    }

    /// <summary>
    /// Base of the arrow connectors: a figure from StartPoint through the segments that FillFigure
    /// gives, with arrow heads of ArrowLength at ArrowAngle on the ends that ArrowEnds names.
    /// </summary>
    public abstract class ArrowBase : Shape, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register("StartPoint", typeof(Point), typeof(ArrowBase),
                new FrameworkPropertyMetadata(default(Point), FrameworkPropertyMetadataOptions.AffectsMeasure));
        public Point StartPoint
        {
            get { return (Point)GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }

        /// <summary>
        /// This is the full opening of the head in degrees. ArrowHead turns each wing by half of
        /// it, so the default 45 puts the wings at +22.5 and -22.5 degrees from the shaft.
        /// </summary>
        public static readonly DependencyProperty ArrowAngleProperty =
            DependencyProperty.Register("ArrowAngle", typeof(double), typeof(ArrowBase),
                new FrameworkPropertyMetadata(45.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public double ArrowAngle
        {
            get { return (double)GetValue(ArrowAngleProperty); }
            set { SetValue(ArrowAngleProperty, value); }
        }

        /// <summary>
        /// This is the length of each wing stroke in the shape's own units, measured from the tip.
        /// </summary>
        public static readonly DependencyProperty ArrowLengthProperty =
            DependencyProperty.Register("ArrowLength", typeof(double), typeof(ArrowBase),
                new FrameworkPropertyMetadata(12.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public double ArrowLength
        {
            get { return (double)GetValue(ArrowLengthProperty); }
            set { SetValue(ArrowLengthProperty, value); }
        }

        public static readonly DependencyProperty ArrowEndsProperty =
            DependencyProperty.Register("ArrowEnds", typeof(ArrowEnds), typeof(ArrowBase),
                new FrameworkPropertyMetadata(ArrowEnds.End, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public ArrowEnds ArrowEnds
        {
            get { return (ArrowEnds)GetValue(ArrowEndsProperty); }
            set { SetValue(ArrowEndsProperty, value); }
        }

        /// <summary>
        /// When true, the head is a closed, filled triangle. When false, it is an open two-stroke
        /// chevron.
        /// </summary>
        public static readonly DependencyProperty IsArrowClosedProperty =
            DependencyProperty.Register("IsArrowClosed", typeof(bool), typeof(ArrowBase),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public bool IsArrowClosed
        {
            get { return (bool)GetValue(IsArrowClosedProperty); }
            set { SetValue(IsArrowClosedProperty, value); }
        }

        /// <summary>
        /// The segments of the connector after StartPoint.
        /// </summary>
        protected abstract PathSegmentCollection FillFigure();

        /// <summary>
        /// The point the start arrow head points away from (the start head sits on StartPoint).
        /// </summary>
        protected abstract Point GetStartArrowEndPoint();

        /// <summary>
        /// The end arrow head points from this point to GetEndArrowEndPoint.
        /// </summary>
        protected abstract Point GetEndArrowStartPoint();

        protected abstract Point GetEndArrowEndPoint();

        /// <summary>
        /// The geometry is rebuilt on every read, and FillFigure and the point getters are called
        /// each time. The connector figure is passed closed = false, so the line is never joined
        /// back to StartPoint.
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get
            {
                var geometry = new PathGeometry();
                geometry.Figures.Add(new PathFigure(StartPoint, FillFigure(), false));
                if ((ArrowEnds & ArrowEnds.Start) != 0)
                    geometry.Figures.Add(ArrowHead(GetStartArrowEndPoint(), StartPoint));
                if ((ArrowEnds & ArrowEnds.End) != 0)
                    geometry.Figures.Add(ArrowHead(GetEndArrowStartPoint(), GetEndArrowEndPoint()));
                return geometry;
            }
        }

        /// <summary>
        /// Backs off from the tip toward from, scales to ArrowLength and turns by half the angle
        /// each way. For example, from (0,0), tip (10,0), length 12 and angle 45 give back (-12,0)
        /// and wings near (-1.09, -4.59) and (-1.09, 4.59).
        /// </summary>
        private PathFigure ArrowHead(Point from, Point tip)
        {
            Vector back = from - tip;
            // When from equals tip, Normalize would divide by a zero length and give NaN points.
            // The fixed +X direction keeps the head drawable in that case.
            if (back.Length == 0)
                back = new Vector(1, 0);
            back.Normalize();
            back *= ArrowLength;
            var left = new Matrix();
            left.Rotate(ArrowAngle / 2);
            var right = new Matrix();
            right.Rotate(-ArrowAngle / 2);
            // The figure runs from one wing to the tip and on to the other wing. IsClosed adds the
            // edge between the wings, turning the chevron into a triangle.
            var head = new PathFigure { StartPoint = tip + back * left, IsClosed = IsArrowClosed, IsFilled = IsArrowClosed };
            head.Segments.Add(new LineSegment(tip, true));
            head.Segments.Add(new LineSegment(tip + back * right, true));
            return head;
        }
    }
}
