/*
 * Draws overlay graphics onto the mView canvas of DorderixImageView, on top of the image in
 * sImage: lines, dotted lines, arrows, coordinate axes, arcs, ellipses, annular sectors, polygons,
 * short outline segments and text. The drawing methods do nothing when sImage has no Source. They
 * multiply image coordinates by the factor from GetRatio() and divide stroke widths by sfr.ScaleX
 * times viewScal before adding the element to mView. Elements from the methods ending in E go into
 * shapeListE, where ClearShapesByData can find them again by DataContext; CreatCharacter,
 * CreatCircle and CreatLine put theirs in shapeList instead and switch hit testing off. Composite
 * shapes are built from simpler ones: an axis is an arrow plus rotated text, an arrow draws its
 * head through CreateLineE, a dotted line is a run of CreatLine calls, and a full-turn arc becomes
 * an ellipse.
 */
using Apps.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using Shapes = System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Interactivity;//鼠标事件以及配置文件属性所需要的命名
using System.Globalization;
using System.Xml.Linq;
using System.Windows.Controls.Primitives;

using Apps.Localization;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// DorderixImageViewControl.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixImageView : UserControl, INotifyPropertyChanged, IRoiOwner
    {
        #region 绘图相关方法

        /// <summary>
        /// Reads ptList as consecutive pairs (0,1), (2,3) and so on, and draws a segment for each
        /// pair as one Path. The Path is recorded in shapeListE and in pointPathE, and each segment
        /// is also added to the shared geometryGroup.
        /// </summary>
        public void CreateOutLineE(List<Point> ptList, int color, double opacity, string tips)
        {
            if (sImage.Source == null)
            {
                return;
            }

            var convertRatio = GetRatio();
            
            // Updates the shared pointWidth field from PointWidthBase and the current sfr.ScaleX
            // and viewScal values each time an outline is drawn.
            pointWidth = PointWidthBase / (sfr.ScaleX * viewScal);
            GeometryGroup g = null;
            g = new GeometryGroup();
            // Steps by two, so a trailing unpaired point in an odd-length list is ignored.
            for (int i = 0; i < ptList.Count; i += 2)
            {
                if (i + 1 < ptList.Count)
                {
                    // Only pairs whose X and Y each differ by less than 2 image units are drawn.
                    // For example, (10,10)-(11,11) passes, but (10,10)-(13,10) is skipped.
                    if (Math.Abs(ptList[i].X - ptList[i + 1].X) < 2 && Math.Abs(ptList[i].Y - ptList[i + 1].Y) < 2)
                    {
                        GeometryGroup gg = new GeometryGroup();
                        LineGeometry lineG = new LineGeometry(new Point(ptList[i].X * convertRatio, ptList[i].Y * convertRatio),
                            new Point(ptList[i + 1].X * convertRatio, ptList[i + 1].Y * convertRatio));
                        g.Children.Add(lineG);
                        gg.Children.Add(lineG);
                        // Each segment is wrapped in its own small group inside geometryGroup, as
                        // well as going into g, which becomes this path's Data.
                        geometryGroup.Children.Add(gg);
                    }
                }

            }

            Path p = new Path();
            p.Stroke = GetColorFromInt(color);
            // Stroke thickness is 1 divided by sfr.ScaleX times viewScal, so the line gets thinner
            // on the canvas as that product grows.
            p.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            p.IsHitTestVisible = false;
            p.Opacity = opacity;
            p.Data = g;
            mView.Children.Add(p);
            shapeListE.Add(p);
            pointPathE.Add(p);
        }

        /// <summary>
        /// Places plain light-green text at an image position, scaled by GetRatio(). The result
        /// goes into shapeList rather than shapeListE and does not respond to the mouse.
        /// </summary>
        public void CreatCharacter(string text, double fStartX, double fStartY, double fAngle)
        {
            if (sImage.Source == null)
            {
                return;
            }

            var convertRatio = GetRatio();
            TextBlock textBolck = new TextBlock();
            textBolck.Foreground = Brushes.LightGreen;
            textBolck.Text = text;
            textBolck.IsHitTestVisible = false;
            textBolck.SetValue(Canvas.TopProperty, (fStartY) * convertRatio);
            textBolck.SetValue(Canvas.LeftProperty, (fStartX) * convertRatio);
            // Angles outside -180 to 180 leave the text unrotated.
            if (fAngle >= -180 && fAngle <= 180)
            {
                RotateTransform rotateTransform1 = new RotateTransform(fAngle);
                rotateTransform1.CenterX = textBolck.ActualWidth / 2;
                rotateTransform1.CenterY = textBolck.ActualHeight / 2;
                textBolck.RenderTransform = rotateTransform1;
            }
            mView.Children.Add(textBolck);
            shapeList.Add(textBolck);
        }

        // 指定宽度下的最大字体大小
        private double CalculateMaxWidthFontSize(double width, double endFontSize, string text, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch)
        {
            // A NaN width means no limit, so the requested maximum size is used unchanged.
            if (double.IsNaN(width))
            {
                return endFontSize;
            }

            // If the text already fits at the largest allowed size, no search is needed.
            if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, endFontSize).WidthIncludingTrailingWhitespace < width)
            {
                return endFontSize;
            }

            // Binary search between 0 and endFontSize for the largest size whose measured width
            // stays below the target. A midpoint is accepted when the text fits at that size but
            // is wider than the target at size plus the step `space`.
            var startFontSize = 0.0; 
            while (endFontSize > 0)
            {
                // Example: with endFontSize 40 and startFontSize 0, the first try is 20. If 20
                // fits but 20 plus space does not, 20 is returned. Otherwise the bound on the
                // failing side moves past the midpoint by space and the search repeats.
                var fontSize = (endFontSize + startFontSize) / 2;
                if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize).WidthIncludingTrailingWhitespace < width && 
                    MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize + space).WidthIncludingTrailingWhitespace > width)
                {
                    return fontSize;
                }

                // Too narrow raises the lower bound, and too wide lowers the upper bound. An exact
                // width match returns immediately through the else branch.
                if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize).WidthIncludingTrailingWhitespace < width)
                {
                    startFontSize = fontSize + space;
                }
                else if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize).WidthIncludingTrailingWhitespace > width)
                {
                    endFontSize = fontSize - space;
                }
                else
                {
                    return fontSize;
                }
            }

            // Reached only when the upper bound has dropped to zero or below; the control's own
            // FontSize property is returned in that case.
            return FontSize;
        }

        // 指定高度下的最大字体大小
        private double CalculateMaxHeightFontSize(double height, double endFontSize, string text, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch)
        {
            // Mirrors CalculateMaxWidthFontSize, but compares the measured text height instead of
            // its width. A NaN height returns endFontSize unchanged.
            if (double.IsNaN(height))
            {
                return endFontSize;
            }

            if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, endFontSize).Height < height)
            {
                return endFontSize;
            }

            var startFontSize = 0.0; 
            while (endFontSize > 0)
            {
                var fontSize = (endFontSize + startFontSize) / 2;
                if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize).Height < height && 
                    MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize + space).Height > height)
                {
                    return fontSize;
                }

                if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize).Height < height)
                {
                    startFontSize = fontSize + space;
                }
                else if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize).Height > height)
                {
                    endFontSize = fontSize - space;
                }
                else
                {
                    return fontSize;
                }
            }

            // As in the width search, the loop ending with no upper bound left falls back to the
            // control's FontSize.
            return FontSize;
        }

        // 创建文字
        public double CreatCharacterE(string text, double startX, double startY, double angle, int fontSize, string color,
            double opacity, double nextPos = 0, double width = 0, double height = 0, string tip = "", bool needTip = false, object dataSource = null)
        {
            // Returns the Y position, in image units, just below the drawn text, so callers can
            // pass it back as the start of the next line. The early exits return 0, or nextPos
            // when the start lies outside the image.
            if (sImage.Source == null)
            {
                return 0;
            }

            // A start point past the image's right or bottom edge draws nothing and hands back the
            // caller's nextPos, so stacked text keeps its position.
            if (startX > GetImageWidth() || startY > GetImageHeight())
            {
                return nextPos;
            }

            // Text equal to the localized module-error message, or to the built-in fallback string
            // when the lookup returns null, is not drawn.
            if (text == (AppLocalizationService.GetLang("Lang_ModuleErr") ?? "模块执行异常"))
            {
                return 0;
            }

            // A size of 0, or one above 1000, is replaced by 10.
            if (fontSize == 0 || fontSize > 1000)
            {
                fontSize = 10;
            }
            var convertRatio = GetRatio();
            TextBlock textBolck = new TextBlock() { DataContext = dataSource};
            textBolck.IsHitTestVisible = false;
            textBolck.TextWrapping = TextWrapping.Wrap;
            textBolck.Text = text;
            textBolck.SetValue(Canvas.TopProperty, (startY) * convertRatio);
            textBolck.SetValue(Canvas.LeftProperty, (startX) * convertRatio);
            // Wrapping is limited to the width of sImage.
            textBolck.MaxWidth = sImage.Width;//允许换行的最大宽度
            // When both a box width and a box height are given, they are converted to canvas
            // units. The font then takes the smaller of the two fitted sizes, each capped at
            // fontSize, so the text fits both limits.
            if (width != 0 && height != 0)
            {
                textBolck.FontSize = Math.Min(CalculateMaxWidthFontSize(width * convertRatio, fontSize, textBolck.Text, textBolck.FontFamily, textBolck.FontStyle, textBolck.FontWeight, textBolck.FontStretch),
                    CalculateMaxHeightFontSize(height * convertRatio, fontSize, textBolck.Text, textBolck.FontFamily, textBolck.FontStyle, textBolck.FontWeight, textBolck.FontStretch));
            }
            else
            {
                textBolck.FontSize = fontSize;
            }
            textBolck.Foreground = GetBrushByString(color);
            textBolck.Opacity = opacity;
            textBolck.ToolTip = tip;
            // The element only takes mouse hits, which its tooltip needs, when needTip is set and
            // the tip is non-empty and differs from the displayed text.
            if (tip != "" && tip != text && needTip)
            {
                textBolck.IsHitTestVisible = true;
            }
            // The rotation has no explicit centre, so it turns about the element's top-left
            // corner, the point placed at (startX, startY).
            if (angle >= -180 && angle <= 180)
            {
                RotateTransform rotateTransform1 = new RotateTransform(angle);
                textBolck.RenderTransform = rotateTransform1;
            }
            
            mView.Children.Add(textBolck);
            shapeListE.Add(textBolck);
            // Measures the text as a single unwrapped line at the chosen font size. The height is
            // divided by the ratio to get back to image units.
            var size = GetTextDisplayWidth(textBolck.Text, textBolck.FontFamily, textBolck.FontStyle, textBolck.FontWeight, textBolck.FontStretch, textBolck.FontSize);
            // Example: a measured height of 14 canvas units, a ratio of 0.5 and startY 100 give 14
            // / 0.5 + 100 + 0.5 = 128.5.
            return size.Height / convertRatio + startY + 0.5;

        }

        /// <summary>
        /// Removes every element from shapeListE and mView whose DataContext is the same object as
        /// dataSource. A null dataSource does nothing.
        /// </summary>
        public void ClearShapesByData(object dataSource)
        {
            if (dataSource == null) return;
            // The comparison uses == on object, which is reference equality.
            var shapesListByDataSource = shapeListE.Where(p => p.DataContext == dataSource);
            if (shapesListByDataSource.Count() > 0)
            {
                // The lazy query is copied to a list before removal, because removing from
                // shapeListE while enumerating a query over it would invalidate the enumeration.
                shapesListByDataSource.ToList().ForEach(
                    p =>
                    {
                        this.mView.Children.Remove(p);
                        this.shapeListE.Remove(p);
                    }
                    );
            }
        }
        /// <summary>
        /// Unpacks a 32-bit value as ARGB, with alpha in the top byte and blue in the low byte. An
        /// alpha of 0 is treated as fully opaque. For example, 0x00FF0000 gives opaque red, while
        /// 0x80FF0000 gives red with alpha 128.
        /// </summary>
        private static SolidColorBrush GetColorFromInt(int nColor)
        {
            // The mask after the shift keeps the result in 0..255 even when the int is negative
            // because the top bit is set.
            if (Convert.ToByte((nColor >> 24) & 0xff) == 0)
            {
                return new SolidColorBrush(Color.FromArgb(Convert.ToByte(255),
            Convert.ToByte((nColor >> 16) & 0xff),
            Convert.ToByte((nColor >> 8) & 0xff),
            Convert.ToByte(nColor & 0xff)));
            }
            else
                return new SolidColorBrush(Color.FromArgb(Convert.ToByte((nColor >> 24) & 0xff),
            Convert.ToByte((nColor >> 16) & 0xff),
            Convert.ToByte((nColor >> 8) & 0xff),
            Convert.ToByte(nColor & 0xff)));
        }

        /// <summary>
        /// Draws X and Y axis arrows from a common centre, each labelled with its letter. Both
        /// arrows have the same length, 5% of ImageSourceWidth; for example, an image 2000 wide
        /// gives arrows 100 units long.
        /// </summary>
        public void CreatAxis(float fCenterX, float fCenterY, float VectorX_X, float VectorX_Y, float VectorY_X, float VectorY_Y, string tips, string color, double opacity)
        {
            if (sImage.Source == null)
            {
                return;
            }

            float AxisLenth = (float)((this.ImageSourceWidth) * 0.05);
            var CenterPoint = new Point(fCenterX, fCenterY);

            DrawAxis("X", CenterPoint, VectorX_X, VectorX_Y, AxisLenth, tips, color, opacity);
            DrawAxis("Y", CenterPoint, VectorY_X, VectorY_Y, AxisLenth, tips, color, opacity);
        }

        /// <summary>
        /// Draws one axis as an arrow of length AxisLenth along (Vector_X, Vector_Y) from
        /// CenterPoint. It then places the axis letter at a fixed font size of 7, shifted sideways
        /// beside the tip and rotated to follow the axis.
        /// </summary>
        private void DrawAxis(string text, Point CenterPoint, float Vector_X, float Vector_Y, float AxisLenth,
            string tips, string color, double opacity)
        {
            int fontSize = 7;

            var convertRatio = (float)GetRatio();
            var vector = new Vector(Vector_X, Vector_Y);
            // A zero direction vector normalizes to NaN components, and the axis is then skipped
            // entirely.
            vector.Normalize();
            if (double.IsNaN(vector.X) || double.IsNaN(vector.Y))
            {
                return;
            }

            // Example: centre (50,50), direction (3,4) normalized to (0.6,0.8), and length 100
            // give an end point of (110,130).
            var endPoint = CenterPoint + vector * AxisLenth;

            //创建箭头
            CreateArrowE(CenterPoint.X, CenterPoint.Y, endPoint.X, endPoint.Y, color, tips, true, opacity, true, false, 1, false);

            //测量坐标轴文本大小，并移动至箭头前端
            var textDisplaySize = GetTextDisplayWidth(text, this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch, fontSize);
            var movePoint = endPoint;
            // The perpendicular (-Y, X) is used to move the label sideways off the arrow tip. It
            // is normalized and checked for NaN in the same way as the axis direction.
            var UnitvectorX = new Vector(-Vector_Y, Vector_X);        // 利于y坐标轴，水平向左偏移的单位向量
            UnitvectorX.Normalize();
            if (double.IsNaN(UnitvectorX.X) || double.IsNaN(UnitvectorX.Y))
            {
                return;
            }
            // Flips the perpendicular if needed so its cross product with the axis direction is
            // not negative.
            if (Vector.CrossProduct(vector, UnitvectorX) < 0)
            {
                UnitvectorX = -UnitvectorX;
            }
            // The label width is measured in canvas units, so it is divided by convertRatio before
            // use, because CreatCharacterE multiplies positions by the ratio again. Half of that
            // width is the offset applied.
            Point centerPoint = movePoint + UnitvectorX * textDisplaySize.Width / convertRatio / 2;

            // 创建坐标轴文本
            var angle = Vector.AngleBetween(new Vector(0, 1), vector);
            // The label rotation is the angle from the downward vector (0,1) to the axis
            // direction. For example, an axis along (1,0) gives -90 degrees.
            CreatCharacterE(text, centerPoint.X, centerPoint.Y, angle, fontSize, color, opacity);
        }

        //测试文本显示长度，用户显示坐标轴字母
        public static Size GetTextDisplayWidth(string str, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double FontSize)
        {
            // Returns the unwrapped width and height of the string for the given typeface and
            // size.
            FormattedText formattedText = MeasureText(str, fontFamily, fontStyle, fontWeight, fontStretch, FontSize);
            return new Size(formattedText.Width, formattedText.Height);
        }

        /// <summary>
        /// Builds FormattedText with the current UI culture, left-to-right flow and a black brush.
        /// Only its measurements are used here.
        /// </summary>
        private static FormattedText MeasureText(string str, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double FontSize)
        {
            return new FormattedText(
                str,
                System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(fontFamily, fontStyle, fontWeight, fontStretch),
                FontSize, Brushes.Black);
        }

        /// <summary>
        /// Draws a straight line from start to end, then two head strokes at the end point through
        /// CreateLineE. The coordinates are image units; the shaft alone is scaled here, and the
        /// head points are computed before any ratio is applied.
        /// </summary>
        public void CreateArrowE(double fStartX,
            double fStartY,
            double fEndX,
            double fEndY,
            string nColor,
            string tips,
            bool needLabel,
            double opacity,
            bool singleDir = false,
            bool IsThroughLine = false,
            double strokeThickness = 1,
            bool isDashed = false)
        {
            if (sImage.Source == null)
            {
                return;
            }

            var convertRatio = GetRatio();
            Shapes.Line line = new Shapes.Line();

            // Adds half a unit to each coordinate before scaling. For example, x = 10 with ratio 2
            // becomes 21.
            line.X1 = (fStartX + 0.5) * convertRatio;
            line.Y1 = (fStartY + 0.5) * convertRatio;
            line.X2 = (fEndX + 0.5) * convertRatio;
            line.Y2 = (fEndY + 0.5) * convertRatio;
            line.Stroke = GetBrushByString(nColor);
            line.IsHitTestVisible = true;
            line.Opacity = opacity;
            line.ToolTip = tips;
            // The requested thickness is divided by sfr.ScaleX times viewScal.
            line.StrokeThickness = 1 * strokeThickness / (sfr.ScaleX * viewScal);
            mView.Children.Add(line);
            shapeListE.Add(line);

            float fArrowLength = 10;
            // a is the direction from the end point back toward the start, in degrees. For a start
            // of (0,0) and an end of (100,0), atan2(0, -100) gives 180.
            double a = Math.Atan2(fStartY - fEndY, fStartX - fEndX);
            a = a * 180 / Math.PI;
            RotateTransform OpTransform = new RotateTransform();
            OpTransform.CenterX = fEndX;
            OpTransform.CenterY = fEndY;
            OpTransform.Angle = a;
            // The point 10 units to the right of the end point, rotated by a about the end point,
            // lands 10 units back along the shaft. In the example above this is (90,0).
            Point p = new Point(fEndX + fArrowLength, fEndY);
            p = OpTransform.Transform(p);
            // Rotating that point by +45 degrees, and later -45, about the end point gives the two
            // tips of the head. In the example these are about (92.93, ±7.07).
            OpTransform.Angle = 45;
            Point p2 = OpTransform.Transform(p);
            CreateLineE(fEndX, fEndY, p2.X, p2.Y, nColor, tips, true, false, opacity, true, false, strokeThickness, false);

            // The transform still holds the end point as its centre, so only the angle changes for
            // the second stroke.
            OpTransform.Angle = -45;
            Point p3 = OpTransform.Transform(p);
            CreateLineE(fEndX, fEndY, p3.X, p3.Y, nColor, tips, true, false, opacity, true, false, strokeThickness, false);

        }

        /// <summary>
        /// 根据椭圆弧度数计算椭圆上的对应点，参考下面链接
        /// https://zh.wikipedia.org/wiki/%E6%A4%AD%E5%9C%86%E5%BC%A7#/media/File:Ellipse_parametric.svg
        /// </summary>
        /// <param name="rWidth">椭圆宽度</param>
        /// <param name="rHeight">椭圆高度</param>
        /// <param name="dAngle">椭圆弧度数</param>
        /// <param name="dCenterX">椭圆中心X坐标</param>
        /// <param name="dCenterY">椭圆中心Y坐标</param>
        /// <returns>椭圆上的对应点</returns>
        private Point getEllipsePointByAngle(double rWidth, double rHeight, double dAngle, double dCenterX, double dCenterY)
        {
            // Finds where a ray at dAngle degrees from the centre meets the ellipse with semi-axes
            // rWidth and rHeight. This uses the polar angle, not the parametric angle.
            Point point = new Point();
            // Normalizes any angle into [0,360). For example, -30 becomes (-30 + 360) % 360 = 330.
            dAngle = (dAngle % 360 + 360) % 360;
            double u = Math.PI * dAngle / 180.0;
            // For directions to the right of centre, x is positive and y = x·tan(u). Example:
            // semi-axes 2 and 1 at 45° give x = y = 2 / sqrt(1 + 4) ≈ 0.894.
            if ((u >= 0 && u < Math.PI / 2) || (u > Math.PI * 1.5 && u < Math.PI * 2))
            {
                point.X = rWidth * rHeight / Math.Sqrt(rHeight * rHeight + rWidth * rWidth * Math.Tan(u) * Math.Tan(u));
                point.Y = rWidth * rHeight * Math.Tan(u) / Math.Sqrt(rHeight * rHeight + rWidth * rWidth * Math.Tan(u) * Math.Tan(u));
            }
            else if (u > Math.PI / 2 && u < Math.PI * 1.5)
            {
                point.X = -rWidth * rHeight / Math.Sqrt(rHeight * rHeight + rWidth * rWidth * Math.Tan(u) * Math.Tan(u));
                point.Y = -rWidth * rHeight * Math.Tan(u) / Math.Sqrt(rHeight * rHeight + rWidth * rWidth * Math.Tan(u) * Math.Tan(u));
            }
            else if (u == Math.PI / 2)
            {
                // Straight up or down in angle terms is handled on its own, because tan(u) is
                // unbounded there. Y gets ±rHeight directly.
                point.X = 0;
                point.Y = rHeight;
            }
            else if (u == Math.PI * 1.5)
            {
                point.X = 0;
                point.Y = -rHeight;
            }

            // The point was computed about the origin and is moved to the given centre here.
            point.X += dCenterX;
            point.Y += dCenterY;

            return point;
        }

        /// <summary>
        /// Draws an elliptical arc from fStartAngle to fEndAngle with semi-axes rWidth and rHeight,
        /// optionally rotated about its centre. The arc is built as path markup inside a box sized
        /// to the full ellipse.
        /// </summary>
        public void CreateArc(double rWidth, double rHeight, double fCenterX, double fCenterY, double fStartAngle, double fEndAngle, double fRotateAngle, string tips, int color, double opacity, float StrokeThickness = 1)
        {
            //开始角度和结束角度相同
            if (fEndAngle == fStartAngle)
            {
                // Equal angles produce no arc and return before the image check.
                return;
            }

            //绘制角度为360的整圆
            if (Math.Abs(fEndAngle - fStartAngle) % 360 == 0)
            {
                // A span that is a whole multiple of 360, such as 0 to 360 or 0 to 720, becomes a
                // full ellipse through CreateAngleCircle.
                CreateAngleCircle(rWidth, rHeight, fCenterX, fCenterY, fRotateAngle, tips, color, opacity, StrokeThickness);
                return;
            }

            if (sImage.Source == null)
            {
                return;
            }

            if (rWidth < 0 || rHeight < 0) return;

            var convertRatio = GetRatio();

            Path path = new Path();
            // width and height are the full canvas-space diameters. The box's top-left corner is
            // placed at the centre minus half of each.
            double width = rWidth * convertRatio * 2;
            double height = rHeight * convertRatio * 2;
            // Adds half a unit to the centre and then scales it. For example, cx = 10 with ratio 2
            // gives 21, and with radius 5 (width 20) the left edge is 11.
            fCenterX += 0.5;
            fCenterY += 0.5;
            fCenterX *= convertRatio;
            fCenterY *= convertRatio;
            path.SetValue(Canvas.TopProperty, fCenterY - height / 2);
            path.SetValue(Canvas.LeftProperty, fCenterX - width / 2);
            path.Stroke = GetColorFromInt(color);
            path.IsHitTestVisible = true;
            ToolTip toolTip = new ToolTip();
            toolTip.Content = tips;
            toolTip.StaysOpen = true;
            path.ToolTip = toolTip;
            path.Opacity = opacity;

            //直接使用弧度表示角度会有误差
            //根据弧度数计算椭圆点，再用椭圆点计算弧长
            Point startPoint = getEllipsePointByAngle(width / 2, height / 2, fStartAngle, width / 2, height / 2);
            // The end points are computed with the box centre (width/2, height/2) as the origin,
            // so they are local to the Path's own box.
            Point endPoint = getEllipsePointByAngle(width / 2, height / 2, fEndAngle, width / 2, height / 2);
            // The large-arc flag comes from the sweep measured forward from start to end. Start 30
            // and end 250 give 220, so the flag is 1. Start 250 and end 30 give (-220 % 360 + 360)
            // % 360 = 140, so the flag is 0.
            int isLarge = ((fEndAngle - fStartAngle) % 360 + 360) % 360 > 180 ? 1 : 0;

            //根据数学公式计算弧线
            //https://learn.microsoft.com/zh-cn/dotnet/desktop/wpf/graphics-multimedia/drawing-an-arc?view=netframeworkdesktop-4.8
            string sPathData = string.Format("M {0},{1} A {2},{3} 0 {4} 1 {5},{6}", startPoint.X, startPoint.Y, width / 2, height / 2, isLarge, endPoint.X, endPoint.Y);
            path.StrokeThickness = StrokeThickness / (sfr.ScaleX * viewScal);

            // The box grows by one stroke width so that the stroke stays inside its size.
            path.Width = width + path.StrokeThickness;
            path.Height = height + path.StrokeThickness;
            System.ComponentModel.TypeConverter geometryConverter = TypeDescriptor.GetConverter(typeof(Geometry));
            // Converts the "M ... A ..." path string into Geometry using the type converter
            // registered for Geometry.
            path.Data = (Geometry)geometryConverter.ConvertFrom(sPathData);
            // The rotation pivots on the middle of the box, which is the ellipse centre.
            if (fRotateAngle >= -180 && fRotateAngle <= 180)
            {
                RotateTransform rotateTransform1 = new RotateTransform(fRotateAngle);
                rotateTransform1.CenterX = path.Width / 2;
                rotateTransform1.CenterY = path.Height / 2;
                path.RenderTransform = rotateTransform1;
            }
            mView.Children.Add(path);
            shapeListE.Add(path);
        }

        /// <summary>
        /// Draws a whole ellipse centred on (fCenterX, fCenterY), optionally rotated; this is where
        /// CreateArc sends full-turn spans. A negative radius draws nothing.
        /// </summary>
        public void CreateAngleCircle(double rWidth, double rHeight, double fCenterX, double fCenterY, double fRotateAngle, string tips, int color, double opacity, float StrokeThickness = 1)
        {
            if (sImage.Source == null)
            {
                return;
            }

            if (rWidth < 0 || rHeight < 0) return;

            var convertRatio = GetRatio();
            Shapes.Ellipse circle = new Shapes.Ellipse();
            circle.Width = rWidth * convertRatio * 2;
            circle.Height = rHeight * convertRatio * 2;
            fCenterX += 0.5;
            fCenterY += 0.5;
            fCenterX *= convertRatio;
            fCenterY *= convertRatio;
            circle.SetValue(Canvas.TopProperty, fCenterY - circle.Height / 2);
            circle.SetValue(Canvas.LeftProperty, fCenterX - circle.Width / 2);
            circle.Stroke = GetColorFromInt(color);
            circle.IsHitTestVisible = true;
            ToolTip toolTip = new ToolTip();
            toolTip.Content = tips;
            toolTip.StaysOpen = true;
            circle.ToolTip = toolTip;
            circle.Opacity = opacity;
            circle.StrokeThickness = StrokeThickness / (sfr.ScaleX * viewScal);
            // A rotation is applied only when the angle is non-zero and within -180 to 180.
            if (fRotateAngle >= -180 && fRotateAngle <= 180 && fRotateAngle != 0)
            {
                RotateTransform rotateTransform1 = new RotateTransform(fRotateAngle);
                rotateTransform1.CenterX = circle.Width / 2;
                rotateTransform1.CenterY = circle.Height / 2;
                circle.RenderTransform = rotateTransform1;
            }
            mView.Children.Add(circle);
            shapeListE.Add(circle);
        }

        /// <summary>
        /// Parses a colour string into a brush through brushConverter. The result is null when
        /// color is null or parsing throws, which leaves the shape's stroke or fill unset.
        /// </summary>
        private static System.Windows.Media.Brush GetBrushByString(string color)
        {
            if (color != null)
            {
                try
                {
                    var result = brushConverter.ConvertFromString(color) as Brush;
                    return result;
                }
                catch
                {
                }
            }
            return null;

        }

        /// <summary>
        /// Draws an ellipse with string colours, an optional fill, and a tooltip that stays open.
        /// Placement follows the same offset and scaling as CreateAngleCircle, without rotation.
        /// </summary>
        public void CreatCircleE(double rWidth, double rHeight, double fCenterX, double fCenterY, string tips, string color, double opacity, double strokeThickness = 1, string fill = null)
        {
            if (sImage.Source == null)
            {
                return;
            }

            if (rWidth < 0 || rHeight < 0) return;

            var convertRatio = GetRatio();
            Shapes.Ellipse circle = new Shapes.Ellipse();
            circle.Width = rWidth * convertRatio * 2;
            circle.Height = rHeight * convertRatio * 2;
            fCenterX += 0.5;
            fCenterY += 0.5;
            fCenterX *= convertRatio;
            fCenterY *= convertRatio;
            circle.SetValue(Canvas.TopProperty, fCenterY - circle.Height / 2);
            circle.SetValue(Canvas.LeftProperty, fCenterX - circle.Width / 2);
            circle.Stroke = GetBrushByString(color);
            circle.IsHitTestVisible = true;
            ToolTip toolTip = new ToolTip();
            toolTip.Content = tips;
            toolTip.StaysOpen = true;
            circle.ToolTip = toolTip;
            circle.Opacity = opacity;
            // With fill left null, GetBrushByString returns null and the ellipse stays unfilled.
            circle.Fill = GetBrushByString(fill);
            circle.StrokeThickness = 1 * strokeThickness / (sfr.ScaleX * viewScal);
            // Tag keeps the requested thickness before it is divided by the zoom factors, so the
            // raw value stays available on the element.
            circle.Tag = strokeThickness;
            mView.Children.Add(circle);
            shapeListE.Add(circle);
        }

        /// <summary>
        /// Draws a lawn-green ellipse that does not respond to the mouse and goes into shapeList.
        /// Unlike the other ellipse methods, it has no negative-radius guard.
        /// </summary>
        public void CreatCircle(double rWidth, double rHeight, double fCenterX, double fCenterY)
        {
            if (sImage.Source == null)
            {
                return;
            }

            var convertRatio = GetRatio();
            Shapes.Ellipse circle = new Shapes.Ellipse();
            circle.Width = rWidth * convertRatio * 2;
            circle.Height = rHeight * convertRatio * 2;
            fCenterX += 0.5;
            fCenterY += 0.5;
            fCenterX *= convertRatio;
            fCenterY *= convertRatio;
            circle.SetValue(Canvas.TopProperty, fCenterY - circle.Height / 2);
            circle.SetValue(Canvas.LeftProperty, fCenterX - circle.Width / 2);
            circle.Stroke = System.Windows.Media.Brushes.LawnGreen;
            circle.IsHitTestVisible = false;
            circle.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            mView.Children.Add(circle);
            shapeList.Add(circle);

        }

        /// <summary>
        /// Draws a ring sector between radii rInnner and rOuter, starting at fStartAngle and
        /// spanning fAngleRange degrees clockwise. It is drawn as one closed path figure.
        /// </summary>
        public void CreatAnnularSector(double rInnner, double rOuter, double fCenterX, double fCenterY, double fStartAngle, double fAngleRange, string tips, string color, double opacity, string fill = null, double strokeThickness = 1)
        {
            if (sImage.Source == null)
            {
                return;
            }

            // A negative inner radius, or an outer radius smaller than the inner one, draws
            // nothing.
            if (rInnner < 0 || rOuter < rInnner) return;

            var convertRatio = GetRatio();
            var rotateTransform = new RotateTransform();
            Shapes.Path path = new Shapes.Path();
            PathGeometry pathGeometry = new PathGeometry();
            PathFigure pFigure = new PathFigure();
            fCenterX += 0.5;
            fCenterY += 0.5;
            fCenterX *= convertRatio;
            fCenterY *= convertRatio;
            // The radii are scaled by the same ratio as the centre, but without the half-unit
            // offset.
            rInnner *= convertRatio;
            rOuter *= convertRatio;
            //Com组件，角度=360,渲染会抛异常，导致数值不显示
            if (fAngleRange == 360)
            {
                // A span of exactly 360 is reduced slightly so the start and end points of each
                // arc are not the same point.
                fAngleRange -= 0.00001;
            }

            rotateTransform.CenterX = fCenterX;
            rotateTransform.CenterY = fCenterY;
            rotateTransform.Angle = fStartAngle;

            // The figure starts on the inner circle at the start angle. This is found by rotating
            // the point one inner radius to the right of centre about the centre.
            pFigure.StartPoint = rotateTransform.Transform(new Point(fCenterX + rInnner, fCenterY));
            rotateTransform.Angle = fStartAngle + fAngleRange;
            Point ptemp = rotateTransform.Transform(new Point(fCenterX + rInnner, fCenterY));

            // First edge: clockwise along the inner circle to the end angle. Spans over 180 need
            // the large-arc flag.
            pFigure.Segments.Add(new ArcSegment()
            {
                Size = new Size(rInnner, rInnner),
                IsLargeArc = fAngleRange > 180,
                SweepDirection = SweepDirection.Clockwise,
                Point = new Point(ptemp.X, ptemp.Y)
            });

            // Same end angle, moved out to the outer radius.
            ptemp = rotateTransform.Transform(new Point(fCenterX + rOuter, fCenterY));

            // The radial edge at the end angle joins the figure but is not stroked.
            pFigure.Segments.Add(new LineSegment()
            {
                Point = new Point(ptemp.X, ptemp.Y),
                IsStroked = false
            });

            // Rotating back to the start angle gives the outer arc's end point.
            rotateTransform.Angle = fStartAngle;
            ptemp = rotateTransform.Transform(new Point(fCenterX + rOuter, fCenterY));
            // With no SweepDirection set, this arc uses the default, Counterclockwise, so it runs
            // back over the same span.
            pFigure.Segments.Add(new ArcSegment()
            {
                Size = new Size(rOuter, rOuter),
                IsLargeArc = fAngleRange > 180,
                Point = new Point(ptemp.X, ptemp.Y)
            });

            // The closing radial edge at the start angle is stroked, unlike the one at the end
            // angle.
            pFigure.Segments.Add(
                new LineSegment
                {
                    Point = new Point(pFigure.StartPoint.X, pFigure.StartPoint.Y)
                }
                );


            pathGeometry.Figures.Add(pFigure);
            path.Data = pathGeometry;

            path.Stroke = GetBrushByString(color);

            path.IsHitTestVisible = true;
            ToolTip toolTip = new ToolTip();
            toolTip.Content = tips;
            toolTip.StaysOpen = true;
            path.ToolTip = toolTip;

            path.Opacity = opacity;

            path.Fill = GetBrushByString(fill);
            path.StrokeThickness = 1 * strokeThickness / (sfr.ScaleX * viewScal);
            mView.Children.Add(path);
            shapeListE.Add(path);
        }

        /// <summary>
        /// Draws a closed polygon through the given image points, scaled by GetRatio(). There is no
        /// half-unit offset here. A null or empty list draws nothing.
        /// </summary>
        public void CreatPolygon(List<Point> points, string tips, string color, double opacity, string fill = null, double strokeThickness = 1)
        {
            if (sImage.Source == null)
            {
                return;
            }

            if (points == null || points.Count <= 0) return;

            var convertRatio = GetRatio();
            Shapes.Polygon polygon = new Shapes.Polygon();
            foreach (Point vPoint in points)
            {
                double x = vPoint.X * convertRatio;
                double y = vPoint.Y * convertRatio;
                polygon.Points.Add(new Point(x, y));
            }
            polygon.Stroke = GetBrushByString(color);
            polygon.IsHitTestVisible = true;
            ToolTip toolTip = new ToolTip();
            toolTip.Content = tips;
            toolTip.StaysOpen = true;
            polygon.ToolTip = toolTip;

            polygon.Opacity = opacity;

            polygon.Fill = GetBrushByString(fill);
            polygon.StrokeThickness = 1 * strokeThickness / (sfr.ScaleX * viewScal);
            polygon.Tag = strokeThickness;
            mView.Children.Add(polygon);
            shapeListE.Add(polygon);

        }

        /// <summary>
        /// Draws one scaled line with the same half-unit offset as CreateArrowE, using a packed
        /// ARGB colour. It does not respond to the mouse and goes into shapeList.
        /// </summary>
        public void CreatLine(double fStartX, double fStartY, double fEndX, double fEndY, int nColor)
        {
            if (sImage.Source == null)
            {
                return;
            }

            var convertRatio = GetRatio();
            Shapes.Line line = new Shapes.Line();
            line.X1 = (fStartX + 0.5) * convertRatio;
            line.Y1 = (fStartY + 0.5) * convertRatio;
            line.X2 = (fEndX + 0.5) * convertRatio;
            line.Y2 = (fEndY + 0.5) * convertRatio;
            line.Stroke = GetColorFromInt(nColor);
            line.IsHitTestVisible = false;
            line.Opacity = 1;
            // Opacity is fixed at 1; the stroke scales like the other shapes.
            line.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            mView.Children.Add(line);
            shapeList.Add(line);
        }
        //虚线
        public void CreatDotLineX(double fStartX, double fEndX, double fY, double increase, double empty, int nColor)
        {
            // Draws a horizontal dashed line at fY: dashes of length increase separated by gaps of
            // length empty, with the last dash cut off at fEndX.
            if (sImage.Source == null)
            {
                return;
            }

            // Example: 0 to 12 with increase 3 and empty 2 gives dashes 0-3, 5-8 and a clipped
            // 10-12. The next start is 15, which ends the loop.
            while (true)
            {
                if (fStartX >= fEndX)
                {
                    return;
                }

                // While a full dash still ends before fEndX it is drawn whole; otherwise the dash
                // is shortened to end at fEndX.
                if (fStartX + increase < fEndX)
                {
                    CreatLine(fStartX, fY, fStartX + increase, fY, nColor);
                    fStartX = fStartX + increase + empty;
                }
                else
                {
                    CreatLine(fStartX, fY, fEndX, fY, nColor);
                    fStartX = fStartX + increase + empty;
                }
            }
        }

        public void CreatDotLineY(double fStartY, double fEndY, double fX, double increase, double empty, int nColor)
        {
            // The vertical counterpart of CreatDotLineX: dashes run along Y at fixed fX, and the
            // last one is clipped at fEndY.
            if (sImage.Source == null)
            {
                return;
            }

            // Each pass moves the start down by one dash plus one gap, and stops once the start
            // reaches fEndY.
            while (true)
            {
                if (fStartY >= fEndY)
                {
                    return;
                }

                if (fStartY + increase < fEndY)
                {
                    CreatLine(fX, fStartY, fX, fStartY + increase, nColor);
                    fStartY = fStartY + increase + empty;
                }
                else
                {
                    CreatLine(fX, fStartY, fX, fEndY, nColor);
                    fStartY = fStartY + increase + empty;
                }

            }
        }
        #endregion
    }
}
