/*
 * Describes a shape by its center, major and minor radii, and an angle, with IShape styling.
 */
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IEllipse : IShape
    {
        Point CenterPoint { get; }

        double MajorRadius { get; }

        double MinorRadius { get; }

        double Angle { get; }
    }
}
