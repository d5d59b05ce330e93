/*
 * Turns a polyline of image-pixel points into one WPF shape control drawn as a chain of arrows.
 * GetSegmentData walks each pair of neighbouring points and adds a shortened line between them in
 * control units. CreateArrow then adds two barbs at that line's end to the same geometry, so the
 * lines and heads render as one figure. Stroke, fill, opacity and tooltip are then copied from the
 * source object.
 */
using VMControls.RenderInterface;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VMBaseControls.Base.ImageView.Shape
{
    public class ArrowPathShape : ShapeControlBase
    {
        static ArrowPathShape()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ArrowPathShape), new FrameworkPropertyMetadata(typeof(ArrowPathShape)));
        }

        public static ShapeControlBase GetSegmentData(IArrowPath arrowPath, int ImageSourceWidth, int ImageSourceHeight, double ControlToImageRadio, double ThicknessScale)
        {
            var arrowPathShape = new ArrowPathShape();
            var points = arrowPath.Points;
            // Null points or a zero image size give null, and a single point gives a shape with no
            // lines.
            if (points == null || ImageSourceWidth == 0 || ImageSourceHeight == 0) return null;
            // Each line keeps only the middle of its segment, from 20% to 80% along, so
            // neighbouring arrows don't touch.
            float radio = 0.8f;
            int count = points.Count;
            for (int i = 0; i < count; i++)
            {
                Point p = points[i];

                double x = p.X;
                double y = p.Y;

                if (i + 1 < count)
                {
                    var nextPoint = points[i + 1];

                    var detaX = nextPoint.X - x;
                    var detaY = nextPoint.Y - y;

                    // The +0.5 moves to the pixel centre before scaling. Example: from (0,0) to
                    // (10,0) at ratio 1, the start x is 2.5 and the end x is 8.5.
                    double nextX = (x + (1f - radio) * detaX + 0.5) * ControlToImageRadio;
                    double nextY = (y + (1f - radio) * detaY + 0.5) * ControlToImageRadio;

                    // detaX and detaY are reused here and now hold the end point, not the
                    // difference.
                    detaX = (x + detaX * radio + 0.5) * ControlToImageRadio;
                    detaY = (y + radio * detaY + 0.5) * ControlToImageRadio;

                    Point startPoint = new Point(nextX, nextY);
                    Point endPoint = new Point(detaX, detaY);

                    arrowPathShape.geometry.AddGeometry(new LineGeometry(startPoint, endPoint));

                    CreateArrow(arrowPathShape, startPoint, endPoint, ControlToImageRadio);
                }
            }
            arrowPathShape.Stroke = DrawShapeHelper.GetBrushByString(arrowPath.Stroke);
            var toolTip = new ToolTip();
            toolTip.Content = arrowPath.ToolTip;
            toolTip.StaysOpen = true;
            arrowPathShape.ToolTip = toolTip;
            arrowPathShape.Opacity = arrowPath.Opacity;
            arrowPathShape.Fill = DrawShapeHelper.GetBrushByString(arrowPath.Fill);
            // Hit testing, and so the tooltip, is only on when tooltip text is present.
            arrowPathShape.IsHitTestVisible = !string.IsNullOrEmpty(arrowPath.ToolTip);
            // Thickness is divided by the view scale so it keeps its on-screen width, and
            // BaseStrokeThickness keeps the unscaled value.
            arrowPathShape.StrokeThickness = arrowPath.StrokeThickness / ThicknessScale;
            arrowPathShape.BaseStrokeThickness = arrowPath.StrokeThickness;
            return arrowPathShape;
        }

        /// <summary>
        /// Each barb is 10 units per unit of ratio long and lies 45 degrees to either side of the
        /// direction back toward startPoint. Example: with start (0,0), end (10,0) and ratio 1, p
        /// becomes (0,0) and the barb ends fall near (2.93, ±7.07).
        /// </summary>
        private static void CreateArrow(ArrowPathShape customShape, Point startPoint, Point endPoint,
            double ControlToImageRadio)
        {
            double length = 10 * ControlToImageRadio;

            //根据终点坐标和起点坐标算出直线斜率。
            double angle = Math.Atan2(startPoint.Y - endPoint.Y, startPoint.X - endPoint.X);
            angle = angle * 180 / Math.PI;

            RotateTransform rotate = new RotateTransform();
            rotate.CenterX = endPoint.X;
            rotate.CenterY = endPoint.Y;
            rotate.Angle = angle;

            Point p = new Point(endPoint.X + length, endPoint.Y);
            //执行给定旋转
            p = rotate.Transform(p);

            rotate = new RotateTransform();
            rotate.CenterX = endPoint.X;
            rotate.CenterY = endPoint.Y;
            rotate.Angle = 45;
            Point m1 = rotate.Transform(p);  //真实的线端点

            customShape.geometry.AddGeometry(new LineGeometry(endPoint, m1));

            rotate = new RotateTransform();
            rotate.CenterX = endPoint.X;
            rotate.CenterY = endPoint.Y;
            rotate.Angle = -45;
            Point m2 = rotate.Transform(p);  //真实的线端点

            customShape.geometry.AddGeometry(new LineGeometry(endPoint, m2));
        }
    }
}
