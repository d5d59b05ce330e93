/*
 * A text shape with content, position, size and an integer font size; IMultiText groups these.
 */
using System.Windows;
namespace VMControls.RenderInterface
{
    public interface IText : IShape
    {
        string Content { get; }
        Point Position { get; }
        double Width { get; }
        double Height { get; }
        int FontSize { get; }
    }
}
