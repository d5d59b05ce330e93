/*
 * Describes a shape made of two segments given by their endpoints, plus an intersection point and
 * an angle, with IShape styling.
 */
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IAngleShape : IShape
    {
        Point InitialLineStartPoint { get; }

        Point InitialLineEndPoint { get; }

        Point TerminalLineStartPoint { get; }

        Point TerminalLineEndPoint { get; }

        Point Intersection { get; }

        double Angle { get; }
    }
}
