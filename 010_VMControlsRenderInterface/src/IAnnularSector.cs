/*
 * Describes a shape by its center, outer and inner radii, start angle and angle range, with IShape
 * styling.
 */
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IAnnularSector : IShape
    {
        Point CenterPoint { get; }

        double OuterRadius { get; }

        double InnerRadius { get; }

        double StartAngle { get; }

        double AngleRange { get; }
    }
}
