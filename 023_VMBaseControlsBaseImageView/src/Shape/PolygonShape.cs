/*
 * Draws a closed polygon from image-space points as one path, mapping each vertex to its pixel
 * center in control space.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.Shape
{
    public class PolygonShape : ShapeControlBase
    {
        const int MIN_POINT_COUNT = 3;
        PolyLineSegment polyLineSegment = new PolyLineSegment();
        PathFigure figure = new PathFigure() { IsClosed = true };
        /// <summary>
        /// Nests polyLineSegment in the closed figure and that figure in a PathGeometry added to
        /// geometry, so the factory only has to set the start point and the points.
        /// </summary>
        public PolygonShape()
        {
            #region 设置其它
            PathGeometry pathGeometry = new PathGeometry();
            figure.Segments.Add(polyLineSegment);
            pathGeometry.Figures.Add(figure);
            geometry.AddGeometry(pathGeometry);
            #endregion
        }
        public static ShapeControlBase GetPolygonShape(IPolygon polygon, int ImageSourceWidth, int ImageSourceHeight, double ControlToImageRadio, double ThicknessScale)
        {
            if (ImageSourceWidth == 0 || ImageSourceHeight == 0)
            {
                return null;
            }

            var points = polygon.Points;
            // A polygon needs at least three points; fewer, or a null list, gives no shape, as
            // does a zero image size.
            if (points == null || points.Count < MIN_POINT_COUNT)
            {
                return null;
            }

            PolygonShape polygonShape = new PolygonShape();

            // Each vertex moves to the center of its pixel and is scaled; for example, (4, 3) at
            // ratio 2 becomes (9, 7). The first point is both StartPoint and the first polyline
            // point, and IsClosed draws the edge back to it.
            var scaledPoints = points.Select(p => new Point((p.X + 0.5) * ControlToImageRadio, (p.Y + 0.5) * ControlToImageRadio)).ToList();

            polygonShape.figure.StartPoint = scaledPoints[0];
            polygonShape.polyLineSegment.Points = new PointCollection(scaledPoints);

            polygonShape.Stroke = DrawShapeHelper.GetBrushByString(polygon.Stroke);
            ToolTip tooltip = new ToolTip();
            tooltip.Content = polygon.ToolTip;
            tooltip.StaysOpen = true;
            polygonShape.ToolTip = tooltip;
            polygonShape.Opacity = polygon.Opacity;
            polygonShape.Fill = DrawShapeHelper.GetBrushByString(polygon.Fill);
            polygonShape.IsHitTestVisible = !String.IsNullOrEmpty(polygon.ToolTip);

            // The drawn thickness is the raw value divided by ThicknessScale, while
            // BaseStrokeThickness keeps the raw value.
            polygonShape.StrokeThickness = polygon.StrokeThickness / ThicknessScale;
            polygonShape.BaseStrokeThickness = polygon.StrokeThickness;

            return polygonShape;
        }
        static PolygonShape()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PolygonShape), new FrameworkPropertyMetadata(typeof(PolygonShape)));
        }
    }
}
