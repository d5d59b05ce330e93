/*
 * Describes a shape by a center point and two points named VectorX and VectorY.
 */
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface ICoordinateShape : IShape
    {
        Point CenterPoint { get; }
        Point VectorX { get; }
        Point VectorY { get; }
    }
}
