/*
 * Saves images to disk, either as raw pixel data or with vector overlay shapes drawn on top. The
 * pixel data is converted to an OpenCV Mat, optionally stacked above a scaled control snapshot,
 * encoded according to the file extension, and written out. Every public save entry point either
 * queues work onto one shared TaskFactory or runs the same private worker on the caller's thread,
 * and the arguments travel as an anonymous object that the worker reads back through dynamic. Each
 * worker first runs CheckData, then bytesToMat, then the Mat drawing extensions, then
 * GetImageEncoding and finally WriteByteToFile. Failures are reported through the static
 * ErrorEvent, and SaveImageCompressionRatio is shared state that is read at every encode.
 */
using Apps.Localization;
using DaltaNor.Common;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Threading.Tasks;
using VM.Utility;
using VMControls.RenderInterface;

namespace Apps.Data.Common
{
    public static class ImageSaveOpenCvHelper
    {
        /// <summary>
        /// Raised with a null sender and the caught exception. The save workers and the byte
        /// conversion helpers rethrow after raising it, while WriteByteToFile swallows the
        /// exception and returns false instead.
        /// </summary>
        public static event System.EventHandler<ErrorEventArgs> ErrorEvent;
        /// <summary>
        /// Read by GetImageEncoding at each encode, so a change affects every later save, including
        /// saves already queued. JPEG takes the value as quality, so 70 gives quality 70. PNG takes
        /// value*9/100 as the compression level, so 70 gives level 6. For JPEG a larger value means
        /// higher quality; for PNG it means stronger compression.
        /// </summary>
        public static int SaveImageCompressionRatio = 70;
        private static readonly TaskFactory factory = null;

        static ImageSaveOpenCvHelper()
        {
            // The single factory is built once, before the class is first used. Its scheduler is
            // created with a concurrency level of 1, and every asynchronous save below is queued
            // through it.
            factory = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(1));//设置只开启一个线程池任务
        }

        #region 原图保存图片

        /// <summary>
        /// Returns as soon as the work is queued. The Task is discarded, so the caller learns of a
        /// failure only through ErrorEvent.
        /// </summary>
        public static void SaveRawImage(string saveName, IImageData imageData)
        {
            // The StartNew overload that takes a state object is used. The anonymous object's
            // property names must stay saveName and imageData, because the worker reads them by
            // name at run time.
            factory.StartNew(SaveRawImage,
                    new
                    {
                        saveName,
                        imageData,
                    },
                    TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Runs the same worker on the calling thread, so exceptions propagate to the caller after
        /// ErrorEvent has been raised.
        /// </summary>
        public static void SaveRawImageSyn(string saveName, IImageData imageData)
        {
            SaveRawImage(new
            {
                saveName,
                imageData
            });
        }

        private static void SaveRawImage(object o)
        {
            // The members are resolved dynamically from the anonymous state object. A renamed or
            // missing property fails only at run time, inside the try, and is reported like any
            // other error.
            var saveName = (string)((dynamic)o).saveName;
            var imageData = (IImageData)((dynamic)o).imageData;
            try
            {
                // CheckData must run before the conversion: it may fill imageData.Buffer from
                // shared memory, and it rejects bad paths, bad lengths and low disk space.
                CheckData(imageData, saveName);
                // isRender is false here, so Gray8 data stays a single-channel Mat and is saved as
                // a grayscale file; Rgb24 data still becomes BGR.
                Mat mat = bytesToMat(imageData, false);

                // The extension picks the codec. GetImageEncoding returns null for .bmp, in which
                // case the encoder gets no parameters.
                var bytes = mat.ImEncode(Path.GetExtension(saveName), GetImageEncoding(saveName));
                // The bool result is not checked. A failed write has already been reported through
                // ErrorEvent by WriteByteToFile, and this method then returns normally.
                WriteByteToFile(bytes, saveName);
                mat.Dispose();
            }
            catch (Exception e)
            {
                ErrorEvent?.Invoke(null, new ErrorEventArgs(e));
                throw e;
            }
        }
        #endregion

        #region 算子ROI图保存图片
        /// <summary>
        /// The control Image is converted to encoded bytes on the caller's thread before queuing,
        /// so the queued work holds only bytes and not the Image object itself.
        /// </summary>
        public static void SaveRoiImage(string saveName, IImageData imageData, List<object> shapesSource, Image controlImage)
        {
            factory.StartNew(SaveRoiImage,
                    new
                    {
                        saveName,
                        imageData,
                        shapesSource,
                        // The worker reads the control snapshot as encoded bytes.
                        controlImage = controlImage == null ? null : (byte[])new ImageConverter().ConvertTo(controlImage, typeof(byte[]))
                    },
                    TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// The synchronous variant expects the control snapshot already encoded as bytes (or null)
        /// and runs the worker inline, so errors propagate to the caller.
        /// </summary>
        public static void SaveRoiImageSyn(string saveName, IImageData imageData, List<object> shapesSource, byte[] controlImage)
        {
            SaveRoiImage(new
            {
                saveName,
                imageData,
                shapesSource,
                controlImage
            });
        }

        private static void SaveRoiImage(object o)
        {
            var saveName = (string)((dynamic)o).saveName;
            var imageData = (IImageData)((dynamic)o).imageData;
            var shapesSource = (List<object>)((dynamic)o).shapesSource;
            var controlImage = (byte[])((dynamic)o).controlImage;
            // All four Mats are released in the finally block. temp, modelImg and renderImg are
            // used only when a control snapshot is present.
            Mat sourceImg = null;
            Mat temp = null;//存放控件图
            var modelImg = new Mat();//存放干预算子图像
            var renderImg = new Mat();
            try
            {
                CheckData(imageData, saveName);
                // The default isRender = true turns Gray8 data into three-channel BGR, so colored
                // overlays can be drawn and the Mat can later be stacked with a color control
                // image.
                sourceImg = bytesToMat(imageData);
                // When the list is null, the image is encoded with no overlays. Each element is
                // cast to IShape, so an element that is not an IShape throws InvalidCastException,
                // which is reported and rethrown.
                if (shapesSource != null)
                {
                    // 有些形状是透明度为0的，不需要渲染
                    foreach (IShape shape in shapesSource)
                    {
                        // IMultiPoint shapes are kept even at zero opacity, because their branch
                        // checks the opacity of each inner point separately.
                        if (shape.Opacity == 0)
                        {
                            if (!(shape is IMultiPoint))
                            {
                                continue;
                            }
                        }

                        // The branches are tested in order and only the first match draws. A shape
                        // implementing several of these interfaces is drawn only as the earliest
                        // one; for example, a shape that is both ILine and IRectangle draws as a
                        // line.
                        if (shape is IMultiText)
                        {
                            var textGraphic = shape as IMultiText;
                            // Texts sharing a Position are stacked vertically rather than
                            // overprinted. Each following text in a group moves down by the height
                            // the previous DrawText returned.
                            var groupRes = textGraphic.Texts.GroupBy(p => p.Position).ToList();
                            foreach (var group in groupRes)
                            {
                                int offset = 0;
                                foreach (var text in group)
                                {
                                    System.Windows.Point point = new System.Windows.Point(text.Position.X, text.Position.Y + offset);
                                    // A skipped text returns 0, so the next text in the same group
                                    // is drawn at the same point.
                                    offset += sourceImg.DrawText(text, point);
                                }
                            }
                        }
                        else if (shape is ICircle)
                        {
                            var circle = shape as ICircle;
                            sourceImg.DrawCircle(circle);
                        }
                        else if (shape is IAnnularSector)
                        {
                            var circle = shape as IAnnularSector;
                            sourceImg.DrawArc(circle);
                        }
                        else if (shape is ILine)
                        {
                            var line = shape as ILine;
                            // A through line is extended to the image borders by CalBoderPoint. A
                            // plain line is drawn only between its own endpoints.
                            if (line.IsThroughLine)
                            {
                                sourceImg.DrawThroughLine(line);
                            }
                            else
                            {
                                sourceImg.DrawLine(line);
                            }
                        }
                        else if (shape is IRectangle)
                        {
                            var rect = shape as IRectangle;
                            sourceImg.DrawRect(rect);
                        }
                        else if (shape is IPoint)
                        {
                            var point = shape as IPoint;
                            // The low 24 bits keep the stroke's RGB and the alpha comes from
                            // Opacity. For example, "#FF0000" at opacity 0.5 gives 0x00FF0000 |
                            // (127 << 24); at opacity 1, 255 << 24 sets the sign bit, which the
                            // bit masks in CvGetColorFromInt tolerate.
                            var color = XmlColorToInt(point.Stroke) & ((1 << 24) - 1) | (((int)(point.Opacity * 255)) << 24);
                            sourceImg.DrawPoint((float)point.Point.X, (float)point.Point.Y, color, (int)point.StrokeThickness);
                        }
                        else if (shape is ICoordinateShape)
                        {
                            var coordinateshape = shape as ICoordinateShape;
                            // Each axis is drawn as an arrow from the shared center along its own
                            // vector, labeled "X" or "Y".
                            DrawAxis("X", sourceImg, (float)coordinateshape.CenterPoint.X, (float)coordinateshape.CenterPoint.Y, (float)coordinateshape.VectorX.X, (float)coordinateshape.VectorX.Y, coordinateshape.Stroke);
                            DrawAxis("Y", sourceImg, (float)coordinateshape.CenterPoint.X, (float)coordinateshape.CenterPoint.Y, (float)coordinateshape.VectorY.X, (float)coordinateshape.VectorY.Y, coordinateshape.Stroke);
                        }
                        else if (shape is IArrowPath)
                        {
                            var arrowPath = shape as IArrowPath;
                            DrawArrowPath(sourceImg, arrowPath);
                        }
                        else if (shape is IAngleShape)
                        {
                            var angle = shape as IAngleShape;
                            DrawLineAngle(sourceImg, angle);
                        }
                        else if (shape is IPolygon)
                        {
                            var polygon = shape as IPolygon;
                            DrawPolygon(sourceImg, polygon);
                        }
                        else if (shape is IPolyline)
                        {
                            var polygon = shape as IPolyline;
                            DrawPolyline(sourceImg, polygon);
                        }
                        else if (shape is ICross)
                        {
                            var cross = shape as ICross;
                            // The cross spans the full image: one horizontal line at the center's
                            // Y and one vertical line at the center's X. Both use the two-point
                            // DrawLine, which enforces a thickness of at least 2.
                            sourceImg.DrawLine(new OpenCvSharp.Point(0, (int)cross.CenterPoint.Y), new OpenCvSharp.Point(sourceImg.Width, (int)cross.CenterPoint.Y), cross.Stroke, cross.StrokeThickness);
                            sourceImg.DrawLine(new OpenCvSharp.Point((int)cross.CenterPoint.X, 0), new OpenCvSharp.Point((int)cross.CenterPoint.X, sourceImg.Height), cross.Stroke, cross.StrokeThickness);
                        }
                        else if (shape is IMultiPoint)
                        {
                            var multiPoints = shape as IMultiPoint;
                            // Each visible micro point becomes a one-pixel-radius circle in its
                            // stroke color; the alpha folded into the color does not blend,
                            // because only B, G and R reach the Scalar.
                            if (multiPoints.MicroPoints != null)
                            {
                                foreach (var point in multiPoints.MicroPoints)
                                {
                                    if (point.Opacity == 0)
                                    {
                                        continue;
                                    }

                                    var color = XmlColorToInt(point.Stroke) & ((1 << 24) - 1) | (((int)(point.Opacity * 255)) << 24);
                                    var m_nPenColor = CvGetColorFromInt(color);

                                    sourceImg.Circle((int)point.Point.X, (int)point.Point.Y, 1, new OpenCvSharp.Scalar(m_nPenColor.B, m_nPenColor.G, m_nPenColor.R), 1, LineTypes.Link8, 0);
                                }
                            }
                            if (multiPoints.OutlinePoints != null)
                            {
                                // These lists are filled in lockstep, so index i of each list
                                // refers to the same outline. The NG color list is never filled
                                // here, so DrawOutLinePoint falls back to its default NG color for
                                // every outline.
                                var All_Buffer = new List<byte[]>();
                                var All_Buffer_OkColor = new List<int>();
                                var All_Buffer_NgColor = new List<int>();
                                var All_Opacity = new List<double>();
                                foreach (var point in multiPoints.OutlinePoints)
                                {
                                    if (point.Opacity == 0)
                                    {
                                        continue;
                                    }

                                    var okColor = XmlColorToInt(point.Stroke);
                                    var opacity = point.Opacity;
                                    // Points with null OutlineData are skipped before anything is
                                    // added. This keeps the three parallel lists the same length.
                                    if (point.OutlineData != null)
                                    {
                                        All_Buffer.Add(point.OutlineData);
                                        All_Buffer_OkColor.Add(okColor);
                                        All_Opacity.Add(opacity);
                                    }
                                }
                                DrawOutLinePoint(sourceImg, All_Buffer, All_Buffer_OkColor, All_Buffer_NgColor, All_Opacity);
                            }
                            if (multiPoints.Rectangles != null)
                            {
                                foreach (var rectangle in multiPoints.Rectangles)
                                {
                                    // Rectangles nested in the multi-point shape are drawn like
                                    // top-level IRectangle shapes.
                                    sourceImg.DrawRect(rectangle);
                                }
                            }
                        }

                    }
                }

                if (controlImage != null)
                {
                    temp = Mat.FromImageData(controlImage, ImreadModes.Color);
                    // The snapshot is scaled to the source width while keeping its aspect ratio.
                    // For example, a 1280-pixel-wide source and a 640x200 snapshot give scale 2
                    // and a 1280x400 strip.
                    float scale = (float)imageData.Width / (float)temp.Width;
                    var width = imageData.Width;
                    var height = (int)(temp.Height * scale);
                    OpenCvSharp.Size size = new OpenCvSharp.Size(width, height);
                    Cv2.Resize(temp, modelImg, size, 0, 0, InterpolationFlags.Linear);

                    // VConcat needs equal widths and equal Mat types, which is why the snapshot is
                    // resized to imageData.Width and decoded as color to match the BGR source. The
                    // saved file is the source with the strip below it.
                    Cv2.VConcat(sourceImg, modelImg, renderImg);


                    var bytes = renderImg.ImEncode(Path.GetExtension(saveName), GetImageEncoding(saveName));
                    WriteByteToFile(bytes, saveName);
                }
                else
                {
                    var bytes = sourceImg.ImEncode(Path.GetExtension(saveName), GetImageEncoding(saveName));
                    WriteByteToFile(bytes, saveName);
                }
            }
            catch (Exception e)
            {
                ErrorEvent?.Invoke(null, new ErrorEventArgs(e));
                throw e;
            }
            finally
            {
                // Disposal happens whether encoding succeeded or threw. The null-conditional
                // operator covers sourceImg and temp, which stay null when the code fails before
                // they are assigned.
                sourceImg?.Dispose();
                temp?.Dispose();
                modelImg?.Dispose();
                renderImg?.Dispose();
            }
        }

        /// <summary>
        /// xml的color转化为int
        /// </summary>
        /// <param name="xmlString"></param>
        /// <returns></returns>
        public static int XmlColorToInt(string xmlString)
        {
            // An empty string yields 0, which downstream masking treats as black with zero alpha.
            // Any other string is parsed by ColorTranslator.FromHtml and returned as a packed ARGB
            // int.
            if (xmlString != "")
            {
                return System.Drawing.ColorTranslator.FromHtml(xmlString).ToArgb();
            }

            return 0;
        }

        /// <summary>
        /// Draws a closed outline and, when Fill is set, fills the polygon. Polygons with two or
        /// fewer points draw nothing.
        /// </summary>
        private static void DrawPolygon(Mat source, IPolygon polygon)
        {
            if (source == null || polygon == null)
            {
                return;
            }
            // Every stroke-based drawer here truncates the thickness to an integer and raises
            // anything under 2 to 2, so 0.5 and 1.9 both draw at 2.
            int strokeThickness = (int)(polygon.StrokeThickness);
            if (strokeThickness < 2)
            {
                strokeThickness = 2;
            }
            // HTML colors are converted to OpenCV's B, G, R order for the Scalar.
            System.Drawing.Color strokeColor = System.Drawing.ColorTranslator.FromHtml(polygon.Stroke);
            if (polygon.Points.Count > 2)
            {
                List<OpenCvSharp.Point> points = (from p in polygon.Points
                                                  select new OpenCvSharp.Point(p.X, p.Y)).ToList();
                List<List<OpenCvSharp.Point>> list = new List<List<OpenCvSharp.Point>>();
                list.Add(points);
                Cv2.Polylines(source, list, true, new OpenCvSharp.Scalar(strokeColor.B, strokeColor.G, strokeColor.R), strokeThickness);
                // The fill is drawn after the outline and covers the polygon interior, including
                // the inner part of the outline stroke.
                if (!string.IsNullOrEmpty(polygon.Fill))
                {
                    strokeColor = System.Drawing.ColorTranslator.FromHtml(polygon.Fill);
                    Cv2.FillPoly(source, list, new OpenCvSharp.Scalar(strokeColor.B, strokeColor.G, strokeColor.R));
                }
            }
        }

        /// <summary>
        /// Same as DrawPolygon, but the point list is left open (isClosed false), it needs only two
        /// points, and it has no fill.
        /// </summary>
        private static void DrawPolyline(Mat source, IPolyline polygon)
        {
            if (source == null || polygon == null)
            {
                return;
            }
            int strokeThickness = (int)(polygon.StrokeThickness);
            if (strokeThickness < 2)
            {
                strokeThickness = 2;
            }
            if (polygon.PolylinePointList.Count > 1)
            {
                List<OpenCvSharp.Point> points = (from p in polygon.PolylinePointList
                                                  select new OpenCvSharp.Point(p.X, p.Y)).ToList();
                List<List<OpenCvSharp.Point>> list = new List<List<OpenCvSharp.Point>>();
                list.Add(points);
                var strokeColor = System.Drawing.ColorTranslator.FromHtml(polygon.Stroke);
                Cv2.Polylines(source, list, false, new OpenCvSharp.Scalar(strokeColor.B, strokeColor.G, strokeColor.R), strokeThickness);
            }
        }

        /// <summary>
        /// 将Byte[]写入文件中
        /// </summary>
        /// <param name="pReadByte">要写入文件的Byte[]</param>
        /// <param name="fileName">写入的文件名称(绝对地址)</param>
        public static bool WriteByteToFile(byte[] pReadByte, String fileName)
        {
            // FileMode.Create overwrites an existing file. The whole buffer is written in one
            // call.
            FileStream pFileStream = null;
            try
            {
                pFileStream = new FileStream(fileName, FileMode.Create);
                pFileStream.Write(pReadByte, 0, pReadByte.Length);
            }
            catch (Exception e)
            {
                ErrorEvent?.Invoke(null, new ErrorEventArgs(e));
                // Errors are reported and turned into a false result instead of being rethrown.
                return false;
            }
            finally
            {
                // The stream is closed whether the write succeeded or failed.
                if (pFileStream != null) pFileStream.Close();
            }
            return true;
        }
        /// <summary>
        /// 画线
        /// </summary>
        public static void DrawLine(this Mat img, ILine line)
        {
            // Coordinates are truncated by the OpenCvSharp.Point constructor. The clamped
            // thickness is passed on to the two-point overload, which clamps again with the same
            // result.
            if (img == null)
            {
                return;
            }
            int strokeThickness = (int)(line.StrokeThickness);
            if (strokeThickness < 2)
            {
                strokeThickness = 2;
            }
            OpenCvSharp.Point pt1 = new OpenCvSharp.Point(line.StartPoint.X, line.StartPoint.Y);
            OpenCvSharp.Point pt2 = new OpenCvSharp.Point(line.EndPoint.X, line.EndPoint.Y);
            DrawLine(img, pt1, pt2, line.Stroke, strokeThickness);
        }
        /// <summary>
        /// 画线  指点
        /// </summary>
        public static void DrawLine(this Mat img, OpenCvSharp.Point start, OpenCvSharp.Point end, string stroke, double strokeThickness)
        {
            // Shared by shapes, crosses and sector edges. The inline check raises any truncated
            // thickness of 2 or less to 2.
            if (img == null)
            {
                return;
            }
            var color = System.Drawing.ColorTranslator.FromHtml(stroke);
            Cv2.Line(img, start, end, new OpenCvSharp.Scalar(color.B, color.G, color.R), (int)strokeThickness <= 2 ? 2 : (int)strokeThickness);
        }
        /// <summary>
        /// 画通过图像的线
        /// </summary>
        public static void DrawThroughLine(this Mat img, ILine line)
        {
            // Unlike DrawLine, the two points define only the direction: the line is redrawn
            // across the whole image.
            if (img == null)
            {
                return;
            }
            int strokeThickness = (int)(line.StrokeThickness);
            if (strokeThickness < 2)
            {
                strokeThickness = 2;
            }
            int width = img.Width;
            int height = img.Height;
            // CalBoderPoint fails only when both points are identical, and then nothing is drawn.
            if (!CalBoderPoint(new System.Windows.Point(line.StartPoint.X, line.StartPoint.Y), new System.Windows.Point(line.EndPoint.X, line.EndPoint.Y),
                width, height, out System.Windows.Point pt1, out System.Windows.Point pt2))
            {
                return;
            }
            OpenCvSharp.Point start = new OpenCvSharp.Point(pt1.X, pt1.Y);
            OpenCvSharp.Point end = new OpenCvSharp.Point(pt2.X, pt2.Y);
            var color = System.Drawing.ColorTranslator.FromHtml(line.Stroke);
            Cv2.Line(img, start, end, new OpenCvSharp.Scalar(color.B, color.G, color.R), strokeThickness, LineTypes.Link8);
        }

        #region 画点

        /// <summary>
        /// 画点
        /// </summary>
        public static void DrawPoint(this Mat img, float CenterX, float CenterY, int color, int thickness)
        {
            // Draws a point as a plus sign, so it stays visible at any zoom.
            if (img == null)
            {
                return;
            }
            double pointSize = 3;

            if (thickness < 2)
            {
                thickness = 2;
            }

            // Each arm reaches 3 × thickness pixels from the center; the minimum thickness of 2
            // gives arms of 6 pixels, a 12-pixel span.
            double ptLineLen = pointSize * thickness;

            var m_nPenColor = CvGetColorFromInt(color);

            Cv2.Line(img, new OpenCvSharp.Point(CenterX, CenterY - ptLineLen), new OpenCvSharp.Point(CenterX, CenterY + ptLineLen),
             new OpenCvSharp.Scalar(m_nPenColor.B, m_nPenColor.G, m_nPenColor.R), thickness, LineTypes.AntiAlias);
            Cv2.Line(img, new OpenCvSharp.Point(CenterX - ptLineLen, CenterY), new OpenCvSharp.Point(CenterX + ptLineLen, CenterY),
             new OpenCvSharp.Scalar(m_nPenColor.B, m_nPenColor.G, m_nPenColor.R), thickness, LineTypes.AntiAlias);
        }
        #endregion

        /// <summary>
        /// 画矩形
        /// </summary>
        public static void DrawRect(this Mat img, IRectangle oriRect)
        {
            // The rectangle can be rotated: it is built from its center, width, height and Angle
            // (in degrees) as a RotatedRect.
            if (img == null)
            {
                return;
            }
            int strokeThickness = (int)(oriRect.StrokeThickness);
            if (strokeThickness < 2)
            {
                strokeThickness = 2;
            }
            RotatedRect rectBlue = new RotatedRect(new Point2f((float)oriRect.CenterPoint.X, (float)oriRect.CenterPoint.Y), new OpenCvSharp.Size2f((float)oriRect.Width, (float)oriRect.Height), (float)oriRect.Angle);
            OpenCvSharp.Point2f[] vertices = rectBlue.Points();
            var strokeColor = System.Drawing.ColorTranslator.FromHtml(oriRect.Stroke);
            // The four corners are joined in order, with (j + 1) % 4 closing the last edge back to
            // the first corner.
            for (int j = 0; j < 4; j++)
            {
                Cv2.Line(img, new OpenCvSharp.Point((double)vertices[j].X, (double)vertices[j].Y), new OpenCvSharp.Point((double)vertices[(j + 1) % 4].X, (double)vertices[(j + 1) % 4].Y),
                    new OpenCvSharp.Scalar(strokeColor.B, strokeColor.G, strokeColor.R), strokeThickness, LineTypes.Link8);
            }
        }

        /// <summary>
        /// 画文本
        /// </summary>
        /// <returns>文本的高度</returns>
        public static int DrawText(this Mat img, IText text, System.Windows.Point org)
        {
            // Returns the rendered height, which lets callers stack texts. A skipped text returns
            // 0.
            int retHeight = 0;
            if (img == null)
            {
                return retHeight;
            }
            // The bounds test uses text.Position, while drawing happens at org, which may include
            // the caller's stacking offset.
            if (text.Position.X > img.Width || text.Position.Y > img.Height)
            {
                return retHeight;
            }
            return DrawText(
                img,
                org,
                text.Content,
                text.FontSize,
                text.Stroke);
        }
        /// <summary>
        /// 画文本
        /// </summary>
        /// <returns>文本的高度</returns>
        public static int DrawText(this Mat img, System.Windows.Point org, string content, int font, string stroke)
        {
            // Draws the text, wrapping it at the right image edge if needed, and returns the
            // height of one measurement of the unwrapped content.
            int retHeight = 0;
            if (img == null)
            {
                return retHeight;
            }
            // Content equal to the localized module-error text, or to its fallback when the lookup
            // returns null, is not drawn, and 0 is returned.
            if (content == (AppLocalizationService.GetLang("Lang_ModuleErr") ?? "模块执行异常"))
            {
                return retHeight;
            }
            // The font size is the larger of 1% of the image width and the requested size. For
            // example, width 2448 with request 14 gives 24; width 800 with request 7 gives 8,
            // which the next check raises to 10.
            int fontSize = (int)(img.Width * 0.01);
            if (font > fontSize)
            {
                fontSize = font;
            }
            // Sizes outside 10 to 1000 fall back to 10, so an oversized request does not keep its
            // value.
            if (fontSize < 10 || fontSize > 1000)
            {
                fontSize = 10;
            }
            // The returned height is measured before any line breaks are inserted.
            OpenCvSharp.Size textSize = MeasureText(content, fontSize, @"Microsoft YaHei");
            retHeight = textSize.Height;
            var strokeColor = System.Drawing.ColorTranslator.FromHtml(stroke);
            // The space left from the draw point to the right edge. Wrapping happens only when the
            // full text is wider than this.
            double lastWidth = img.Width - org.X;
            if (lastWidth < textSize.Width)
            {
                // Character widths are approximated from three sample glyphs. Letters use the "A"
                // width, digits the "3" width, CJK ideographs the "中" width, and all other
                // characters the "A" width.
                OpenCvSharp.Size cOffset = MeasureText("中", fontSize, @"Microsoft YaHei");
                OpenCvSharp.Size wOffset = MeasureText("A", fontSize, @"Microsoft YaHei");
                OpenCvSharp.Size nOffset = MeasureText("3", fontSize, @"Microsoft YaHei");
                var sb = new System.Text.StringBuilder();
                int curOffset = 0;
                foreach (char ch in content)
                {
                    int offset = 0;
                    if (IsWord(ch.ToString()))
                    {
                        offset = wOffset.Width;
                    }
                    else if (IsNumber(ch.ToString()))
                    {
                        offset = nOffset.Width;
                    }
                    else if (IsChinese(ch.ToString()))
                    {
                        offset = cOffset.Width;
                    }
                    else
                    {
                        offset = wOffset.Width;
                    }
                    curOffset = curOffset + offset;
                    // When the running width exceeds the remaining space, a line break goes before
                    // the current character, and the count restarts with that character's width. A
                    // single character wider than the space still gets a line of its own.
                    if (curOffset > lastWidth)
                    {
                        sb.AppendLine();
                        curOffset = offset;
                    }
                    sb.Append(ch);
                }

                content = sb.ToString();
            }
            // The draw point is truncated to integer pixels. Line layout is left to
            // DrawMultiLineText.
            DrawMultiLineText(img, new OpenCvSharp.Point((int)org.X, (int)org.Y), new OpenCvSharp.Scalar(strokeColor.B, strokeColor.G, strokeColor.R), fontSize, content);
            return retHeight;
        }


        /// <summary>
        /// 画圆
        /// </summary>
        public static void DrawCircle(this Mat img, ICircle circle)
        {
            // Center and radius are truncated to integers before drawing.
            if (img == null)
            {
                return;
            }
            int strokeThickness = (int)(circle.StrokeThickness);
            if (strokeThickness < 2)
            {
                strokeThickness = 2;
            }
            var strokeColor = System.Drawing.ColorTranslator.FromHtml(circle.Stroke);
            Cv2.Circle(img, new OpenCvSharp.Point((int)circle.CenterPoint.X, (int)circle.CenterPoint.Y), (int)circle.Radius, new OpenCvSharp.Scalar(strokeColor.B, strokeColor.G, strokeColor.R), strokeThickness, LineTypes.Link8);
        }

        /// <summary>
        /// 画扇形
        /// </summary>
        /// <param name="img"></param>
        /// <param name="arc"></param>
        public static void DrawArc(this Mat img, IAnnularSector arc)
        {
            // Draws an annular sector: two arcs at the inner and outer radius, joined by two
            // radial edges at the start and end angles.
            if (img == null)
            {
                return;
            }
            int strokeThickness = (int)(arc.StrokeThickness);
            if (strokeThickness < 2)
            {
                strokeThickness = 2;
            }
            var strokeColor = System.Drawing.ColorTranslator.FromHtml(arc.Stroke);
            var openCvColor = new OpenCvSharp.Scalar(strokeColor.B, strokeColor.G, strokeColor.R);
            // A full 360-degree range draws two whole circles and no radial edges.
            if (arc.AngleRange == 360)
            {
                Cv2.Circle(img, new OpenCvSharp.Point((int)arc.CenterPoint.X, (int)arc.CenterPoint.Y), (int)arc.InnerRadius,
                    openCvColor, strokeThickness, LineTypes.Link8);
                Cv2.Circle(img, new OpenCvSharp.Point((int)arc.CenterPoint.X, (int)arc.CenterPoint.Y), (int)arc.OuterRadius,
                    openCvColor, strokeThickness, LineTypes.Link8);
            }
            else
            {
                // The base points lie at angle 0, along +X from the center, at the inner and outer
                // radius.
                System.Windows.Point ip = new System.Windows.Point(arc.CenterPoint.X + arc.InnerRadius, arc.CenterPoint.Y);
                System.Windows.Point op = new System.Windows.Point(arc.CenterPoint.X + arc.OuterRadius, arc.CenterPoint.Y);

                System.Windows.Media.RotateTransform transform = new System.Windows.Media.RotateTransform();
                transform.CenterX = arc.CenterPoint.X;
                transform.CenterY = arc.CenterPoint.Y;
                // RotateTransform turns the points clockwise on screen, and Cv2.Ellipse also
                // measures angles clockwise, so the edges line up with the arcs. For example, with
                // center (100,100), inner radius 20 and start 0, the start edge begins at
                // (120,100); for end angle 90 it begins at (100,120).
                transform.Angle = arc.StartAngle;
                var ipToStartPoint = transform.Transform(ip);
                var opToStartPoint = transform.Transform(op);
                // The same transform is reused with the end angle. Its center is unchanged, so
                // only the angle needs resetting.
                transform.Angle = arc.StartAngle + arc.AngleRange;
                var ipToEndPoint = transform.Transform(ip);
                var opToEndPoint = transform.Transform(op);
                DrawLine(img, new OpenCvSharp.Point(ipToStartPoint.X, ipToStartPoint.Y),
                    new OpenCvSharp.Point(opToStartPoint.X, opToStartPoint.Y), arc.Stroke, strokeThickness);
                DrawLine(img, new OpenCvSharp.Point(ipToEndPoint.X, ipToEndPoint.Y),
                     new OpenCvSharp.Point(opToEndPoint.X, opToEndPoint.Y), arc.Stroke, strokeThickness);
                // Circular arcs are drawn as ellipses with equal axes, sweeping from StartAngle to
                // StartAngle + AngleRange.
                Cv2.Ellipse(img, new OpenCvSharp.Point(arc.CenterPoint.X, arc.CenterPoint.Y), new OpenCvSharp.Size(arc.InnerRadius, arc.InnerRadius),
                    0, arc.StartAngle, arc.StartAngle + arc.AngleRange, openCvColor, strokeThickness, LineTypes.Link8);
                Cv2.Ellipse(img, new OpenCvSharp.Point(arc.CenterPoint.X, arc.CenterPoint.Y), new OpenCvSharp.Size(arc.OuterRadius, arc.OuterRadius),
                    0, arc.StartAngle, arc.StartAngle + arc.AngleRange, openCvColor, strokeThickness, LineTypes.Link8);
            }
        }

        /// <summary>
        /// 画带箭头的线 end为箭头
        /// </summary>
        public static void DrawArrowLine(this Mat img, System.Windows.Point start, System.Windows.Point end, string color, double thickness)
        {
            // The arrowhead is drawn at end. Endpoints are truncated to integers, and thickness is
            // raised to at least 2 before the cast.
            if (img == null)
            {
                return;
            }
            if (thickness < 2)
            {
                thickness = 2;
            }

            var strokeColor = System.Drawing.ColorTranslator.FromHtml(color);
            Cv2.ArrowedLine(img, new OpenCvSharp.Point((int)start.X, (int)start.Y), new OpenCvSharp.Point((int)end.X, (int)end.Y), new OpenCvSharp.Scalar(strokeColor.B, strokeColor.G, strokeColor.R), (int)thickness);
        }

        #endregion

        #region 转换
        /// <summary>
        /// 图像数据转化为mat
        /// </summary>
        public static Mat bytesToMat(IImageData imageData, bool isRender = true)
        {
            // Rgb24 is detected by comparing the format string with the WPF format's name. Any
            // other string is treated as 8-bit gray, one byte per pixel.
            Mat temp = null;
            try
            {
                // OpenCV draws and encodes in BGR order, so RGB data is channel-swapped into a new
                // Mat.
                if (imageData.PixelFormat == PixelFormats.Rgb24.ToString())
                {
                    temp = Mat.FromPixelData(imageData.Height, imageData.Width, MatType.CV_8UC3, imageData.Buffer);
                    temp = temp.CvtColor(ColorConversionCodes.RGB2BGR);
                }
                else
                {
                    // In render mode, gray data is expanded to three-channel BGR so colored
                    // overlays show. Otherwise it stays single-channel for a faithful grayscale
                    // save.
                    if (isRender)
                    {
                        temp = Mat.FromPixelData(imageData.Height, imageData.Width, MatType.CV_8UC1, imageData.Buffer);
                        temp = temp.CvtColor(ColorConversionCodes.GRAY2BGR);
                    }
                    else
                    {
                        temp = Mat.FromPixelData(imageData.Height, imageData.Width, MatType.CV_8UC1, imageData.Buffer);
                    }
                }

                return temp;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// 图像数据转化为mat
        /// </summary>
        public static Mat bytesToMat(byte[] bytes, int width, int height, string PixelFormat)
        {

            // Unlike the IImageData overload, this one always outputs BGR and returns null for any
            // format other than Gray8 or Rgb24, so callers must check for null.
            if (PixelFormat == PixelFormats.Gray8.ToString())
            {
                Mat temp = Mat.FromPixelData(height, width, MatType.CV_8UC1, bytes);
                temp = temp.CvtColor(ColorConversionCodes.GRAY2BGR);
                return temp;
            }
            else if (PixelFormat == PixelFormats.Rgb24.ToString())
            {
                Mat temp = Mat.FromPixelData(height, width, MatType.CV_8UC3, bytes);
                temp = temp.CvtColor(ColorConversionCodes.RGB2BGR);
                return temp;
            }
            return null;
        }
        /// <summary>
        /// 相机OpencV的Mat转Bytes
        /// </summary>
        /// <param name="AllImg">相机获取返回的Mat</param>
        /// <returns></returns>
        public static byte[] MatToBytes(Mat AllImg)
        {
            //总像素数 × 单个像素大小（彩色为3）
            int length = (int)(AllImg.Total() * AllImg.ElemSize());
            //创建Buffer
            var buffer = new byte[length];
            //AllImg.Data转Bytes
            System.Buffer.BlockCopy(ExternalCallHelper.IntPtr2Bytes(AllImg.Data, length), 0, buffer, 0, length);
            //原图赋Buffer
            return buffer;
        }
        #endregion


        #region 非硬件相机
        /// <summary>
        /// 图像数据转化为bytes
        /// </summary>
        public static byte[] ImageDataToBytes(ImageData imageData, string type = ".png")
        {
            // Produces encoded file bytes, PNG by default, in memory. Gray input is expanded to
            // BGR first, because bytesToMat is called in render mode.
            try
            {
                var mat = bytesToMat(imageData);
                var ASD = mat.ImEncode(type);
                mat.Dispose();
                return ASD;
            }
            catch (Exception e)
            {
                ErrorEvent?.Invoke(null, new ErrorEventArgs(e));
                throw e;
            }
        }
        public static byte[] BytesToImageData(byte[] bytes)
        {
            try
            {
                // Decoding forces grayscale, so the result is raw 8-bit pixels with one byte per
                // pixel. For example, a 100x50 image gives 5000 bytes; the width and height are
                // not returned.
                var mat = Mat.ImDecode(bytes, ImreadModes.Grayscale);
                var ASD = MatToBytes(mat);
                mat.Dispose();
                return ASD;
            }
            catch (Exception e)
            {
                ErrorEvent?.Invoke(null, new ErrorEventArgs(e));
                throw e;
            }
        }
        /// <summary>
        /// 检查图片路径
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool ImagePathCheck(string filePath)
        {
            // Passes only if the target directory exists and the extension is exactly .jpg, .bmp,
            // .png or .jpeg. The comparison is case-sensitive, so ".PNG" is rejected.
            try
            {
                string directoryPath = System.IO.Path.GetDirectoryName(filePath);
                string ext = Path.GetExtension(filePath);
                if (!System.IO.Directory.Exists(directoryPath) || (ext != ".jpg" && ext != ".bmp" && ext != ".png" && ext != ".jpeg"))
                {
                    return false;
                }
                return true;

            }
            catch (Exception)
            {
                // Paths that Path methods cannot parse count as invalid rather than throwing.
                return false;
            }
        }

        #endregion


        #region 辅助函数
        /// <summary>
        /// Run by both save workers before any conversion. It throws a localized message on the
        /// first failed check, and it may change imageData by filling in Buffer.
        /// </summary>
        private static void CheckData(IImageData imageData, string saveName)
        {
            if (!ImagePathCheck(saveName))
            {
                throw new Exception(AppLocalizationService.GetLang("PathError"));
            }
            // When no buffer is attached but a mapping name is, the pixels are loaded from shared
            // memory and stored back into imageData.Buffer, so later saves of the same object skip
            // the load.
            if (imageData.Buffer == null && !string.IsNullOrEmpty(imageData.MemoryAddress))
            {
                imageData.Buffer = ImageSaveOpenCvHelper.GetImageBufferByFileName(imageData.MemoryAddress, imageData.Width, imageData.Height, imageData.PixelFormat);
            }

            if (imageData.Buffer == null || imageData.Buffer.Length == 0) throw new Exception(AppLocalizationService.GetLang("NoImageData"));
            // The length must equal Width × Height (one byte per pixel) or three times that. For
            // example, 1000x1000 accepts 1,000,000 or 3,000,000 bytes; either length passes
            // regardless of PixelFormat.
            if (imageData.Width * imageData.Height != imageData.Buffer.Length && !(imageData.Width * imageData.Height * 3 == imageData.Buffer.Length)) throw new Exception(AppLocalizationService.GetLang("ImageDataError"));
            // The drive letter is the path's first character. A path that does not start with a
            // drive letter matches no drive, so free stays 0.
            long free = GetHardDiskFreeSpace(saveName.Substring(0, 1));
            // The encoded file is expected to be about one eighth of the raw size, so a
            // 3,000,000-byte buffer needs at least 375,000 free bytes. Buffers under 8 bytes
            // always pass.
            if (free < imageData.Buffer.Length / 8)//压缩比8
            {
                //存储空间不足
                throw new Exception(AppLocalizationService.GetLang("InsufficientDiskSpace"));
            }
        }

        /// <summary>
        /// Measures the text with WPF's FormattedText, using invariant culture and left-to-right
        /// flow; trailing spaces are counted in the width.
        /// </summary>
        private static OpenCvSharp.Size MeasureText(string text, double fontSize, string fontFamily)
        {
            var size = new System.Windows.Media.FormattedText(text, System.Globalization.CultureInfo.InvariantCulture, System.Windows.FlowDirection.LeftToRight,
                new Typeface(fontFamily),
                fontSize,
                System.Windows.Media.Brushes.Black);
            return new OpenCvSharp.Size(size.WidthIncludingTrailingWhitespace, size.Height);
        }

        private static int[] GetImageEncoding(string path)
        {
            // Everything from the last dot is taken as the extension. Save paths reach this only
            // after CheckData, which requires one of the four extensions.
            string type = path.Substring(path.LastIndexOf('.'));
            // One key and its value.
            var encoding = new int[2];


            // .bmp and unknown extensions get no parameters. .jpg, .jpeg and .png all take
            // SaveImageCompressionRatio, scaled to PNG's levels 0-9 for .png.
            if (type.ToLower() == ".bmp")
            {
                return null;
            }
            else if (type.ToLower() == ".jpg" || type.ToLower() == ".jpeg")
            {
                encoding[0] = (int)ImwriteFlags.JpegQuality;
                encoding[1] = SaveImageCompressionRatio;
                return encoding;
            }
            else if (type.ToLower() == ".png")
            {
                encoding[0] = (int)ImwriteFlags.PngCompression;
                // Integer math scales the ratio from 0-100 to PNG's 0-9: 70 gives 630 / 100 = 6,
                // and 100 gives 9.
                encoding[1] = SaveImageCompressionRatio * 9 / 100;
                return encoding;
            }

            return null;
        }

        #endregion

        #region 获取本地内存Mat

        /// <summary>
        /// 从本地获取图片数组
        /// </summary>
        public static byte[] GetImageBufferByFileName(string fileName, int nWidth, int nHeight, string npixelFormats)
        {
            // Reads image pixels from a named file mapping. The mapping starts with a 4-byte Int32
            // length, and the pixel bytes begin at offset realDataOffset. Any failure returns
            // null, never an exception.
            int realDataOffset = 16;
            IntPtr mapAddr = IntPtr.Zero;
            IntPtr hFile = IntPtr.Zero;
            byte[] tmpImgData = null;
            try
            {
                // First only the 4-byte length prefix is mapped, so the full view size can be
                // computed before mapping the whole image.
                var bytes = new byte[4];
                uint dwNumberOfBytesToMap = (uint)bytes.Length;
                // The mapping is opened for read access only. A zero handle means no such mapping,
                // which ends up as a null result.
                hFile = MemoryHelper.OpenFileMapping((uint)FileMapAccess.FileMapRead, false, fileName);

                if (hFile == IntPtr.Zero)
                {
                    throw new Exception();
                }
                //map view of cameraImageStruct
                mapAddr = MemoryHelper.MapViewOfFile(hFile, (uint)FileMapAccess.FileMapRead, 0, 0, (IntPtr)dwNumberOfBytesToMap);
                if (mapAddr == IntPtr.Zero)
                {
                    throw new Exception();
                }
                Marshal.Copy(mapAddr, bytes, 0, bytes.Length);
                if (mapAddr != IntPtr.Zero)
                {
                    MemoryHelper.UnmapViewOfFile(mapAddr);
                }
                // The length is read in the machine's byte order by BitConverter.
                int bufferLenth = BitConverter.ToInt32(bytes, 0);
                if (bufferLenth < 0) throw new Exception();
                // The stored length must match the expected size: Width × Height for Gray8, and
                // three times that for every other format. For example, 1920x1080 Gray8 needs
                // 2,073,600.
                if (npixelFormats == PixelFormats.Gray8.ToString())
                {
                    if (bufferLenth != nWidth * nHeight) throw new Exception();
                }
                else
                {
                    if (bufferLenth != nWidth * nHeight * 3) throw new Exception();
                }
                // The second view covers the prefix area plus the data, so 2,073,600 bytes of data
                // map 2,073,616 bytes.
                dwNumberOfBytesToMap = (uint)(bufferLenth + realDataOffset);

                //map view of cameraImageStruct
                mapAddr = MemoryHelper.MapViewOfFile(hFile, (uint)FileMapAccess.FileMapRead, 0, 0, (IntPtr)dwNumberOfBytesToMap);
                if (mapAddr == IntPtr.Zero)
                {
                    throw new Exception();
                }
                // The copy skips the first realDataOffset bytes and takes exactly the validated
                // length.
                tmpImgData = ExternalCallHelper.IntPtr2Bytes(mapAddr + realDataOffset, bufferLenth);
            }
            catch (Exception)
            {
                // The thrown exceptions carry no message. They serve only to jump here, where
                // every failure becomes null; CheckData then reports missing data.
                tmpImgData = null;
            }
            finally
            {
                if (mapAddr != IntPtr.Zero)
                {
                    MemoryHelper.UnmapViewOfFile(mapAddr);
                }
                // The mapping handle is closed even if mapping a view failed.
                if (hFile != IntPtr.Zero)
                {
                    MemoryHelper.CloseHandle(hFile);
                }
            }
            return tmpImgData;
        }
        #endregion

        #region 事件

        /// <summary>
        /// 设置回调事件为空
        /// </summary>
        public static void SetEventEmpty()
        {
            // Removes every subscriber at once. The class exposes this method because an event can
            // be cleared only from inside its declaring class.
            if (ErrorEvent != null)
            {
                ErrorEvent = null;
            }
        }


        #endregion

        #region Image Process

        /// <summary>
        /// 画坐标系
        /// </summary>
        /// <param name="content"></param>
        /// <param name="source"></param>
        /// <param name="centerX"></param>
        /// <param name="centerY"></param>
        /// <param name="coorDXVecX"></param>
        /// <param name="coorDXVecY"></param>
        /// <param name="color"></param>
        private static void DrawAxis(string content, Mat source, float centerX, float centerY, float coorDXVecX, float coorDXVecY, string color)
        {
            // Normalizing a zero vector leaves NaN components, so a degenerate axis direction
            // draws nothing.
            System.Windows.Vector crossZAxis = new System.Windows.Vector(coorDXVecX, coorDXVecY);
            crossZAxis.Normalize();
            if (double.IsNaN(crossZAxis.X) || double.IsNaN(crossZAxis.Y))
            {
                //虚拟坐标系异常
                return;
            }
            // The axis length is 5% of the image width, so a 2000-pixel-wide image gets a
            // 100-pixel arrow.
            float l = (float)(source.Width * 0.05);
            System.Windows.Point endPoint = new System.Windows.Point(centerX, centerY) + crossZAxis * l;
            DrawArrowLine(source, new System.Windows.Point(centerX, centerY), endPoint, color, 2);
            // The label goes at the arrow tip. The requested size of 7 is raised by DrawText's
            // rules to at least 10, or 1% of the image width.
            DrawText(source, endPoint, content, 7, color);
        }

        /// <summary>
        /// 画箭头连线
        /// </summary>
        private static void DrawArrowPath(Mat source, IArrowPath path)
        {
            // Draws one arrow per pair of consecutive points, so c points give c − 1 arrows, and a
            // path of zero or one point draws nothing.
            int c = path.Points.Count;
            int strokeThickness = (int)path.StrokeThickness;
            if (strokeThickness < 2)
            {
                strokeThickness = 2;
            }
            for (int i = 0; i < c; i++)
            {
                var point1 = path.Points[i];
                if (i + 1 < c)
                {
                    var point2 = path.Points[i + 1];
                    DrawArrowLine(source, point1, point2, path.Stroke, strokeThickness);
                }
            }
        }

        /// <summary>
        /// 绘制轮廓
        /// </summary>
        /// <param name="image"> 原图 </param>
        /// <param name="ExternPoint_Buffer"> 数据 </param>
        /// <param name="ExternPoint_Buffer_OkColor">匹配成功非最佳 点颜色</param>
        /// <param name="ExternPoint_Buffer_NgColor"> 匹配失败点颜色 </param>
        /// <param name="ExternPoint_Buffer_Opacity"> 透明度 </param>
        private static unsafe void DrawOutLinePoint(Mat image, List<byte[]> ExternPoint_Buffer, List<int> ExternPoint_Buffer_OkColor, List<int> ExternPoint_Buffer_NgColor, List<double> ExternPoint_Buffer_Opacity)
        {
            // These defaults apply only when a color or opacity list is shorter than the buffer
            // list.
            int defaultOkColor = 0xff00;   // 绿色Argb
            int defaultNgColor = 0xffff00; // 黄色Argb
            float defaultOpacity = 1f;

            if (ExternPoint_Buffer != null)
            {
                // Each buffer is read as a packed array of IMVS_PATMATCH_POINT_INFO records, so
                // the record layout must match the bytes exactly.
                int IMVS_PATMATCH_POINT_INFO_STRUCT_SIZE = Marshal.SizeOf<IMVS_PATMATCH_POINT_INFO>();
                int Outline_Buffer_ChooseCount = 0;
                while (Outline_Buffer_ChooseCount < ExternPoint_Buffer.Count)
                {
                    // The low 24 bits keep the caller's RGB. Alpha is applied separately below.
                    int okColor = ExternPoint_Buffer_OkColor.Count > Outline_Buffer_ChooseCount ? ExternPoint_Buffer_OkColor[Outline_Buffer_ChooseCount] & ((1 << 24) - 1) : defaultOkColor;
                    int ngColor = ExternPoint_Buffer_NgColor.Count > Outline_Buffer_ChooseCount ? ExternPoint_Buffer_NgColor[Outline_Buffer_ChooseCount] & ((1 << 24) - 1) : defaultNgColor;
                    double opacity = ExternPoint_Buffer_Opacity.Count > Outline_Buffer_ChooseCount ? ExternPoint_Buffer_Opacity[Outline_Buffer_ChooseCount] : defaultOpacity;
                    // Opacity 1.0 gives 255 << 24, which sets the sign bit; the OR and the masks
                    // in CvGetColorFromInt still pick out the right bytes.
                    int color = ((int)(opacity * 255)) << 24;

                    int nativeOkColor = color | okColor;
                    int nativeNgColor = color | ngColor;
                    // Points whose score is neither 0 nor 1 use this color: alpha plus 0xFF in
                    // bits 16-23, the red byte in ARGB order.
                    int middleColor = color | (((1 << 8) - 1) << 16);

                    var imageOutline = ExternPoint_Buffer[Outline_Buffer_ChooseCount];

                    if (imageOutline == null)
                    {
                        Outline_Buffer_ChooseCount++;
                        continue;
                    }
                    var nLenth = imageOutline.Length;

                    // The array is pinned so the pointer stays valid while the records are walked.
                    fixed (byte* ptrImageOutline = imageOutline)
                    {
                        var pPoint = (IMVS_PATMATCH_POINT_INFO*)ptrImageOutline; ;

                        // Any bytes past the last whole record are ignored; for example, a
                        // 100-byte buffer with a 12-byte record yields 8 records.
                        var OutlinePointCount = nLenth / IMVS_PATMATCH_POINT_INFO_STRUCT_SIZE;

                        int m_nPenColor;
                        for (int i = 0; i < OutlinePointCount; i++)
                        {
                            var MatchOutlineX = (int)(*pPoint).MatchOutlineX;
                            // Points outside 0 to Width are skipped, and the range includes Width
                            // itself. The pointer must still advance, or later points would be
                            // read from the wrong record.
                            if (MatchOutlineX < 0 || MatchOutlineX > image.Width)
                            {
                                pPoint++;
                                continue;
                            }
                            var MatchOutlineY = (int)(*pPoint).MatchOutlineY;
                            if (MatchOutlineY < 0 || MatchOutlineY > image.Height)
                            {
                                pPoint++;
                                continue;
                            }

                            // The score is truncated to an int before the switch, so 0.9 counts as
                            // 0 and picks the OK color.
                            switch ((int)(*pPoint).MatchOutlineScore)
                            {
                                case 0:
                                    m_nPenColor = nativeOkColor;
                                    break;
                                case 1:
                                    m_nPenColor = nativeNgColor;
                                    break;
                                default:
                                    m_nPenColor = middleColor;
                                    break;
                            }

                            // The pointer advances before drawing, and every path through the loop
                            // advances it exactly once.
                            pPoint++;
                            var mCC = CvGetColorFromInt(m_nPenColor);
                            image.Circle(MatchOutlineX, MatchOutlineY, 1, new OpenCvSharp.Scalar(mCC.B, mCC.G, mCC.R), 1, LineTypes.Link8, 0);
                        }
                    }
                    Outline_Buffer_ChooseCount++;
                }
            }
        }

        /// <summary>
        /// 画直线段夹角
        /// </summary>
        /// <param name="source"></param>
        /// <param name="angle"></param>
        private static void DrawLineAngle(Mat source, IAngleShape angle)
        {
            // Draws both rays as dashed lines, a 25-pixel arc between them around the
            // intersection, and the angle value as a label.
            System.Windows.Vector toStartVector = new System.Windows.Vector();
            System.Windows.Vector toEndVector = new System.Windows.Vector();
            DrawDashLine(source, angle.InitialLineStartPoint.X, angle.InitialLineStartPoint.Y,
                angle.InitialLineEndPoint.X, angle.InitialLineEndPoint.Y, (float)angle.StrokeThickness, angle.Stroke, 3);
            DrawDashLine(source, angle.TerminalLineStartPoint.X, angle.TerminalLineStartPoint.Y,
                angle.TerminalLineEndPoint.X, angle.TerminalLineEndPoint.Y, (float)angle.StrokeThickness, angle.Stroke, 3);
            toStartVector = new System.Windows.Vector(angle.InitialLineEndPoint.X - angle.InitialLineStartPoint.X,
                angle.InitialLineEndPoint.Y - angle.InitialLineStartPoint.Y);
            // Unit direction vectors scaled to 25 pixels put the arc's endpoints on each ray, 25
            // pixels from the intersection, matching the arc radius.
            toStartVector.Normalize();
            toStartVector = toStartVector * 25;

            toEndVector = new System.Windows.Vector(angle.TerminalLineEndPoint.X - angle.TerminalLineStartPoint.X,
                          angle.TerminalLineEndPoint.Y - angle.TerminalLineStartPoint.Y);
            toEndVector.Normalize();
            toEndVector = toEndVector * 25;
            var center = new System.Windows.Point(angle.Intersection.X,
                         angle.Intersection.Y);
            var startPoint = center + toStartVector;
            var endPoint = center + toEndVector;
            // The thickness passed here is truncated; the arc method then raises it to at least 2.
            DrawArc(source, angle.Intersection.X, angle.Intersection.Y, startPoint.X, startPoint.Y, endPoint.X, endPoint.Y, 25,
                   (int)angle.StrokeThickness, angle.Stroke);
            // "N1" gives one decimal place with the current culture's separators; for example,
            // 45.25 becomes "45.3°".
            string Text = angle.Angle.ToString("N1") + "°";
            DrawText(source, angle.Intersection, Text, 14, angle.Stroke);
        }

        /// <summary>
        /// 画弧
        /// </summary>
        private static void DrawArc(Mat img, double centerX, double centerY, double startX, double startY, double endX, double endY,
                          double radius, int thickness, string color)
        {
            // Atan2 gives angles from −180 to 180 degrees. The arc always spans the smaller side
            // between the two directions.
            double startAngle = Math.Atan2(startY - centerY, startX - centerX) * 180 / Math.PI;
            double endAngle = Math.Atan2(endY - centerY, endX - centerX) * 180 / Math.PI;
            double angle = Math.Abs(endAngle - startAngle);
            double max = Math.Max(startAngle, endAngle);
            double min = Math.Min(startAngle, endAngle);
            var strokeColor = System.Drawing.ColorTranslator.FromHtml(color);
            // When the difference exceeds 180, the arc crosses the ±180 seam. Shifting min by 360
            // sweeps the short way: start 170° and end −170° give an ellipse from 170 to 190, a
            // 20-degree arc.
            if (angle > 180)
            {
                min += 360;
            }
            if (thickness < 2)
            {
                thickness = 2;
            }
            Cv2.Ellipse(img, new OpenCvSharp.Point(centerX, centerY), new OpenCvSharp.Size(radius, radius),
                        0, min, max, new OpenCvSharp.Scalar(strokeColor.B, strokeColor.G, strokeColor.R), thickness);
        }

        /// <summary>
        /// 画有间隔的线
        /// </summary>
        private static void DrawDashLine(Mat source, double startX, double startY, double endX, double endY,
            float strokeThickness, string color, double interval)
        {
            // Splits the segment into steps of about interval pixels, then draws every other step,
            // so dashes and gaps alternate.
            double deltaX = Math.Abs(startX - endX);
            double deltaY = Math.Abs(startY - endY);
            // The step count is the length divided by interval, truncated. A zero-length segment
            // gives 0, so the loop does not run and nothing is drawn.
            var iterationCount = (int)(Math.Sqrt(deltaX * deltaX + deltaY * deltaY) / interval);
            var detailDeltaX = deltaX / iterationCount;
            var detailDeltaY = deltaY / iterationCount;
            var symbolX = startX < endX ? 1 : -1;
            var symbolY = startY < endY ? 1 : -1;
            // For example, length 30 with interval 3 gives 10 steps and dashes over steps 0-1,
            // 2-3, 4-5, 6-7 and 8-9: five 3-pixel dashes.
            for (var i = 0; i < iterationCount; i++)
            {
                var p1 = new System.Windows.Point((float)(startX + symbolX * i * detailDeltaX), (float)(startY + symbolY * i * detailDeltaY));
                // This second increment, plus the loop's own, moves i two steps per pass, which
                // makes the gap after each dash.
                i++;
                var p2 = new System.Windows.Point((float)(startX + symbolX * i * detailDeltaX), (float)(startY + symbolY * i * detailDeltaY));
                // Each dash is drawn as a short arrowed line.
                DrawArrowLine(source, p1, p2, color, strokeThickness);
            }
        }

        /// <summary>
        /// 硬盘剩余空间(b)
        /// </summary>
        public static long GetHardDiskFreeSpace(string str_HardDiskName)
        {
            // Takes a drive letter, appends ":\" and matches it upper-cased against DriveInfo
            // names. With no match it returns 0, which makes CheckData's space test fail for any
            // buffer of 8 bytes or more.
            long freeSpace = 0;
            str_HardDiskName = str_HardDiskName + @":\";
            System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
            foreach (System.IO.DriveInfo drive in drives)
            {
                if (drive.Name == str_HardDiskName.ToUpper())
                {
                    freeSpace = drive.TotalFreeSpace;
                }
            }
            return freeSpace;
        }
        #endregion

        #region 判断一个字符是否是汉字、数字、英文字母 

        /// <summary> 

        /// 判断一个字符是否是汉字 

        /// </summary> 
        private static bool IsChinese(string value)
        {
            // Matches exactly one character in the basic CJK unified ideograph block, U+4E00 to
            // U+9FA5. Text wrapping uses it to choose the wide sample glyph.
            Regex r = new Regex(@"^[\u4e00-\u9fa5]$");
            return r.IsMatch(value);
        }
        /// <summary> 

        /// 判断一个字符是否是数字 

        /// </summary> 
        private static bool IsNumber(string value)
        {
            // Matches exactly one ASCII digit. Non-ASCII digits fall through to the letter width
            // in wrapping.
            Regex r = new Regex(@"^[0-9]$");
            return r.IsMatch(value);
        }

        /// <summary> 

        /// 判断一个字符是否是英文字母 

        /// </summary> 
        private static bool IsWord(string value)
        {
            // Matches exactly one ASCII letter, upper or lower case.
            Regex r = new Regex("^[a-zA-Z]$");
            return r.IsMatch(value);
        }

        /// <summary> 

        /// 判断一个字符是否是汉字或者数字或者英文字母 

        /// </summary> 
        private static bool IsChineseOrNumberOrWord(string value)
        {
            // A single-character test combining the three ranges above.
            Regex r = new Regex(@"^[\u4e00-\u9fa5a-zA-Z0-9]$");
            return r.IsMatch(value);
        }


        #endregion


        #region OpenCV绘制文字并支持中文

        /// <summary>
        /// 获得当前颜色
        /// </summary>        
        private static System.Drawing.Color CvGetColorFromInt(int nColor)
        {
            // Unpacks an ARGB int into a System.Drawing.Color. A zero alpha byte is treated as
            // fully opaque, so colors packed without alpha, such as 0x00FF00, still draw. Callers
            // here use only the B, G and R channels.
            if (Convert.ToByte((nColor >> 24) & 255) == 0)
            {
                var tColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(
                    Convert.ToByte(255),
                    Convert.ToByte((nColor >> 16) & 255),
                    Convert.ToByte((nColor >> 8) & 255),
                    Convert.ToByte((nColor & 255))));
                // The value passes through a WPF color and back. The channels come out unchanged,
                // so the result is the same as building the Drawing color directly.
                var dColor = System.Drawing.Color.FromArgb((int)tColor.Color.A, (int)tColor.Color.R, (int)tColor.Color.G, (int)tColor.Color.B);
                return dColor;
            }
            else
            {
                var tColor = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(
                    Convert.ToByte((nColor >> 24) & 255),
                    Convert.ToByte((nColor >> 16) & 255),
                    Convert.ToByte((nColor >> 8) & 255),
                    Convert.ToByte((nColor & 255))));
                var dColor = System.Drawing.Color.FromArgb((int)tColor.Color.A, (int)tColor.Color.R, (int)tColor.Color.G, (int)tColor.Color.B);
                return dColor;
            }
        }
        /// <summary>
        /// 支持中文多行文本
        /// </summary>
        /// <param name="img"></param>
        /// <param name="pt"></param>
        /// <param name="scalar"></param>
        /// <param name="size"></param>
        /// <param name="str"></param>
        private static void DrawMultiLineText(Mat img, OpenCvSharp.Point pt, Scalar scalar, int size, string str)
        {
            // Null or empty text draws nothing. Otherwise the whole string, including any line
            // breaks inserted by DrawText, goes to PutTextZh in one call.
            if (str == "" || str == null)
            {
                return;
            }

            img.PutTextZh(str, pt, size, scalar, "Microsoft YaHei");
        }

        /// <summary>
        /// 支持中文多行文本
        /// </summary>
        /// <param name="img"></param>
        /// <param name="pt"></param>
        /// <param name="scalar"></param>
        /// <param name="size"></param>
        /// <param name="str"></param>
        private static void DrawMultiLineText(Mat img, OpenCvSharp.Point pt, Scalar scalar, int size, string str, float width, float height)
        {
            // Width-limited variant: if a width or height is given, it splits the text into lines
            // of equal character count.
            if (str == "" || str == null)
            {
                return;
            }

            if (size < 1)
            {
                size = 1;
            }

            // Text is capped at 4000 characters before drawing.
            if (str.Length > 4000)
            {
                str = str.Substring(0, 4000);
            }

            // If both limits are zero, the string is drawn in one call with no splitting.
            if (width == 0 && height == 0)
            {
                img.PutTextZh(str, pt, size, scalar, "微软雅黑");
            }
            else
            {
                // The line count is the measured width divided by the limit, rounded up.
                // Characters per line come from the same ratio times the string length.
                OpenCvSharp.Size textSize = GetTextSize(str, size);
                float count = textSize.Width / width;
                int b = (int)Math.Ceiling(count);
                // For example, 100 characters measuring 500 pixels with a 200-pixel limit give 3
                // lines and 40 characters per line: 40, 40 and the remaining 20.
                int a1 = (int)(width / textSize.Width * str.Length);
                int startLength = 0;
                for (int i = 0; i < b; i++)
                {
                    // The last line takes the rest of the string, so the rounding in the per-line
                    // count is absorbed there.
                    if (i == (b - 1))
                    {
                        img.PutTextZh(str.Substring(startLength), pt, size, scalar, "微软雅黑");
                        startLength = startLength + a1;
                    }
                    else
                    {
                        img.PutTextZh(str.Substring(startLength, a1), pt, size, scalar, "微软雅黑");
                        startLength = startLength + a1;
                    }
                    // Each line moves down by the height of one measurement of the whole string.
                    pt.Y = pt.Y + textSize.Height;
                }

            }

        }

        private static OpenCvSharp.Size GetTextSize(string Text, double Size)
        {
            // The requested size is divided by 1.3333333 before measuring. Unlike MeasureText, the
            // current thread culture is used.
            Size = Size / 1.3333333;
            var formattedText = new System.Windows.Media.FormattedText(Text, System.Threading.Thread.CurrentThread.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface("微软雅黑"), Size, System.Windows.Media.Brushes.White);
            return new OpenCvSharp.Size(formattedText.Width, formattedText.Height);
        }
        #endregion


        #region ThorugLin
        /// <summary>
        /// 计算直线与图形边界相交的点
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <param name="borderPoint1"></param>
        /// <param name="borderPoint2"></param>
        /// <returns></returns>
        private static bool CalBoderPoint(System.Windows.Point pt1, System.Windows.Point pt2, int Width, int Height, out System.Windows.Point borderPoint1, out System.Windows.Point borderPoint2)
        {
            // Both outputs are reset first, so any output left unset by the branches below reads
            // (0,0).
            borderPoint1 = default(System.Windows.Point);
            borderPoint2 = default(System.Windows.Point);
            // Coincident points give no direction, so the method reports failure and the caller
            // draws nothing.
            if (pt1.X == pt2.X && pt1.Y == pt2.Y)
            {
                return false;
            }
            //垂直
            if (pt1.X == pt2.X)
            {
                // A vertical line runs from the top edge (y = 0) to y = Height at the same X. A
                // horizontal line below does the same from x = 0 to x = Width.
                borderPoint1.X = pt1.X;
                borderPoint1.Y = 0;
                borderPoint2.X = pt1.X;
                borderPoint2.Y = Height;
            }
            //水平
            else if (pt1.Y == pt2.Y)
            {
                borderPoint1.X = 0;
                borderPoint1.Y = pt1.Y;
                borderPoint2.X = Width;
                borderPoint2.Y = pt1.Y;
            }
            else
            {
                System.Windows.Point[] boderPoint = new System.Windows.Point[4];
                int[] flag = { 1, 1, 1, 1 };// = 1表示界内，为0则舍弃
                double k = 0, b = 0;
                // Slope and intercept of y = kx + b. Vertical lines never reach this division,
                // because they were handled above.
                k = (pt1.Y - pt2.Y) / (pt1.X - pt2.X);
                b = pt2.Y - k * pt2.X;
                //左边界
                boderPoint[0].X = 0;
                // Border coordinates are truncated to integers before the range tests, and a point
                // exactly on a corner or edge counts as inside.
                boderPoint[0].Y = (int)b;
                if (boderPoint[0].Y < 0 || boderPoint[0].Y > Height)
                {
                    flag[0] = 0;
                }
                //右边界
                boderPoint[1].X = Width;
                boderPoint[1].Y = (int)(k * boderPoint[1].X + b);
                if (boderPoint[1].Y < 0 || boderPoint[1].Y > Height)
                {
                    flag[1] = 0;
                }
                //上边界
                boderPoint[2].Y = 0;
                // The top and bottom crossings solve x = (y − b) / k. For example, y = 0.5x + 10
                // in a 100x100 image gives left (0,10) and right (100,60), while top (−20) and
                // bottom (180) fall outside.
                boderPoint[2].X = (int)((boderPoint[2].Y - b) / k);
                if (boderPoint[2].X < 0 || boderPoint[2].X > Width)
                {
                    flag[2] = 0;
                }
                //下边界
                boderPoint[3].Y = Height;
                boderPoint[3].X = (int)((boderPoint[3].Y - b) / k);
                if (boderPoint[3].X < 0 || boderPoint[3].X > Width)
                {
                    flag[3] = 0;
                }
                // The first two distinct in-range border hits become the endpoints (a line through
                // a corner hits two borders there). If fewer than two are in range, the unfilled
                // output stays at (0,0).
                int index = 0;
                //保存相交界内的点到pBorderPt[0]和pBorderPt[1]
                for (int i = 0; i < 4; i++)
                {
                    if (flag[i] == 1)
                    {
                        if (index == 0)
                        {
                            borderPoint1.X = boderPoint[i].X;
                            borderPoint1.Y = boderPoint[i].Y;
                            index++;
                        }
                        else if (index == 1 && boderPoint[i] != borderPoint1)
                        {
                            borderPoint2.X = boderPoint[i].X;
                            borderPoint2.Y = boderPoint[i].Y;
                            index++;
                        }
                    }
                }
            }
            return true;
        }
        #endregion
    }
}
