/*
 * Plain rectangle implementing IRect with read-write members that go straight to the fields, so
 * writes through the interface raise no PropertyChanged.
 */
using Apps.Interface;
namespace Apps.Data.ShapeDefine
{
    public class SimpleRect : Shape, IRect
    {
        public float Width;
        public float Height;
        public float Angle;

        float IRect.CenterX { get => CenterX; set => CenterX = value; }
        float IRect.CenterY { get => CenterY; set => CenterY = value; }
        float IRect.Width { get => Width; set => Width = value; }
        float IRect.Height { get => Height; set => Height = value; }
        float IRect.Angle { get => Angle; set => Angle = value; }
    }
}
