/*
 * Builds a WPF shape that outlines an annular sector, a slice of a ring, from an IAnnularSector
 * description. Centre and radii are scaled from image coordinates into control coordinates.
 * GetSegmentData traces one closed figure: an inner arc from the start angle to the end angle, a
 * radial line outward, an outer arc back, and a radial line inward. A RotateTransform about the
 * centre places each endpoint. Stroke, fill, opacity and tooltip are then copied from the
 * description.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.Shape
{
    /// <summary>
    /// 圆环扇形形状类
    /// </summary>
    public class AnnularSectorShape : ShapeControlBase
    {
        static AnnularSectorShape()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AnnularSectorShape), new FrameworkPropertyMetadata(typeof(AnnularSectorShape)));
        }
        /// <summary>
        /// 设置圆环数据
        /// </summary>
        public static System.Windows.Shapes.Shape GetSegmentData(IAnnularSector Annular, int ImageSourceWidth, int ImageSourceHeight, double ControlToImageRadio, double ThicknessScale)
        {
            // Returns null when the inner radius is negative, the outer radius is smaller than the
            // inner one, or either image size is 0. Callers must handle the null.
            if (Annular.InnerRadius < 0 || Annular.OuterRadius < Annular.InnerRadius || 0 == ImageSourceWidth || 0 == ImageSourceHeight)
                return null;
            AnnularSectorShape Spline = new AnnularSectorShape();
            PathGeometry Geometry = new PathGeometry();
            PathFigure Figure = new PathFigure();
            RotateTransform Tran = new RotateTransform();
            #region 设置参数
            //径向
            double CenterPointX = Annular.CenterPoint.X * ControlToImageRadio;
            double CenterPointY = Annular.CenterPoint.Y * ControlToImageRadio;
            double InnerRadius = Annular.InnerRadius * ControlToImageRadio;
            double OuterRadius = Annular.OuterRadius * ControlToImageRadio;
            #region 扇形
            // Rotating about the scaled centre turns the point (centre.X + r, centre.Y) into the
            // point at radius r along the current angle. WPF angles run clockwise on screen.
            Tran.CenterX = CenterPointX;
            Tran.CenterY = CenterPointY;
            #endregion
            #endregion

            #region 绘图
            #region 扇形
            // The start point lies on the inner radius at StartAngle. With a start of 0, an inner
            // radius of 10 and a centre of (50,25), it is (60,25).
            Tran.Angle = Annular.StartAngle;
            Figure.StartPoint = Tran.Transform(new Point(CenterPointX + InnerRadius, CenterPointY));
            Tran.Angle = Annular.StartAngle + Annular.AngleRange;
            // For a full 360° sweep the arc's end would equal its start, and an arc with
            // coincident endpoints draws nothing. Pulling the end back by 0.01° leaves a nearly
            // closed ring.
            if (Annular.AngleRange == 360)
            {
                Tran.Angle -= 0.01;
            }
            Point p1 = Tran.Transform(new Point(CenterPointX + InnerRadius, CenterPointY));
            // IsLargeArc is set above 180° so that WPF picks the longer of the two possible arcs.
            Figure.Segments.Add(new ArcSegment()
            {
                Size = new Size(InnerRadius, InnerRadius),
                IsLargeArc = Annular.AngleRange > 180,
                SweepDirection = SweepDirection.Clockwise,
                Point = new Point(p1.X, p1.Y)
            });
            p1 = Tran.Transform(new Point(CenterPointX + OuterRadius, CenterPointY));
            Figure.Segments.Add(new LineSegment()
            {
                Point = new Point(p1.X, p1.Y),
                IsStroked = Annular.AngleRange != 360,
            });
            Tran.Angle = Annular.StartAngle;
            p1 = Tran.Transform(new Point(CenterPointX + OuterRadius, CenterPointY));
            // SweepDirection keeps its default, counterclockwise, so the outer arc runs back
            // toward the start angle.
            Figure.Segments.Add(new ArcSegment()
            {
                Size = new Size(OuterRadius, OuterRadius),
                IsLargeArc = Annular.AngleRange > 180,
                Point = new Point(p1.X, p1.Y)
            });
            Figure.Segments.Add(new LineSegment()
            {
                Point = new Point(Figure.StartPoint.X, Figure.StartPoint.Y),
                IsStroked = Annular.AngleRange != 360
            });
            #endregion
            Geometry.Figures.Add(Figure);
            Spline.geometry.AddGeometry(Geometry);
            Spline.Stroke = DrawShapeHelper.GetBrushByString(Annular.Stroke);
            ToolTip toolTip = new ToolTip();
            toolTip.Content = Annular.ToolTip;
            toolTip.StaysOpen = true;
            Spline.ToolTip = toolTip;
            #endregion
            Spline.Opacity = Annular.Opacity;
            Spline.Fill = DrawShapeHelper.GetBrushByString(Annular.Fill);
            // Hit testing is enabled only when there is tooltip text, so shapes without one let
            // mouse input pass through.
            Spline.IsHitTestVisible = !string.IsNullOrEmpty(Annular.ToolTip);
            // The stroke is divided by ThicknessScale, so a thickness of 2 with a scale of 0.5
            // draws at 4. The unscaled 2 is kept in BaseStrokeThickness.
            Spline.StrokeThickness = Annular.StrokeThickness / ThicknessScale;
            Spline.BaseStrokeThickness = Annular.StrokeThickness;
            return Spline;
        }
    }
}
