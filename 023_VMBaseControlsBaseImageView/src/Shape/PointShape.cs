/*
 * Draws an image point as a small cross made of a vertical and a horizontal line in control
 * coordinates. GetPointGeometry builds the shape from an IPoint and records the center and the raw
 * thickness. ChangeThickness later rebuilds the cross from those stored values, so the arms get
 * shorter as ThicknessScale grows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.Shape
{
    public class PointShape : ShapeControlBase
    {
        /// <summary>
        /// Half-length of each arm per unit of stroke thickness: each line reaches WIDTH_BASE *
        /// StrokeThickness / scale on both sides of the center.
        /// </summary>
        const double WIDTH_BASE = 3;
        public static System.Windows.Shapes.Shape GetPointGeometry(IPoint point, int ImageSourceWidth, int ImageSourceHeight, double ControlToImageRadio, double ThicknessScale)
        {
            PointShape pointShape = new PointShape();
            double scale = 1;
            // No shape is made while the image size is unknown. Below, a ThicknessScale of 0 is
            // treated as 1 so the arm length and thickness are never divided by zero.
            if (ImageSourceWidth == 0 || ImageSourceHeight == 0)
            {
                return null;
            }

            if (ThicknessScale != 0)
            {
                scale = ThicknessScale;
            }

            // yPath and xPath both refer to the same inherited geometry, so both lines end up in
            // one PathGeometry. Example: point (10, 20) with ratio 2, thickness 1 and scale 1
            // gives center (21, 41), a vertical line from (21, 38) to (21, 44) and a horizontal
            // one from (18, 41) to (24, 41).
            PathGeometry yPath = pointShape.geometry;
            yPath.AddGeometry(new LineGeometry()
            {
                StartPoint = new Point((point.Point.X + 0.5) * ControlToImageRadio, (point.Point.Y + 0.5) * ControlToImageRadio - point.StrokeThickness * WIDTH_BASE / scale),
                EndPoint = new Point((point.Point.X + 0.5) * ControlToImageRadio, (point.Point.Y + 0.5) * ControlToImageRadio + point.StrokeThickness * WIDTH_BASE / scale)
            });
            PathGeometry xPath = pointShape.geometry;
            xPath.AddGeometry(new LineGeometry()
            {
                StartPoint = new Point((point.Point.X + 0.5) * ControlToImageRadio - point.StrokeThickness * WIDTH_BASE / scale, (point.Point.Y + 0.5) * ControlToImageRadio),
                EndPoint = new Point((point.Point.X + 0.5) * ControlToImageRadio + point.StrokeThickness * WIDTH_BASE / scale, (point.Point.Y + 0.5) * ControlToImageRadio)
            });
            pointShape.Stroke = DrawShapeHelper.GetBrushByString(point.Stroke);
            ToolTip tooltip = new ToolTip();
            tooltip.Content = point.ToolTip;
            tooltip.StaysOpen = true;
            pointShape.ToolTip = tooltip;
            pointShape.Opacity = point.Opacity;
            pointShape.Fill = DrawShapeHelper.GetBrushByString(point.Fill);
            // The shape takes mouse input only when there is tooltip text to show.
            pointShape.IsHitTestVisible = !String.IsNullOrEmpty(point.ToolTip);
            pointShape.StrokeThickness = point.StrokeThickness / scale;
            // The unscaled thickness is kept so SetLineGeometry can recompute the arm length. It
            // is set before the image size, so if it triggers ChangeThickness here,
            // SetLineGeometry returns early on the zero width and the cross built above stays.
            pointShape.BaseStrokeThickness = point.StrokeThickness;
            pointShape.ControlToImageRadio = ControlToImageRadio;
            pointShape.ImageSourceWidth = ImageSourceWidth;
            pointShape.ImageSourceHeight = ImageSourceHeight;
            // CenterPoint stays in image coordinates; SetLineGeometry multiplies it by
            // ControlToImageRadio again on every rebuild.
            pointShape.CenterPoint = point.Point;
            return pointShape;
        }

        public Point CenterPoint { get; set; }

        protected override void ChangeThickness()
        {
            base.ChangeThickness();

            SetLineGeometry();
        }
        /// <summary>
        /// Clears the geometry and redraws the cross with the same formula as GetPointGeometry,
        /// using BaseStrokeThickness and the current ThicknessScale. It does nothing while either
        /// image dimension is 0.
        /// </summary>
        private void SetLineGeometry()
        {
            double scale = 1;
            if (ImageSourceWidth == 0 || ImageSourceHeight == 0)
            {
                return;
            }

            if (ThicknessScale != 0)
            {
                scale = ThicknessScale;
            }
            geometry.Clear();
            PathGeometry yPath = geometry;
            yPath.AddGeometry(new LineGeometry()
            {
                StartPoint = new Point((CenterPoint.X + 0.5) * ControlToImageRadio, (CenterPoint.Y + 0.5) * ControlToImageRadio - BaseStrokeThickness * WIDTH_BASE / scale),
                EndPoint = new Point((CenterPoint.X + 0.5) * ControlToImageRadio, (CenterPoint.Y + 0.5) * ControlToImageRadio + BaseStrokeThickness * WIDTH_BASE / scale)
            });
            PathGeometry xPath = geometry;
            xPath.AddGeometry(new LineGeometry()
            {
                StartPoint = new Point((CenterPoint.X + 0.5) * ControlToImageRadio - BaseStrokeThickness * WIDTH_BASE / scale, (CenterPoint.Y + 0.5) * ControlToImageRadio),
                EndPoint = new Point((CenterPoint.X + 0.5) * ControlToImageRadio + BaseStrokeThickness * WIDTH_BASE / scale, (CenterPoint.Y + 0.5) * ControlToImageRadio)
            });
        }
        static PointShape()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PointShape), new FrameworkPropertyMetadata(typeof(PointShape)));
        }
    }

}
