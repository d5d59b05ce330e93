/*
 * Polyline shape holding one fixed list of points. The count and list properties read it live, so
 * adding a point raises the count at once.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Apps.Data.Common;
using Dorderix.Xml;
using VMControls.RenderInterface;
using System.Windows;

namespace Apps.Data.ShapeDefine
{
    public class Polyline : Shape,IPolyline
    {
        [XmlArray(ElementName = "PolylinePoints"), XmlArrayItem(typeof(System.Windows.Point))]
        public List<System.Windows.Point> PolylinePoints { get; } = new List<System.Windows.Point>();

        public int PolylinePointNum => PolylinePoints.Count;

        public List<System.Windows.Point> PolylinePointList => PolylinePoints;
    }
}
