/*
 * A shape given by its center, width, height and angle, plus skew angles for X and Y, with IShape
 * styling.
 */
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IRectangle : IShape
    {
        Point CenterPoint { get; }
        double Width { get; }
        double Height { get; }
        double Angle { get; }
        double SkewAngleX { get; }
        double SkewAngleY { get; }
    }
}
