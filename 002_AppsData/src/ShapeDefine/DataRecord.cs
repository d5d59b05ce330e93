/*
 * A shape whose only added data is a Content string.
 */
using Dorderix.Xml;

namespace Apps.Data.ShapeDefine
{
    public class DataRecord : Shape
    {
        public string Content;
    }
}
