/*
 * Builds a rectangle shape from an IRectangle given by its center and size, then skews and rotates
 * it about its own center.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.Shape
{
    public class RectShape : ShapeControlBase
    {
        public static ShapeControlBase GetRectGeometry(IRectangle Rect,int ImageSourceWidth,int ImageSourceHeight, double ControlToImageRadio, double ThicknessScale)
        {
            if (ImageSourceWidth==0||ImageSourceHeight==0)
            {
                return null;
            }
            RectShape rectShape=new RectShape();
            // The left and top edges are the center minus half the size, shifted by half a pixel
            // and scaled. Example: center (10, 10), size 4 x 2 and ratio 2 give left 17, top 19,
            // width 8 and height 4.
            double rectLeft = (Rect.CenterPoint.X - Rect.Width / 2 + 0.5) * ControlToImageRadio;
            double rectTop=(Rect.CenterPoint.Y - Rect.Height / 2 + 0.5) * ControlToImageRadio;
            double rectWidth=Rect.Width*ControlToImageRadio;
            double rectHeight = Rect.Height * ControlToImageRadio;
            rectShape.geometry.AddGeometry(new RectangleGeometry() 
            { 
                Rect = new Rect(rectLeft,
                    rectTop,
                    rectWidth, 
                    rectHeight)
                
            });
            rectShape.Stroke = DrawShapeHelper.GetBrushByString(Rect.Stroke);
            ToolTip tooltip = new ToolTip();
            tooltip.Content = Rect.ToolTip;
            tooltip.StaysOpen = true;
            rectShape.Opacity = Rect.Opacity;
            rectShape.ToolTip = tooltip;
            rectShape.StrokeThickness = Rect.StrokeThickness / ThicknessScale;
            rectShape.BaseStrokeThickness = Rect.StrokeThickness;
            // Skew and rotation both pivot on the rectangle center, which is (21, 21) in the
            // example above. The TransformGroup applies its children in order, so the skew comes
            // before the rotation.
            TransformGroup transforms = new TransformGroup()
            {
                Children = new TransformCollection(){
                    new SkewTransform(){AngleX=Rect.SkewAngleX,AngleY=Rect.SkewAngleY,
                    CenterX=rectLeft+rectWidth/2,
                    CenterY=rectTop+rectHeight/2},
                    new RotateTransform(){Angle=Rect.Angle,
                    CenterX=rectLeft+rectWidth/2,
                    CenterY=rectTop+rectHeight/2}
                }
            };
            rectShape.RenderTransform = transforms;
            // Hit testing is on only when there is tooltip text to show.
            rectShape.IsHitTestVisible = !String.IsNullOrEmpty(Rect.ToolTip);
            rectShape.Fill=DrawShapeHelper.GetBrushByString(Rect.Fill);
            return rectShape;

        }
        static RectShape()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RectShape), new FrameworkPropertyMetadata(typeof(RectShape)));
        }
    }
}
