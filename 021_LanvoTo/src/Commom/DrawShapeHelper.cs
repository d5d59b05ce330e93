/*
 * Draws a list of shape records onto a DorderixImageView, passing each record's fields to the
 * matching create call on the view. The runtime type of the first record decides which call is
 * used. The list is also recorded in the view's ShapeDataList. Points and paths pack colour and
 * opacity into one ARGB int through XmlColorToInt. Micro points and outline points are queued on
 * the view and drawn together in one CreatPointK call, while a SimpleRect list replaces the view's
 * ShapeList outright.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Apps.Data.ShapeDefine;
using LanvoTo.ImageView;
using Rect = Apps.Data.ShapeDefine.Rect;
using Point = System.Windows.Point;
using MicroPoint = Apps.Data.ShapeDefine.MicroPoint;
using System.Drawing;

namespace LanvoTo.Commom
{
    public class DrawShapeHelper
    {
        /// <summary>
        /// Parses an HTML colour string into an ARGB int; an empty string gives 0 without being
        /// parsed.
        /// </summary>
        public static int XmlColorToInt(string xmlString)
        {
            if (xmlString != "")
            {
                return ColorTranslator.FromHtml(xmlString).ToArgb();
            }
            else
                return 0;
        }
        public static void DrawShapes(List<object> shapes, DorderixImageView imageView, object displayobj = null)
        {
            try
            {
                // A null or empty list, or a missing view, returns before anything is recorded or
                // drawn.
                if (!(shapes != null && shapes.Count >= 1) || imageView == null)
                {
                    return;
                }
                if (imageView.ShapeDataList == null)
                {
                    imageView.ShapeDataList = new List<object>();
                }

                // The whole list is stored as one entry and compared by reference, so calling
                // again with the same list does not add it twice.
                if (!imageView.ShapeDataList.Contains(shapes))
                {
                    imageView.ShapeDataList.Add(shapes);
                }

                // Only the first record's type picks the branch, and every record is then cast to
                // that type, so a list is expected to hold a single shape type.
                Type shapesType = shapes.FirstOrDefault().GetType();

                if (shapesType == typeof(Circle))
                {
                    foreach (var item1 in shapes)
                    {
                        var shapdata = item1 as Apps.Data.ShapeDefine.Circle;

                        imageView.CreatCircleE(shapdata.MajorRadius, shapdata.MinorRadius,
                                                shapdata.CenterX,
                                                shapdata.CenterY ,  //圆心                                                                               
                                                shapdata.Tips, shapdata.Color, shapdata.Opacity, shapdata.StrokeThickness, shapdata.FillColor);
                    }
                }

                else if (shapesType == typeof(Text))
                {
                    imageView.ClearShapesByData(displayobj);
                    // incrementY carries the offset below PositionY left by the previous
                    // CreatCharacterE call, so texts that share an anchor stack downward. Example:
                    // two texts at (10,20): the first draws at Y 20 and returns 35, leaving
                    // incrementY at 15; the second matches the previous position and draws at Y
                    // 35.
                    double incrementY = 0;
                    float perviousPositionY = 0, perviousPositionX = 0;
                    foreach (var item1 in shapes)
                    {
                        var shapdata = item1 as Text;
                        double temp = 0;
                        // A text at a different anchor starts at its own PositionY with no offset.
                        if (perviousPositionY == shapdata.PositionY && perviousPositionX == shapdata.PositionX)
                        {
                            temp = incrementY;
                        }
                        incrementY = imageView.CreatCharacterE(shapdata.Content,
                            shapdata.PositionX, shapdata.PositionY + temp, 0, shapdata.FontSize,
                            shapdata.Color, shapdata.Opacity, shapdata.PositionY + incrementY, shapdata.Width, shapdata.Height,
                            shapdata.Tips, false, displayobj);

                        incrementY -= shapdata.PositionY;
                        perviousPositionY = shapdata.PositionY;
                        perviousPositionX = shapdata.PositionX;
                    }
                }

                else if (shapesType == typeof(Line))
                {
                    foreach (var item1 in shapes)
                    {
                        var shapdata = item1 as Line;
                        imageView.CreateLineE(shapdata.StartLineX, shapdata.StartLineY, shapdata.EndLineX, shapdata.EndLineY, shapdata.Color,
                             shapdata.Tips, true, false, shapdata.Opacity, false,
                             shapdata.IsThroughLine, shapdata.StrokeThickness, false);
                    }
                }

                else if (shapesType == typeof(Rect))
                {
                    foreach (object rectdata in shapes)
                    {
                        var shapdata = rectdata as Rect;
                        imageView.CreatRectangleE(
                            shapdata.CenterX, shapdata.CenterY, shapdata.Width, shapdata.Height, shapdata.Angle, shapdata.Color,
                            shapdata.Tips, shapdata.Opacity, 0, shapdata.StrokeThickness, 0, null);
                    }
                }

                else if (shapesType == typeof(Apps.Data.ShapeDefine.Point))
                {
                    foreach (object pointData in (shapes))
                    {
                        var pointdata = pointData as Apps.Data.ShapeDefine.Point;
                        // Example: Color "#FF0000" with Opacity 0.5 keeps the RGB bits 0x00FF0000
                        // and puts (int)(0.5*255)=127 in the alpha byte, giving 0x7FFF0000.
                        int intColor = (XmlColorToInt(pointdata.Color) & 0x00ffffff) | (((int)(pointdata.Opacity * 255)) << 24);
                        imageView.CreatePointEE(new System.Windows.Point(pointdata.CenterX, pointdata.CenterY), intColor,
                           pointdata.Opacity, pointdata.Tips);
                    }
                }

                else if (shapesType == typeof(Outlinepoint))
                {
                    List<byte[]> outlineInfos = new List<byte[]>();

                    foreach (var item1 in shapes)
                    {
                        var outlinepoint = item1 as Outlinepoint;
                        // OK and NG colours are appended in list order for each record.
                        // ExternOpacity is overwritten on every pass, so the last record's opacity
                        // is the one kept.
                        imageView.ExternPoint_Buffer_OkColor.Add(XmlColorToInt(outlinepoint.ColorA));
                        imageView.ExternPoint_Buffer_NgColor.Add(XmlColorToInt(outlinepoint.NgColorA));
                        imageView.ExternOpacity = outlinepoint.Opacity;

                        if (outlinepoint.OutLineInfo != null)
                        {
                            outlineInfos.Add(outlinepoint.OutLineInfo.GetData());
                        }
                    }
                    // Union compares byte arrays by reference, so it only drops arrays that are
                    // already in the buffer; new outline data is appended after the existing
                    // entries.
                    imageView.ExternPoint_Buffer = (imageView.ExternPoint_Buffer ?? new List<byte[]>()).Union(outlineInfos).ToList();
                    // Drawing happens once, after all buffers for the batch are filled.
                    imageView.CreatPointK();
                }

                else if (shapesType == typeof(SimpleRect))
                {
                    // The list itself becomes the view's ShapeList, replacing whatever it held,
                    // and no per-record create call is made.
                    imageView.ShapeList = (shapes as List<object>);
                }

                else if (shapesType == typeof(MicroPoint))
                {
                    DrawMicroPoint(shapes, imageView);
                }

                else if (shapesType == typeof(Coordinate))
                {
                    foreach (var item1 in shapes)
                    {
                        var shapdata = item1 as Coordinate;
                        imageView.CreatAxis(shapdata.CenterX, shapdata.CenterY,
                            shapdata.CoorDXVecX, shapdata.CoorDXVecY,
                            shapdata.CoorDYVecX, shapdata.CoorDYVecY, null, shapdata.Color, shapdata.Opacity);
                    }
                }

                else if (shapesType == typeof(Apps.Data.ShapeDefine.Path))
                {
                    DrawPath(shapes, imageView);
                }

                else if (shapesType == typeof(LineAngle))
                {
                    // OfType skips any element that is not a LineAngle.
                    foreach (var lineangle in shapes.OfType<LineAngle>())
                    {
                        imageView.CreatAngle(lineangle, null, lineangle.Color, lineangle.Opacity);

                    }
                }

                else if (shapesType == typeof(Polygon))
                {
                    foreach (Polygon polygon in (shapes as List<object>).OfType<Polygon>())
                    {
                        imageView.CreatPolygon(polygon.PolygonPoints.ToList(), polygon.Tips, polygon.Color, polygon.Opacity,
                            polygon.FillColor, polygon.StrokeThickness);
                    }
                }




            }
            catch (Exception)
            {
                // Exceptions are rethrown unchanged and keep their original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Queues every micro point on the view with its packed ARGB colour, then calls CreatPointK
        /// once to draw the whole batch.
        /// </summary>
        private static void DrawMicroPoint(object shapes, DorderixImageView imageView)
        {
            int t = (shapes as List<object>).Count;
            for (int i = 0; i < t; i++)
            {
                var shdata = ((shapes as List<object>))[i] as MicroPoint;
                imageView.AddNewPointK(shdata.CenterX, shdata.CenterY, XmlColorToInt(shdata.Color) & 0x00ffffff | (((int)(shdata.Opacity * 255)) << 24));
               
            }
            imageView.CreatPointK();
        }

        /// <summary>
        /// Draws a marker at each path point and, between consecutive points, a line that covers
        /// only the middle of the gap, leaving space around each marker.
        /// </summary>
        private static void DrawPath(object shapes, DorderixImageView imageView)
        {
            // The segment runs from 0.2 to 0.8 of the way to the next point. Example: from (0,0)
            // to (10,0), it runs from (2,0) to (8,0).
            float radiusMinus = 0.8f;

            int count = (shapes as List<object>).Count;
            for (int i = 0; i < count; i++)
            {
                var shapdata = (shapes as List<object>)[i] as Apps.Data.ShapeDefine.Path;

                float currentX = shapdata.CenterX;
                float currentY = shapdata.CenterY;
                // The last point has no successor, so it gets a marker but no line.
                if (i + 1 < count)
                {
                    // The segment takes its colour from the next point and its opacity from the
                    // current one.
                    var shapdataNext = (shapes as List<object>)[i + 1] as Apps.Data.ShapeDefine.Path;
                    double xadd = shapdataNext.CenterX - currentX;
                    double yadd = shapdataNext.CenterY - currentY;
                    //绘制箭头
                    imageView.CreateLineE(currentX + (1 - radiusMinus) * xadd,
                        currentY + (1 - radiusMinus) * yadd,
                        currentX + xadd * radiusMinus,
                        currentY + radiusMinus * yadd,
                        shapdataNext.Color,
                        null, true, true, shapdata.Opacity, true, false, 1, false);
                }

                //绘制点
                int intColor = (((int)(shapdata.Opacity * 255)) << 24);
                // Uses the same packing as the Point branch: RGB comes from Color and alpha from
                // Opacity*255.
                intColor = (XmlColorToInt(shapdata.Color) & 0x00ffffff) | intColor;
                imageView.CreatePointEE(new System.Windows.Point(currentX, currentY), intColor,
                        shapdata.Opacity, shapdata.Tips);
            }
        }
    }
}
