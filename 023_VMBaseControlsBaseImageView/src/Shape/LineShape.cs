/*
 * Builds a LineShape for one ILine in control coordinates and copies its stroke, fill, opacity,
 * tooltip and thickness onto it. A through line is first extended to the image borders by
 * CalBoderPoint; when that returns false, the shape uses the line's own end points instead. Each
 * point is moved to its pixel centre and then multiplied by ControlToImageRadio.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.Shape
{
    public class LineShape : ShapeControlBase
    {
        public static ShapeControlBase GetLineGeometry(ILine line, Int32 ImageSourceWidth, Int32 ImageSourceHeight,Double ControlToImageRadio,Double ThicknessScale)
        {
            // A zero image size returns null rather than a shape, so callers must handle a missing
            // result.
            if (ImageSourceWidth == 0 || ImageSourceHeight == 0)
            {
                return null;
            }
            LineShape lineShape = new LineShape();
            Point p1 = new Point(0, 0);
            Point p2 = new Point(0, 0);
            bool flag = false;
            if (line.IsThroughLine)
            {
                Point borderPoint1, borderPoint2;
                flag = CalBoderPoint(new Point(line.StartPoint.X, line.StartPoint.Y), new Point(line.EndPoint.X, line.EndPoint.Y), ImageSourceWidth, ImageSourceHeight, out borderPoint1, out borderPoint2);

                if (flag)
                {
                    // Same pixel-centre shift and scaling as in the fallback below: a border point
                    // (0, 25) with ControlToImageRadio 2 becomes (1, 51).
                    p1.X = (borderPoint1.X + 0.5) * ControlToImageRadio;
                    p1.Y = (borderPoint1.Y+0.5) * ControlToImageRadio;
                    p2.X = (borderPoint2.X+0.5) * ControlToImageRadio;
                    p2.Y= (borderPoint2.Y+0.5) * ControlToImageRadio;
                }
            }            
            if (!flag)
            {
                p1.X = (line.StartPoint.X + 0.5) * ControlToImageRadio;
                p1.Y = (line.StartPoint.Y + 0.5) * ControlToImageRadio;
                p2.X = (line.EndPoint.X + 0.5) * ControlToImageRadio;
                p2.Y = (line.EndPoint.Y + 0.5) * ControlToImageRadio;
            }
            

            lineShape.geometry.AddGeometry(new LineGeometry
           {
               StartPoint = p1,
               EndPoint = p2
           });

            

            lineShape.Stroke = DrawShapeHelper.GetBrushByString(line.Stroke);
            ToolTip tip = new ToolTip();
            tip.Content = line.ToolTip;
            tip.StaysOpen = true;
            lineShape.ToolTip = tip;
            lineShape.Opacity = line.Opacity;
            lineShape.Fill = DrawShapeHelper.GetBrushByString(line.Fill);
            // Hit testing is on only when there is tooltip text, so lines without a tooltip let
            // mouse input pass through to what lies beneath.
            lineShape.IsHitTestVisible = !String.IsNullOrEmpty(line.ToolTip);
            // The drawn thickness is divided by ThicknessScale, and the unscaled value is kept in
            // BaseStrokeThickness: thickness 2 with ThicknessScale 4 draws at 0.5.
            lineShape.StrokeThickness = line.StrokeThickness / ThicknessScale;
            lineShape.BaseStrokeThickness = line.StrokeThickness;
            return lineShape;
        }

        static LineShape()
        {
            // Makes WPF look up the default style keyed by LineShape instead of the one for the
            // base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LineShape),
                new FrameworkPropertyMetadata(typeof(LineShape)));
        }


        /// <summary>
        /// Returns false only when both points coincide. Vertical and horizontal lines run straight
        /// across the full Height or Width. Any other line is written as y = k * x + b and
        /// intersected with the left, right, top and bottom borders, keeping the hits that lie
        /// within the image.
        /// </summary>
        private static Boolean CalBoderPoint(Point pt1, Point pt2, Int32 Width, Int32 Height, out Point borderPoint1, out Point borderPoint2)
        {
            borderPoint1 = new Point();
            borderPoint2 = new Point();
            if (pt1.X == pt2.X&&pt1.Y==pt2.Y)
            {
                return false;
            }

            if (pt1.X == pt2.X)
            {
                borderPoint1.X = pt1.X;
                borderPoint1.Y = 0;

                borderPoint2.X = pt1.X;
                borderPoint2.Y = Height;
            }
            else if (pt1.Y == pt2.Y)
            {
                borderPoint1.X = 0;
                borderPoint1.Y = pt1.Y;

                borderPoint2.X = Width;
                borderPoint2.Y = pt1.Y;
            }
            else
            {
                Point[] ptArr = new Point[4];
                Int32[] flags = { 1, 1, 1, 1 };

                Double k = 0;
                Double b = 0;

                // Slope and intercept through both points; the two branches above handle the cases
                // where this would divide by zero. E.g. (0, 0) and (10, 10) give k = 1 and b = 0.
                k = (pt1.Y - pt2.Y) / (pt1.X - pt2.X);
                b = pt2.Y - k * pt2.X;

                // With Width 100 and Height 50 and k = 1, b = 0, the candidates are left (0, 0),
                // right (100, 100) rejected, top (0, 0) and bottom (50, 50), so the loop yields
                // (0, 0) to (50, 50).
                ptArr[0].X = 0;
                ptArr[0].Y = b;
                if (ptArr[0].Y < 0 || ptArr[0].Y > Height)
                {
                    flags[0] = 0;
                }

                ptArr[1].X = Width;
                ptArr[1].Y = k * ptArr[1].X + b;
                if (ptArr[1].Y < 0 || ptArr[1].Y > Height)
                {
                    flags[1] = 0;
                }

                ptArr[2].Y = 0;
                ptArr[2].X = (ptArr[2].Y - b) / k;
                if (ptArr[2].X < 0 || ptArr[2].X > Width)
                {
                    flags[2] = 0;
                }

                ptArr[3].Y = Height;
                ptArr[3].X = (ptArr[3].Y - b) / k;
                if (ptArr[3].X < 0 || ptArr[3].X > Width)
                {
                    flags[3] = 0;
                }

                // The first valid candidate becomes borderPoint1. Because count stops at 1, each
                // later valid one other than borderPoint1 overwrites borderPoint2; a corner lies on
                // two borders, and its second hit is skipped.
                Int32 count = 0;

                for (var i = 0; i < 4; i++)
                {
                    if (flags[i] == 1)
                    {
                        switch (count)
                        {
                            case 0:
                                {
                                    borderPoint1.X = ptArr[i].X;
                                    borderPoint1.Y = ptArr[i].Y;
                                    count++;
                                    break;
                                }

                            case 1 when ptArr[i] != borderPoint1:
                                {
                                    borderPoint2.X = ptArr[i].X;
                                    borderPoint2.Y = ptArr[i].Y;
                                    break;
                                }

                        }
                    }
                }
            }
            return true;
        }
    }
}
