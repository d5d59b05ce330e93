/*
 * A single path point shape, plus a helper that joins a list of such points into one ArrowPath
 * polyline.
 */
using System.Xml.Serialization;
using Dorderix.Xml;
using System;
using System.Collections.Generic;
using VMControls.RenderInterface;
using System.Windows;

namespace Apps.Data.ShapeDefine
{
    public class Path : Shape, IPoint
    {
        #region Methods
        /// <summary>
        /// Returns null for a null list or fewer than two entries. Otherwise it copies color,
        /// thickness and opacity from the first entry and appends each entry's center in order, so
        /// centers (0,0), (5,0) and (5,5) become three points. Every entry must be a Path.
        /// </summary>
        public static ArrowPath GetArrowPath(List<object> paths)
        {
            if (paths == null || paths.Count < 2)
                return null;

            ArrowPath path = new ArrowPath();
            path.Color = (paths[0] as Path).Color;
            path.StrokeThickness = (paths[0] as Path).StrokeThickness;
            path.Opacity = (paths[0] as Path).Opacity;

            for (int i = 0; i < paths.Count; i++)
            {
                Path arrow = paths[i] as Path;
                path.Points.Add(new System.Windows.Point(arrow.CenterX, arrow.CenterY));
            }
            return path;
        }
        #endregion

        System.Windows.Point IPoint.Point => new System.Windows.Point(CenterX, CenterY);
    }

    public class ArrowPath : Shape, IArrowPath
    {
        [XmlArray(ElementName = "Points"), XmlArrayItem(typeof(System.Windows.Point))]
        public List<System.Windows.Point> Points { get; } = new List<System.Windows.Point>();
    }
}
