/*
 * Draws a Border whose four sides can each have their own brush, painting a separate stroke per
 * side on top of the normal Border rendering. OnRender first works out, from RenderSize and
 * CornerRadius, a start and end point for each side (top, right, bottom, left) and a square
 * rectangle for each rounded corner. It then moves each side inward by half its thickness, rounded
 * to device pixels through UlementEx.RoundLayoutValue when UseLayoutRounding is set. Each side
 * becomes one StreamGeometry, with corner arcs for the right, bottom and left sides, stroked with
 * that side's brush or, when it is unset, BorderBrush or a transparent brush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRANEX.Utility;

namespace IXRANEX.Controls
{
    public class FouerColorBorder : Border
    {
        /// <summary>
        /// When null, the left stroke uses BorderBrush instead, or a transparent brush if
        /// BorderBrush is also null; the other three side brushes follow the same rule.
        /// </summary>
        public Brush LeftBorderBrush
        {
            get => (Brush)GetValue(LeftBorderBrushProperty);
            set => SetValue(LeftBorderBrushProperty, value);
        }

        public Brush TopBorderBrush
        {
            get => (Brush)GetValue(TopBorderBrushProperty);
            set => SetValue(TopBorderBrushProperty, value);
        }

        public Brush RightBorderBrush
        {
            get => (Brush)GetValue(RightBorderBrushProperty);
            set => SetValue(RightBorderBrushProperty, value);
        }

        public Brush BottomBorderBrush
        {
            get => (Brush)GetValue(BottomBorderBrushProperty);
            set => SetValue(BottomBorderBrushProperty, value);
        }

        /// <summary>
        /// Each side-brush property is registered with a null default, which is what sends an unset
        /// side to the fallback brush in OnRender.
        /// </summary>
        public static readonly DependencyProperty LeftBorderBrushProperty =
            DependencyProperty.Register("LeftBorderBrush", typeof(Brush), typeof(FouerColorBorder),
                new PropertyMetadata(null));

        public static readonly DependencyProperty TopBorderBrushProperty =
            DependencyProperty.Register("TopBorderBrush", typeof(Brush), typeof(FouerColorBorder), new PropertyMetadata(null));

        public static readonly DependencyProperty RightBorderBrushProperty =
            DependencyProperty.Register("RightBorderBrush", typeof(Brush), typeof(FouerColorBorder),
                new PropertyMetadata(null));

        public static readonly DependencyProperty BottomBorderBrushProperty =
            DependencyProperty.Register("BottomBorderBrush", typeof(Brush), typeof(FouerColorBorder),
                new PropertyMetadata(null));

        protected override void OnRender(DrawingContext dc)
        {
            // Border's own rendering runs first, so the side strokes below are painted over its
            // background and border.
            base.OnRender(dc);
            var height = RenderSize.Height;
            var width = RenderSize.Width;
            var useLayoutRounding = UseLayoutRounding;

            var borderThickness = BorderThickness;
            var cornerRadius = CornerRadius;
            // Only the top-left radius is read here; it sizes arcRects[0] and places the start of
            // the top side and the end of the left side.
            var branchR = cornerRadius.TopLeft;
            // One start/end pair per side, in the order top, right, bottom, left, matching the
            // switch below; Point is a struct, so any entry left unassigned stays at (0,0), the
            // top-left corner.
            var pointses = new[] { new Point[2], new Point[2], new Point[2], new Point[2] };
            // arcRects[k] is the square for corner k (top-left, top-right, bottom-right,
            // bottom-left); an entry left at its default has Width 0, which the drawing loop reads
            // as no arc.
            var arcRects = new Rect[4];
            var renderRadius = !DoubleUtil.IsZero(branchR);
            // Each offset is half the side's thickness, and a thickness not greater than 0 leaves
            // it at 0; horizontal sides round with DpiScaleY and vertical sides with DpiScaleX. A
            // stroke is centred on its path, so Top = 4 gives topLength = 2 and a line at y = 2
            // covering y 0 to 4, before the widening applied after the switch.
            var topLength = 0.0;
            if (DoubleUtil.GreaterThan(borderThickness.Top, 0))
                topLength = (useLayoutRounding ? UlementEx.RoundLayoutValue(borderThickness.Top, DoubleUtil.DpiScaleY) : borderThickness.Top) * 0.5;
            var bottomLength = 0.0;
            if (DoubleUtil.GreaterThan(borderThickness.Bottom, 0))
                bottomLength = (useLayoutRounding ? UlementEx.RoundLayoutValue(borderThickness.Bottom, DoubleUtil.DpiScaleY) : borderThickness.Bottom) * 0.5;
            var leftLength = 0.0;
            if (DoubleUtil.GreaterThan(borderThickness.Left, 0))
                leftLength = (useLayoutRounding ? UlementEx.RoundLayoutValue(borderThickness.Left, DoubleUtil.DpiScaleX) : borderThickness.Left) * 0.5;
            var rightLength = 0.0;
            if (DoubleUtil.GreaterThan(borderThickness.Right, 0))
                rightLength = (useLayoutRounding ? UlementEx.RoundLayoutValue(borderThickness.Right, DoubleUtil.DpiScaleX) : borderThickness.Right) * 0.5;
            //绘制起始点坐标
            if (renderRadius)
            {
                arcRects[0].Location = new Point(0, 0);
                arcRects[0].Size = new Size(branchR, branchR);
                pointses[0][0].X = branchR;
                pointses[0][0].Y = 0;
                pointses[2][1].X = 0;
                pointses[3][1].Y = branchR;
            }

            #region 四个起始点，和四个终点坐标

            // With width 100 and TopRight 10, arcRects[1] is at (90,0) with size 10x10, the top
            // side ends at (90,0) and the right side starts at (100,10); with a zero radius both
            // points are (100,0).
            var branchTR = cornerRadius.TopRight;
            if (!DoubleUtil.IsZero(branchTR))
            {
                arcRects[1].Location = new Point(width - branchTR, 0);
                arcRects[1].Size = new Size(branchTR, branchTR);
                pointses[0][1].X = arcRects[1].Location.X;
                pointses[0][1].Y = arcRects[1].Location.Y;
                pointses[1][0].X = width;
                pointses[1][0].Y = branchTR;
            }
            else
            {
                pointses[0][1].X = width;
                pointses[0][1].Y = 0;
                pointses[1][0].X = width;
                pointses[1][0].Y = 0;
            }
            // With width 100, height 50 and BottomRight 10, the right side ends at (100,40), the
            // bottom side starts at (90,50) and arcRects[2] sits at (90,40).
            var branchBR = cornerRadius.BottomRight;
            if (!DoubleUtil.IsZero(branchBR))
            {
                arcRects[2].Location = new Point(width - branchBR, height - branchBR);
                arcRects[2].Size = new Size(branchBR, branchBR);
                pointses[1][1].X = width;
                pointses[1][1].Y = arcRects[2].Location.Y;
                pointses[2][0].X = width - branchBR;
                pointses[2][0].Y = height;
            }
            else
            {
                pointses[1][1].X = width;
                pointses[1][1].Y = height;
                pointses[2][0].X = width;
                pointses[2][0].Y = height;
            }
            // This block also writes pointses[2][1], overriding the value set in the top-left
            // block; the left side starts at (0, height - BottomLeft), or at (0, height) without a
            // radius.
            var branchBL = cornerRadius.BottomLeft;
            if (!DoubleUtil.IsZero(branchBL))
            {
                arcRects[3].Location = new Point(0, height - branchBL);
                arcRects[3].Size = new Size(branchBL, branchBL);
                pointses[2][1].X = branchBL;
                pointses[2][1].Y = height;
                pointses[3][0].X = 0;
                pointses[3][0].Y = height - branchBL;
            }
            else
            {
                pointses[2][1].X = 0;
                pointses[2][1].Y = height;
                pointses[3][0].X = 0;
                pointses[3][0].Y = height;
            }

            #endregion
            // Shared fallback for any side whose own brush property is null.
            var defaultColor = BorderBrush ?? new SolidColorBrush(Colors.Transparent);
            for (var i = 0; i < pointses.Length; i++)
            {
                var points = pointses[i];
                // A new pen and geometry are built for each side, so each side keeps its own brush
                // and thickness.
                var linePen = new Pen();
                var streamGeometry = new StreamGeometry();
                switch (i)
                {
                    // The top side gets only a straight line; no arc is drawn in this case.
                    case 0:
                        points[0].Y += topLength;
                        points[1].Y += topLength;
                        linePen.Brush = TopBorderBrush ?? defaultColor;
                        linePen.Thickness = useLayoutRounding ? UlementEx.RoundLayoutValue(borderThickness.Top, DoubleUtil.DpiScaleY) : borderThickness.Top;
                        using (StreamGeometryContext sgc = streamGeometry.Open())
                        {
                            // The figure is begun unfilled and open, and the segment is stroked,
                            // so only the line shows.
                            sgc.BeginFigure(points[0], false, false);
                            sgc.LineTo(points[1], true, false);
                        }
                        break;
                    case 1:
                        points[0].X -= rightLength;
                        points[1].X -= rightLength;
                        linePen.Brush = RightBorderBrush ?? defaultColor;
                        linePen.Thickness = useLayoutRounding ? UlementEx.RoundLayoutValue(borderThickness.Right, DoubleUtil.DpiScaleX) : borderThickness.Right;
                        using (StreamGeometryContext sgc = streamGeometry.Open())
                        {
                            // With a rounded top-right corner the figure starts on the arc instead
                            // of at points[0], so the LineTo below runs from the arc's end to
                            // points[1]. The corner point is UIHelper.RectToPoints at index (i +
                            // 2) % 4, moved inward by the right and top offsets.
                            if (arcRects[1].Width > 0)
                            {
                                var arcRect = arcRects[1];
                                Point arcStartPoint = UIHelper.RectToPoints(arcRect)[(i + 2) % 4];
                                arcStartPoint.X -= rightLength;
                                arcStartPoint.Y += topLength;
                                // Every largeArc test in this loop compares a constant difference
                                // with 180 (45, 45, 0, 45, 90 and 135), so all arcs are drawn with
                                // largeArc false and a clockwise sweep.
                                bool largeArc = Math.Abs(90 - 45) > 180;
                                SweepDirection sweepDir = SweepDirection.Clockwise;
                                var r = arcRect.Width;
                                // Arc endpoints come from MathHelper.GetEndPoint, given the
                                // shifted corner point, an angle value and r, the corner
                                // rectangle's width.
                                sgc.BeginFigure(MathHelper.GetEndPoint(arcStartPoint, -90, r), false, false);
                                sgc.ArcTo(MathHelper.GetEndPoint(arcStartPoint, 0, r), new Size(r, r), 0, largeArc, sweepDir, true, false);
                            }
                            else
                            {
                                sgc.BeginFigure(points[0], false, false);
                            }
                            sgc.LineTo(points[1], true, false);
                            // The bottom-right arc begins a new figure, so it is not joined to the
                            // line before it; it covers angles 0 to 45, and the bottom side draws
                            // the same corner from 45 to 90.
                            if (arcRects[2].Width > 0)
                            {
                                var arcRect = arcRects[2];
                                Point arcStartPoint = UIHelper.RectToPoints(arcRect)[(i + 3) % 4];
                                arcStartPoint.X -= rightLength;
                                arcStartPoint.Y -= bottomLength;
                                bool largeArc = Math.Abs(0 - 45) > 180;
                                SweepDirection sweepDir = SweepDirection.Clockwise;
                                var r = arcRect.Width;
                                sgc.BeginFigure(MathHelper.GetEndPoint(arcStartPoint, 0, r), false, false);
                                sgc.ArcTo(MathHelper.GetEndPoint(arcStartPoint, 45, r), new Size(r, r), 0, largeArc, sweepDir, true, false);
                            }
                        }
                        break;
                    case 2:
                        points[0].Y -= bottomLength;
                        points[1].Y -= bottomLength;
                        linePen.Brush = BottomBorderBrush ?? defaultColor;
                        linePen.Thickness = useLayoutRounding ? UlementEx.RoundLayoutValue(borderThickness.Bottom, DoubleUtil.DpiScaleY) : borderThickness.Bottom;
                        using (StreamGeometryContext sgc = streamGeometry.Open())
                        {
                            if (arcRects[2].Width > 0)
                            {
                                var arcRect = arcRects[2];
                                Point arcStartPoint = UIHelper.RectToPoints(arcRect)[(i + 2) % 4];
                                // On the bottom side both arcs move Y up by the bottom offset; X
                                // moves left by the right offset here and right by the left offset
                                // at the bottom-left corner.
                                arcStartPoint.X -= rightLength;
                                arcStartPoint.Y -= bottomLength;
                                bool largeArc = Math.Abs(45 - 45) > 180;
                                SweepDirection sweepDir = SweepDirection.Clockwise;
                                var r = arcRect.Width;
                                sgc.BeginFigure(MathHelper.GetEndPoint(arcStartPoint, 45, r), false, false);
                                sgc.ArcTo(MathHelper.GetEndPoint(arcStartPoint, 90, r), new Size(r, r), 0, largeArc, sweepDir, true, false);
                            }
                            else
                            {
                                sgc.BeginFigure(points[0], false, false);
                            }
                            sgc.LineTo(points[1], true, false);
                            // The bottom-left arc is a separate figure over angles 90 to 135; the
                            // left side continues that corner from 135 to 180.
                            if (arcRects[3].Width > 0)
                            {
                                var arcRect = arcRects[3];
                                Point arcStartPoint = UIHelper.RectToPoints(arcRect)[(i + 3) % 4];
                                arcStartPoint.X += leftLength;
                                arcStartPoint.Y -= bottomLength;
                                bool largeArc = Math.Abs(90 - 45) > 180;
                                SweepDirection sweepDir = SweepDirection.Clockwise;
                                var r = arcRect.Width;
                                sgc.BeginFigure(MathHelper.GetEndPoint(arcStartPoint, 90, r), false, false);
                                sgc.ArcTo(MathHelper.GetEndPoint(arcStartPoint, 135, r), new Size(r, r), 0, largeArc, sweepDir, true, false);
                            }
                        }
                        break;
                    case 3:
                        points[0].X += leftLength;
                        points[1].X += leftLength;
                        linePen.Brush = LeftBorderBrush ?? defaultColor;
                        linePen.Thickness = useLayoutRounding ? UlementEx.RoundLayoutValue(borderThickness.Left, DoubleUtil.DpiScaleX) : borderThickness.Left;
                        using (StreamGeometryContext sgc = streamGeometry.Open())
                        {
                            if (arcRects[3].Width > 0)
                            {
                                var arcRect = arcRects[3];
                                Point arcStartPoint = UIHelper.RectToPoints(arcRect)[(i + 2) % 4];
                                arcStartPoint.X += leftLength;
                                arcStartPoint.Y -= bottomLength;
                                bool largeArc = Math.Abs(135 - 45) > 180;
                                SweepDirection sweepDir = SweepDirection.Clockwise;
                                var r = arcRect.Width;
                                sgc.BeginFigure(MathHelper.GetEndPoint(arcStartPoint, 135, r), false, false);
                                sgc.ArcTo(MathHelper.GetEndPoint(arcStartPoint, 180, r), new Size(r, r), 0, largeArc, sweepDir, true, false);
                            }
                            else
                            {
                                sgc.BeginFigure(points[0], false, false);
                            }
                            sgc.LineTo(points[1], true, false);
                            // The top-left arc, angles 180 to 270, is a separate figure sized from
                            // CornerRadius.TopLeft, and is drawn only from the left side.
                            if (arcRects[0].Width > 0)
                            {
                                var arcRect = arcRects[0];
                                Point arcStartPoint = UIHelper.RectToPoints(arcRect)[(i + 3) % 4];
                                arcStartPoint.X += leftLength;
                                arcStartPoint.Y += topLength;
                                bool largeArc = Math.Abs(-90 - 45) > 180;
                                SweepDirection sweepDir = SweepDirection.Clockwise;
                                var r = arcRect.Width;
                                sgc.BeginFigure(MathHelper.GetEndPoint(arcStartPoint, 180, r), false, false);
                                sgc.ArcTo(MathHelper.GetEndPoint(arcStartPoint, 270, r), new Size(r, r), 0, largeArc, sweepDir, true, false);
                            }
                        }
                        break;
                }
                // Each pen is widened by 20 percent after its thickness is set, e.g. 2 becomes
                // 2.4, while the half-thickness offsets still use the unwidened value.
                linePen.Thickness = linePen.Thickness * (double)1.2;
                // Freezing makes the pen unmodifiable before it is handed to the drawing context.
                linePen.Freeze();
                // The pen's brush is also passed as the fill, but every figure is begun with
                // isFilled false, so only the stroke shows.
                dc.DrawGeometry(linePen.Brush, linePen, streamGeometry);
            }
        }
    }
}
