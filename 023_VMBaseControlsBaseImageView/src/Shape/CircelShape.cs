/*
 * Builds shape controls for circles and ellipses given in image pixels. It converts the centre and
 * radii to control units and copies stroke, fill, opacity and tooltip onto the control. Both
 * factories return null when the image size is zero. The ellipse version also rotates the finished
 * control around its own centre.
 */
using VMControls.RenderInterface;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VMBaseControls.Base.ImageView.Shape
{
    public class CircelShape : ShapeControlBase
    {
        static CircelShape()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CircelShape), new FrameworkPropertyMetadata(typeof(CircelShape)));
        }

        public static ShapeControlBase GetCircleGeometry(ICircle Circle, int ImageSourceWidth, int ImageSourceHeight, double ControlToImageRadio, double ThicknessScale)
        {
            if (ImageSourceWidth == 0 || ImageSourceHeight == 0) return null;

            var circleShape = new CircelShape();
            // The radius is only scaled, while the centre also gets +0.5 to sit on the pixel
            // centre. Example: centre (10,20), radius 5 and ratio 2 give centre (21,41) and radius
            // 10.
            double RadiusX = Circle.Radius * ControlToImageRadio;
            double X = (Circle.CenterPoint.X + 0.5) * ControlToImageRadio;
            double Y = (Circle.CenterPoint.Y + 0.5) * ControlToImageRadio;
            circleShape.geometry.AddGeometry(new EllipseGeometry()
            {
                RadiusX = RadiusX,
                RadiusY = RadiusX,
                Center = new Point(X, Y)
            });

            circleShape.Stroke = DrawShapeHelper.GetBrushByString(Circle.Stroke);
            var toolTip = new ToolTip();
            toolTip.Content = Circle.ToolTip;
            toolTip.StaysOpen = true;
            circleShape.ToolTip = toolTip;
            circleShape.Opacity = Circle.Opacity;
            circleShape.Fill = DrawShapeHelper.GetBrushByString(Circle.Fill);
            // Hit testing, and so the tooltip, is only on when tooltip text is present.
            circleShape.IsHitTestVisible = !string.IsNullOrEmpty(Circle.ToolTip);
            // Thickness is divided by the view scale so the outline keeps its on-screen width, and
            // the unscaled value is kept in BaseStrokeThickness.
            circleShape.StrokeThickness = Circle.StrokeThickness / ThicknessScale;
            circleShape.BaseStrokeThickness = Circle.StrokeThickness;
            return circleShape;
        }

        public static ShapeControlBase GetEllipseGeometry(IEllipse Ellipse, int ImageSourceWidth, int ImageSourceHeight, double ControlToImageRadio, double ThicknessScale)
        {
            if (ImageSourceWidth == 0 || ImageSourceHeight == 0) return null;

            var circleShape = new CircelShape();
            // MajorRadius always becomes the horizontal radius and MinorRadius the vertical one,
            // before any rotation.
            double RadiusX = Ellipse.MajorRadius * ControlToImageRadio;
            double RadiusY = Ellipse.MinorRadius * ControlToImageRadio;
            double X = (Ellipse.CenterPoint.X + 0.5) * ControlToImageRadio;
            double Y = (Ellipse.CenterPoint.Y + 0.5) * ControlToImageRadio;
            circleShape.geometry.AddGeometry(new EllipseGeometry()
            {
                RadiusX = RadiusX,
                RadiusY = RadiusY,
                Center = new Point(X, Y)
            });

            circleShape.Stroke = DrawShapeHelper.GetBrushByString(Ellipse.Stroke);
            var toolTip = new ToolTip();
            toolTip.Content = Ellipse.ToolTip;
            toolTip.StaysOpen = true;
            circleShape.ToolTip = toolTip;
            circleShape.Opacity = Ellipse.Opacity;
            circleShape.Fill = DrawShapeHelper.GetBrushByString(Ellipse.Fill);
            circleShape.IsHitTestVisible = !string.IsNullOrEmpty(Ellipse.ToolTip);
            circleShape.StrokeThickness = Ellipse.StrokeThickness / ThicknessScale;
            circleShape.BaseStrokeThickness = Ellipse.StrokeThickness;
            // Angle is in degrees, as RotateTransform uses. The centre of rotation is the ellipse
            // centre in control units, so the ellipse turns in place.
            TransformGroup group = new TransformGroup()
            {
                Children = new TransformCollection() { 
                    new RotateTransform(){
                        Angle = Ellipse.Angle,
                        CenterX = X,
                        CenterY = Y}
                }
            };
            circleShape.RenderTransform = group;
            return circleShape;
        }
    }
}
