/*
 * Draws a two-axis coordinate marker. From a centre point in image pixels, it draws an X and a Y
 * axis along the given direction vectors, puts an arrow head at each tip and places an X or Y
 * letter outline there. All lines, barbs and letter outlines go into the one shared geometry, so
 * the control renders them together. The factory returns null if the image size is zero or if
 * either direction vector can't be normalised.
 */
using VMControls.RenderInterface;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VMBaseControls.Base.ImageView.Shape
{
    public class CoordinateShape : ShapeControlBase
    {
        private const double RATIO = 0.05;
        private const int MIN_POINT_COUNT = 3;
        static CoordinateShape()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CoordinateShape), new FrameworkPropertyMetadata(typeof(CoordinateShape)));
        }

        public static ShapeControlBase GetCoordinate(ICoordinateShape coordinate, int ImageSourceWidth, int ImageSourceHeight, double ControlToImageRadio, double ThicknessScale)
        {
            if (ImageSourceWidth == 0 || ImageSourceHeight == 0) return null;
            var coordinateShape = new CoordinateShape();
            var center = new Point((coordinate.CenterPoint.X + 0.5) * ControlToImageRadio,
                (coordinate.CenterPoint.Y + 0.5) * ControlToImageRadio);

            var vectorX = new Vector(coordinate.VectorX.X, coordinate.VectorX.Y);
            vectorX.Normalize();
            // Normalising a zero-length vector yields NaN components, so a zero direction gives no
            // shape.
            if (double.IsNaN(vectorX.X) || double.IsNaN(vectorX.Y)) return null;
            // Both axes get this length, taken from the image width only. Example: width 1000 and
            // ratio 0.5 give 0.05*1000*0.5 = 25 control units.
            double ratio = RATIO * ImageSourceWidth * ControlToImageRadio;
            var xPoint_X = center + vectorX * ratio;
            var vectorY = new Vector(coordinate.VectorY.X, coordinate.VectorY.Y);
            vectorY.Normalize();

            if (double.IsNaN(vectorY.X) || double.IsNaN(vectorY.Y)) return null;
            var yPoint_Y = center + vectorY * ratio;

            coordinateShape.geometry.AddGeometry(new LineGeometry(center, xPoint_X));
            coordinateShape.geometry.AddGeometry(new LineGeometry(center, yPoint_Y));
            CreateArrow(center, xPoint_X, ControlToImageRadio, coordinateShape);
            CreateArrow(center, yPoint_Y, ControlToImageRadio, coordinateShape);

            // Each letter is built with its top-left corner at its axis tip.
            var textX = CreateText("X", xPoint_X);
            var textY = CreateText("Y", yPoint_Y);
            coordinateShape.geometry.AddGeometry(textX);
            coordinateShape.geometry.AddGeometry(textY);
            coordinateShape.Stroke = DrawShapeHelper.GetBrushByString(coordinate.Stroke);
            var toolTip = new ToolTip();
            toolTip.Content = coordinate.ToolTip;
            toolTip.StaysOpen = true;
            coordinateShape.ToolTip = toolTip;

            coordinateShape.Opacity = coordinate.Opacity;
            // Fill uses the stroke colour, so the filled letter outlines match the axis lines.
            coordinateShape.Fill = DrawShapeHelper.GetBrushByString(coordinate.Stroke);
            coordinateShape.IsHitTestVisible = !string.IsNullOrEmpty(coordinate.ToolTip);
            // Drawn thickness follows the view scale as in the other shapes, and
            // BaseStrokeThickness keeps the original value.
            coordinateShape.StrokeThickness = coordinate.StrokeThickness / ThicknessScale;
            coordinateShape.BaseStrokeThickness = coordinate.StrokeThickness;
            return coordinateShape;
        }

        /// <summary>
        /// Builds the same arrow head as for arrow paths: two 45-degree barbs, each 10 units per
        /// unit of ratio long, at endPoint and opening back toward startPoint.
        /// </summary>
        private static void CreateArrow(Point startPoint, Point endPoint,
            double ControlToImageRadio, CoordinateShape coordinateShape)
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

            coordinateShape.geometry.AddGeometry(new LineGeometry(endPoint, m1));

            rotate = new RotateTransform();
            rotate.CenterX = endPoint.X;
            rotate.CenterY = endPoint.Y;
            rotate.Angle = -45;
            Point m2 = rotate.Transform(p);  //真实的线端点

            coordinateShape.geometry.AddGeometry(new LineGeometry(endPoint, m2));
        }

        /// <summary>
        /// Turns the text into an outline geometry so it scales and draws with the shape. Only the
        /// geometry is kept, so the brush given to FormattedText plays no part in how the letter is
        /// painted.
        /// </summary>
        private static Geometry CreateText(string text, Point position)
        {
            var fontStyle = FontStyles.Normal;

            var fontWeight = FontWeights.Bold;

            int fontSize = 12;

            FormattedText originalText = new FormattedText(text, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(new FontFamily("Times New Roman"), fontStyle, fontWeight, FontStretches.Normal), fontSize, Brushes.Red);

            Geometry ft = originalText.BuildGeometry(position);
            return ft;
        }
    }
}
