namespace Apps.Interface
{
    /// <summary>
    /// A rotated rectangle in image pixels: centre, size and angle in degrees.
    /// </summary>
    public interface IRect
    {
        float CenterX { get; set; }
        float CenterY { get; set; }
        float Width { get; set; }
        float Height { get; set; }
        float Angle { get; set; }
    }
}
