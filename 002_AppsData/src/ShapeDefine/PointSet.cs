/*
 * Point-set shape whose Points list is created once and never replaced. PointNum and PointList
 * read that same list, so edits show through both.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows;
using Apps.Data.Common;
using Dorderix.Xml;
using VMControls.RenderInterface;

namespace Apps.Data.ShapeDefine
{
    public class PointSet : Shape,IPointSet
    {
        [XmlArray(ElementName = "Points"), XmlArrayItem(typeof(System.Windows.Point))]
        public List<System.Windows.Point> Points { get; } = new List<System.Windows.Point>();

        public int PointNum => Points.Count;

        public List<System.Windows.Point> PointList => Points;
    }
}
