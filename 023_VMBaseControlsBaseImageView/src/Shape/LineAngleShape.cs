/*
 * Display control for angle shapes that holds the geometry as five Point dependency properties:
 * the start and end of an initial line, the start and end of a terminal line, and their
 * intersection. The class computes nothing from these points. Its appearance comes from the
 * default style selected in the static constructor.
 */
using System.Windows;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.Shape
{
    /// <summary>
    /// Marks this control as the display for shapes implementing IAngleShape.
    /// </summary>
    [ShapeDisplayForInterfaceType(typeof(IAngleShape))]
    public class LineAngleShape :ShapeContainer
    {
        /// <summary>
        /// Each point is registered with default(Point), i.e. (0,0), and has no change callback, so
        /// setting a point runs no logic in this class beyond normal property invalidation.
        /// </summary>
        public static readonly DependencyProperty InitialLineStartPointProperty = DependencyProperty.Register(
           "InitialLineStartPoint", typeof(Point), typeof(LineAngleShape), new PropertyMetadata(default(Point)));
        public static readonly DependencyProperty InitialLineEndPointProperty = DependencyProperty.Register(
          "InitialLineEndPoint", typeof(Point), typeof(LineAngleShape), new PropertyMetadata(default(Point)));
        public static readonly DependencyProperty TerminalLineStartPointProperty = DependencyProperty.Register(
           "TerminalLineStartPoint", typeof(Point), typeof(LineAngleShape), new PropertyMetadata(default(Point)));
        public static readonly DependencyProperty TerminalLineEndPointProperty = DependencyProperty.Register(
          "TerminalLineEndPoint", typeof(Point), typeof(LineAngleShape), new PropertyMetadata(default(Point)));
        public static readonly DependencyProperty IntersectionProperty = DependencyProperty.Register(
          "Intersection", typeof(Point), typeof(LineAngleShape), new PropertyMetadata(default(Point)));

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue; bindings and styles write the
        /// dependency property directly, so logic placed in a setter would not run for them.
        /// </summary>
        public Point InitialLineStartPoint
        {
            get { return (Point)GetValue(InitialLineStartPointProperty); }
            set
            {
                SetValue(InitialLineStartPointProperty, value);

            }
        }
        public Point InitialLineEndPoint

        {
            get { return (Point)GetValue(InitialLineEndPointProperty); }
            set
            {
                SetValue(InitialLineEndPointProperty, value);
            }
        }
        public Point TerminalLineStartPoint
        {
            get { return (Point)GetValue(TerminalLineStartPointProperty); }
            set
            {
                SetValue(TerminalLineStartPointProperty, value);
            }
        }
        public Point TerminalLineEndPoint
        {
            get { return (Point)GetValue(TerminalLineEndPointProperty); }
            set
            {
                SetValue(TerminalLineEndPointProperty, value);
            }
        }
        public Point Intersection
        {
            get { return (Point)GetValue(IntersectionProperty); }
            set
            {
                SetValue(IntersectionProperty, value);
            }
        }



        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up a style keyed by LineAngleShape itself
        /// rather than reuse ShapeContainer's style, so a matching style must exist for the control
        /// to get a template.
        /// </summary>
        static LineAngleShape()
        {

            DefaultStyleKeyProperty.OverrideMetadata(typeof(LineAngleShape),
                new FrameworkPropertyMetadata(typeof(LineAngleShape)));
        }



    }




}
