/*
 * Describes a shape by its start and end points plus an IsThroughLine flag.
 */
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface ILine : IShape
    {
        Point StartPoint { get; }
        Point EndPoint { get; }
        bool IsThroughLine { get; }
    }
}
