namespace Apps.Interface
{
    /// <summary>
    /// Kind of a path segment: a straight line or an arc through three points.
    /// </summary>
    public enum ShapeType
    {
        Line,
        Circle,
    }
}
