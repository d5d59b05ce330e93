/*
 * A shape that adds a single float, VerticalAxis, to the base.
 */
using Dorderix.Xml;

namespace Apps.Data.ShapeDefine
{
    public class Datachart : Shape
    {
        public float VerticalAxis;

    }
}
