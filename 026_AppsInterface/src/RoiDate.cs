namespace Apps.Interface
{
    /// <summary>
    /// The size and place of a region, as reported when a frame or circle is resized.
    /// </summary>
    public class RoiDate
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double Angle { get; set; }
        public double MaxRadius { get; set; }
        public double MinRadius { get; set; }
    }
}
