/*
 * Shows and edits a coordinate-system region over an image view, and also runs the static tool
 * that draws a new one. An instance redraws its two arrows from OriginPoint whenever that point,
 * XVector, YVector or the zoom changes. It maps image pixels to the screen through owner.Radio and
 * divides sizes by the zoom. Pressing the origin dot starts a captured drag that rewrites
 * OriginPoint on each move and reports DataContext through OnTheSizeChange on release. Drawing
 * goes InitSubstitute, then the view's move and up events, then DoFinishSubstitute, and adds a
 * DorderixXYParameter to RoiList.
 */
using Apps.Interface;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Coordinate-system region: an origin (image pixels) with X and Y axis arrows along XVector
    /// and YVector. Drawn by pressing at the origin and dragging along the X axis (the Y axis is
    /// the X axis turned a quarter clockwise on screen); pressing the origin and dragging moves it.
    /// </summary>
    public class DorderixXY : DorderixROIBase, RectangleRoi, IDisposable
    {
        /// <summary>
        /// Called from DoCallBack with this control's DataContext once per finished origin drag,
        /// not during the moves.
        /// </summary>
        public DorderixCover.SizeChange OnTheSizeChange;

        /// <summary>
        /// Axis length on screen, in screen pixels.
        /// </summary>
        private const double AxisLength = 60;

        private readonly Canvas view = new Canvas();
        private readonly Path xAxis = new Path { Stroke = Brushes.Red, StrokeThickness = 2 };
        private readonly Path yAxis = new Path { Stroke = Brushes.Lime, StrokeThickness = 2 };
        private readonly Ellipse origin = new Ellipse { Fill = Brushes.Yellow, Width = 8, Height = 8 };
        /// <summary>
        /// Total zoom from the last OnScaleChange; Draw divides stroke, dot and axis sizes by it so
        /// they keep their screen size.
        /// </summary>
        private double scale = 1;
        /// <summary>
        /// Press point minus the origin's screen point at the start of a drag, so the origin keeps
        /// its place under the cursor instead of jumping to it.
        /// </summary>
        private Point grabOffset;

        public DorderixXY()
        {
            view.Children.Add(xAxis);
            view.Children.Add(yAxis);
            view.Children.Add(origin);
            Content = view;
            origin.MouseLeftButtonDown += Origin_MouseLeftButtonDown;
            MouseMove += UserControl_MouseMove;
            MouseLeftButtonUp += UserControl_MouseLeftButtonUp;
        }

        #region 依赖属性
        /// <summary>
        /// Origin in image pixels; Draw places it at the pixel's centre, so with Radio 2 the point
        /// (10, 15) sits at (21, 31) on the canvas.
        /// </summary>
        public Point OriginPoint
        {
            get { return (Point)GetValue(OriginPointProperty); }
            set { SetValue(OriginPointProperty, value); }
        }
        public static readonly DependencyProperty OriginPointProperty =
            DependencyProperty.Register("OriginPoint", typeof(Point), typeof(DorderixXY), new PropertyMetadata(new Point(), (d, e) => ((DorderixXY)d).Draw()));

        /// <summary>
        /// Only the direction counts: AxisGeometry normalizes its own copy, and a zero vector draws
        /// no axis.
        /// </summary>
        public Vector XVector
        {
            get { return (Vector)GetValue(XVectorProperty); }
            set { SetValue(XVectorProperty, value); }
        }
        public static readonly DependencyProperty XVectorProperty =
            DependencyProperty.Register("XVector", typeof(Vector), typeof(DorderixXY), new PropertyMetadata(new Vector(1, 0), (d, e) => ((DorderixXY)d).Draw()));

        public Vector YVector
        {
            get { return (Vector)GetValue(YVectorProperty); }
            set { SetValue(YVectorProperty, value); }
        }
        public static readonly DependencyProperty YVectorProperty =
            DependencyProperty.Register("YVector", typeof(Vector), typeof(DorderixXY), new PropertyMetadata(new Vector(0, 1), (d, e) => ((DorderixXY)d).Draw()));
        #endregion

        /// <summary>
        /// Draws the axes from the origin, each AxisLength screen pixels long with an arrow head.
        /// </summary>
        private void Draw()
        {
            // Property callbacks can fire before an owner is set; until then nothing is drawn, and
            // Init draws once it is.
            if (owner == null)
                return;
            // The +0.5 moves to the pixel centre; MouseMove and OnDrawROISubstitute_MouseUp undo
            // it with /Radio - 0.5.
            Point o = new Point((OriginPoint.X + 0.5) * owner.Radio, (OriginPoint.Y + 0.5) * owner.Radio);
            xAxis.Data = AxisGeometry(o, XVector);
            yAxis.Data = AxisGeometry(o, YVector);
            xAxis.StrokeThickness = yAxis.StrokeThickness = 2 / scale;
            origin.Width = origin.Height = 8 / scale;
            Canvas.SetLeft(origin, o.X - origin.Width / 2);
            Canvas.SetTop(origin, o.Y - origin.Height / 2);
        }

        private Geometry AxisGeometry(Point o, Vector direction)
        {
            if (direction.Length == 0)
                return Geometry.Empty;
            direction.Normalize();
            Point end = o + direction * (AxisLength / scale);
            // Arrow head: two barbs 8 units back and 4 to each side of the tip; e.g. direction (3,
            // 4) at zoom 2 gives a tip at o + (18, 24), back (-2.4, -3.2) and side (-1.6, 1.2).
            Vector back = -direction * (8 / scale);
            Vector side = new Vector(-direction.Y, direction.X) * (4 / scale);
            var g = new StreamGeometry();
            using (var c = g.Open())
            {
                c.BeginFigure(o, false, false);
                c.LineTo(end, true, false);
                c.BeginFigure(end + back + side, false, false);
                c.LineTo(end, true, false);
                c.LineTo(end + back - side, true, false);
            }
            g.Freeze();
            return g;
        }

        public void Init()
        {
            if (owner != null)
                owner.OnScaleChange += OnScaleChange;
            Draw();
        }

        public void OnScaleChange(object sender, object Tag)
        {
            // Tag, when it is a double, is a further factor on the transform's ScaleX; e.g. ScaleX
            // 2 and Tag 1.5 give a zoom of 3.
            double s = Tag is double ? (double)Tag : 1;
            double total = (sender as ScaleTransform).ScaleX * s;
            // A zero zoom is ignored, since Draw divides by it.
            if (total == 0)
                return;
            scale = total;
            Draw();
        }

        #region 拖动原点
        private void Origin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DoDragROI(e))
                return;
            // Selection goes to the hosting ROIContainer's service when there is one, else to the
            // owner's.
            if (ownerCanvas is ROIContainer)
                (ownerCanvas as ROIContainer).SelectionService.RoiSelected(DataContext);
            else
                owner?.SelectionService.RoiSelected(DataContext);
            owner?.DoRoiClick(this, e);
            Doth(origin, e);
            e.Handled = true;
        }

        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
            if (owner == null)
                return;
            isDragging = true;
            Point p = e.GetPosition(owner.SourceImage);
            grabOffset = new Point(p.X - (OriginPoint.X + 0.5) * owner.Radio, p.Y - (OriginPoint.Y + 0.5) * owner.Radio);
            // Capture keeps move and up events coming to this control when the cursor leaves it,
            // which the drag relies on.
            CaptureMouse();
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (!isDragging || owner == null)
                return;
            Point p = e.GetPosition(owner.SourceImage);
            // The point is kept inside the image's rendered size, then turned back into pixels;
            // e.g. Radio 2, offset (0, 0) and cursor (41, 31) give OriginPoint (20, 15).
            double x = Math.Max(0, Math.Min(owner.SourceImage.ActualWidth, p.X - grabOffset.X));
            double y = Math.Max(0, Math.Min(owner.SourceImage.ActualHeight, p.Y - grabOffset.Y));
            OriginPoint = new Point(x / owner.Radio - 0.5, y / owner.Radio - 0.5);
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!isDragging)
                return;
            isDragging = false;
            ReleaseMouseCapture();
            DoCallBack();
        }

        public void DoCallBack()
        {
            OnTheSizeChange?.Invoke(DataContext);
        }
        #endregion

        public void Dispose()
        {
            if (owner != null)
                owner.OnScaleChange -= OnScaleChange;
        }

        #region 绘制
        /// <summary>
        /// Drawing state is static, so one drawing runs at a time across all instances; Owner is
        /// the view being drawn on and is null when none is.
        /// </summary>
        public static DorderixImageView Owner { get; set; }

        private static Line substitute;

        private static Point MouseDownPoint { get; set; }

        private static bool IsMoved { get; set; }

        public static void InitSubstitute(DorderixImageView view, Point mouseDownPoint)
        {
            Owner = view;
            MouseDownPoint = mouseDownPoint;
            IsMoved = false;
            // The preview's thickness divides 2 by the view's two scale factors, so it stays 2
            // screen pixels at any zoom.
            substitute = new Line
            {
                X1 = mouseDownPoint.X,
                Y1 = mouseDownPoint.Y,
                X2 = mouseDownPoint.X,
                Y2 = mouseDownPoint.Y,
                Stroke = SubstituteBrush,
                StrokeThickness = 2.0 / (Owner.sfr.ScaleX * Owner.viewScal),
            };
            Owner.AddROIChild(substitute);
            Owner.OnDrawRoi_MouseMoveChange += OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_MouseUpChange += OnDrawROISubstitute_MouseUp;
        }

        public static void DoFinishSubstitute()
        {
            if (Owner == null)
                return;
            // Disarms the view's draw mode, removes the preview and handlers, and clears the
            // static state, which makes the move and up handlers return early.
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnDrawRoi_MouseMoveChange -= OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_MouseUpChange -= OnDrawROISubstitute_MouseUp;
            Owner = null;
            substitute = null;
        }

        public static void OnDrawROISubstitute_MouseMove(object sender, MouseEventArgs e)
        {
            if (Owner == null)
                return;
            IsMoved = true;
            Point p = e.GetPosition(Owner.SourceImage);
            substitute.X2 = p.X;
            substitute.Y2 = p.Y;
        }

        /// <summary>
        /// Adds a DorderixXYParameter: origin at the press, X along the drag (or the image x axis
        /// for a plain click), Y the X axis turned +90 degrees (image y points down).
        /// </summary>
        public static void OnDrawROISubstitute_MouseUp(object sender, MouseEventArgs e)
        {
            if (Owner == null)
                return;
            // The view and the moved flag are read before DoFinishSubstitute, which clears Owner.
            var view = Owner;
            Point p = e.GetPosition(view.SourceImage);
            bool moved = IsMoved;
            DoFinishSubstitute();
            Vector x = p - MouseDownPoint;
            // E.g. a press at (100, 50) and a release at (100, 80) give x = (0, 30), normalized
            // (0, 1), and Y = (-1, 0).
            if (!moved || x.Length == 0)
                x = new Vector(1, 0);
            x.Normalize();
            var param = view.DoGetExtendROIParam(RoiUIType.DorderixXY) as DorderixXYParameter ?? new DorderixXYParameter();
            // Screen press point back to image pixels, the inverse of Draw; e.g. Radio 2 and a
            // press at (21, 31) give (10, 15).
            param.OriginPoint = new Point(MouseDownPoint.X / view.Radio - 0.5, MouseDownPoint.Y / view.Radio - 0.5);
            param.XVector = x;
            param.YVector = new Vector(-x.Y, x.X);
            view.RoiList.Add(param);
        }
        #endregion
    }
}
