namespace Apps.Interface
{
    /// <summary>
    /// A rectangle result shape.
    /// </summary>
    public class DorderixRectangleShapeParameter : ShapeParameter
    {
    }
}
