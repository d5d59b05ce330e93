/*
 * Shared shape styling: opacity, stroke and fill strings, stroke thickness and tooltip.
 */
namespace VMControls.RenderInterface
{
    public interface IShape
    {
        double Opacity { get; }
        string Stroke { get; }
        string Fill { get; }
        double StrokeThickness { get; }
        string ToolTip { get; }
    }
}
