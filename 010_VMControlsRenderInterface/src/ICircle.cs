/*
 * Describes a shape by a center point and a radius, with IShape styling.
 */
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface ICircle : IShape
    {
        Point CenterPoint { get; }
        double Radius { get; }
    }
}
