/*
 * Polygon shape whose points for the renderer are PolygonPoints only. PointNum and the X and Y
 * arrays are separate fields that this class neither fills nor keeps in step with the list.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows;
using Apps.Data.Common;
using Dorderix.Xml;
using VMControls.RenderInterface;

namespace Apps.Data.ShapeDefine
{
    public class Polygon : Shape,IPolygon
    {
        public int PointNum;
        public System.Array PointXArray;
        public System.Array PointYArray;

        [XmlArray(ElementName = "Points"), XmlArrayItem(typeof(System.Windows.Point))]
        public List<System.Windows.Point> PolygonPoints { get; } = new List<System.Windows.Point>();


        List<System.Windows.Point> IPolygon.Points => PolygonPoints;
    }
}
