/*
 * A shape that carries only an array of column values, Colume.
 */
using Dorderix.Xml;

namespace Apps.Data.ShapeDefine
{
    public class DataList : Shape
    {
        public object[] Colume;
    }
}
