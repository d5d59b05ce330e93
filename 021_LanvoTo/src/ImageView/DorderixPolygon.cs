/*
 * Shows and edits a polygon region whose vertices are PolygonPoint objects in image pixels.
 * Replacing the list or adding or removing points runs Rebuild, which makes a handle per vertex.
 * Moving a point runs Redraw, which places the handles and the outline in view units through
 * ToView. A press on the outline or a handle goes to Doth; captured moves then shift one vertex or
 * all of them by the mouse delta in pixels, and the release reports through OnTheSizeChange only
 * if something moved. The static drawing part keeps a rubber-band polyline on the view while
 * vertices are clicked, then turns them into a DorderixPolygonRoiParameter added to RoiList.
 */
using Apps.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Polygon region over PolygonPoints (image pixels): a vertex handle per point, the body drags
    /// the whole polygon. Drawn by clicks (one vertex each, at most the view's MaxPolygonPointNum),
    /// a double click closes it (three vertices or more), a right click takes the last vertex back
    /// and, with none left, ends the drawing.
    /// </summary>
    public class DorderixPolygon : DorderixROIBase, RectangleRoi, IDisposable
    {
        public delegate void SizeChange(object Param);

        /// <summary>
        /// Invoked with the DataContext by DoCallBack, which runs only after a drag that changed a
        /// point.
        /// </summary>
        public SizeChange OnTheSizeChange;

        /// <summary>
        /// Handle size in screen units. It is divided by the zoom in Rebuild and OnScaleChange.
        /// </summary>
        private const double HandleSize = 8;

        private readonly Canvas view = new Canvas();
        /// <summary>
        /// The transparent fill lets a press anywhere inside the outline start a whole-polygon
        /// drag.
        /// </summary>
        private readonly Polygon polygon = new Polygon { Stroke = Brushes.Lime, StrokeThickness = 1, Fill = Brushes.Transparent };
        /// <summary>
        /// Kept in the same order as PolygonPoints, because Redraw pairs handles and points by
        /// index.
        /// </summary>
        private readonly List<SquareArea> handles = new List<SquareArea>();
        /// <summary>
        /// Last total zoom from OnScaleChange. Rebuild uses it to size new handles.
        /// </summary>
        private double scale = 1;
        /// <summary>
        /// The handle being dragged, or null when the whole polygon is dragged.
        /// </summary>
        private SquareArea curHandle;
        /// <summary>
        /// Mouse position in view units at the last applied step. Each move is applied as the delta
        /// from it.
        /// </summary>
        private Point lastPoint;
        /// <summary>
        /// Set by the first nonzero step of a drag, so a click without movement reports nothing.
        /// </summary>
        private bool isParamMoved;

        public DorderixPolygon()
        {
            view.Children.Add(polygon);
            Content = view;
            // Only the outline's press is hooked here. Moves and the release are hooked on the
            // whole control, which holds the capture during a drag.
            polygon.MouseLeftButtonDown += Polygon_MouseLeftButtonDown;
            MouseMove += UserControl_MouseMove;
            MouseLeftButtonUp += UserControl_MouseLeftButtonUp;
        }

        public ObservableCollection<PolygonPoint> PolygonPoints
        {
            get { return (ObservableCollection<PolygonPoint>)GetValue(PolygonPointsProperty); }
            set { SetValue(PolygonPointsProperty, value); }
        }
        public static readonly DependencyProperty PolygonPointsProperty =
            DependencyProperty.Register("PolygonPoints", typeof(ObservableCollection<PolygonPoint>), typeof(DorderixPolygon), new PropertyMetadata(null, OnPolygonPointsChanged));

        private static void OnPolygonPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Moves the collection subscription from the old list to the new one, so edits to a
            // list that was replaced no longer rebuild the handles.
            var roi = (DorderixPolygon)d;
            if (e.OldValue is ObservableCollection<PolygonPoint> oldList)
                oldList.CollectionChanged -= roi.Points_CollectionChanged;
            if (e.NewValue is ObservableCollection<PolygonPoint> newList)
                newList.CollectionChanged += roi.Points_CollectionChanged;
            roi.Rebuild();
        }

        /// <summary>
        /// Any add, remove or reset recreates every handle.
        /// </summary>
        private void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        /// <summary>
        /// A vertex changing position only needs positions redrawn, not new handles.
        /// </summary>
        private void Point_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Redraw();
        }

        /// <summary>
        /// Pixel (10, 20) at Radio 2 maps to (21, 41). This needs owner to be set.
        /// </summary>
        private Point ToView(PolygonPoint p) => new Point((p.X + 0.5) * owner.Radio, (p.Y + 0.5) * owner.Radio);

        /// <summary>
        /// One handle per vertex, then the outline.
        /// </summary>
        private void Rebuild()
        {
            // Old handles are unhooked from their points first, so a point that was removed no
            // longer triggers Redraw.
            foreach (var h in handles)
            {
                view.Children.Remove(h);
                (h.DataContext as PolygonPoint).PropertyChanged -= Point_PropertyChanged;
            }
            handles.Clear();
            if (PolygonPoints != null)
            {
                foreach (var p in PolygonPoints)
                {
                    var h = new SquareArea { Width = HandleSize, Height = HandleSize, Container = this, DataContext = p };
                    // New handles take the current zoom at once instead of waiting for the next
                    // scale change.
                    h.view.Width = HandleSize / scale;
                    h.view.Height = HandleSize / scale;
                    p.PropertyChanged += Point_PropertyChanged;
                    handles.Add(h);
                    view.Children.Add(h);
                }
            }
            Redraw();
        }

        private void Redraw()
        {
            if (owner == null || PolygonPoints == null)
                return;
            var points = new PointCollection();
            // Bounded by both counts in case the list and the handles differ in length.
            for (int i = 0; i < PolygonPoints.Count && i < handles.Count; i++)
            {
                Point v = ToView(PolygonPoints[i]);
                points.Add(v);
                handles[i].X = v.X;
                handles[i].Y = v.Y;
            }
            polygon.Points = points;
            // Keeps the outline one screen unit wide at any zoom.
            polygon.StrokeThickness = 1 / scale;
        }

        public void Init()
        {
            if (owner != null)
                owner.OnScaleChange += OnScaleChange;
            Rebuild();
        }

        public void OnScaleChange(object sender, object Tag)
        {
            double s = Tag is double ? (double)Tag : 1;
            double total = (sender as ScaleTransform).ScaleX * s;
            if (total == 0)
                return;
            // The saved scale also sizes handles made by later Rebuild calls.
            scale = total;
            foreach (var h in handles)
            {
                h.view.Width = HandleSize / scale;
                h.view.Height = HandleSize / scale;
                h.ChangeSize();
            }
            Redraw();
        }

        private void Polygon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag-copy press skips selection and moving.
            if (DoDragROI(e))
                return;
            if (ownerCanvas is ROIContainer)
                (ownerCanvas as ROIContainer).SelectionService.RoiSelected(DataContext);
            else
                owner?.SelectionService.RoiSelected(DataContext);
            owner?.DoRoiClick(this, e);
            // The polygon is passed in, not a SquareArea, so curHandle becomes null and the drag
            // moves every vertex.
            Doth(polygon, e);
            e.Handled = true;
        }

        /// <summary>
        /// Starts dragging a vertex (a SquareArea) or the whole polygon.
        /// </summary>
        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
            if (owner == null)
                return;
            isDragging = true;
            isParamMoved = false;
            curHandle = rectangleArea as SquareArea;
            // The start is taken on the image in view units, the same units MouseMove measures in.
            lastPoint = e.GetPosition(owner.SourceImage);
            CaptureMouse();
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (!isDragging || owner == null || PolygonPoints == null)
                return;
            Point p = e.GetPosition(owner.SourceImage);
            // The mouse is clamped to the image's displayed size before the delta is taken, so
            // motion stops at the edge. Example with Radio 2: a move from (20, 20) to (26, 14)
            // gives dx 3 and dy -3 pixels.
            p.X = Math.Max(0, Math.Min(owner.SourceImage.ActualWidth, p.X));
            p.Y = Math.Max(0, Math.Min(owner.SourceImage.ActualHeight, p.Y));
            float dx = (float)((p.X - lastPoint.X) / owner.Radio);
            float dy = (float)((p.Y - lastPoint.Y) / owner.Radio);
            // Happens when the clamped mouse has not moved, for example when it is held past an
            // edge.
            if (dx == 0 && dy == 0)
                return;
            lastPoint = p;
            isParamMoved = true;
            // A copy of the list is iterated. Point changes reach Redraw through the
            // PropertyChanged subscription made in Rebuild.
            var moved = curHandle != null ? new[] { (PolygonPoint)curHandle.DataContext } : PolygonPoints.ToArray();
            foreach (var point in moved)
            {
                point.X += dx;
                point.Y += dy;
            }
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!isDragging)
                return;
            isDragging = false;
            curHandle = null;
            ReleaseMouseCapture();
            // A press and release without movement reports nothing.
            if (isParamMoved)
                DoCallBack();
        }

        public void DoCallBack()
        {
            OnTheSizeChange?.Invoke(DataContext);
        }

        public void Dispose()
        {
            if (owner != null)
                owner.OnScaleChange -= OnScaleChange;
            // Drops the list and point subscriptions so the control no longer reacts to the
            // parameter's data.
            if (PolygonPoints != null)
                PolygonPoints.CollectionChanged -= Points_CollectionChanged;
            foreach (var h in handles)
                (h.DataContext as PolygonPoint).PropertyChanged -= Point_PropertyChanged;
        }

        #region 绘制
        public static DorderixImageView Owner { get; set; }

        /// <summary>
        /// Rubber-band line in view units: the placed vertices followed by one trailing point.
        /// </summary>
        private static Polyline substitute;

        public static void InitSubstitute(DorderixImageView view, Point mouseDownPoint)
        {
            // The band's thickness is divided by the view's current zoom, so it draws two screen
            // units wide.
            Owner = view;
            // The placed vertices plus one trailing point that follows the mouse.
            substitute = new Polyline { Stroke = SubstituteBrush, StrokeThickness = 2.0 / (Owner.sfr.ScaleX * Owner.viewScal) };
            // Both points start at the press. The first is the first vertex and the second trails
            // the mouse.
            substitute.Points.Add(mouseDownPoint);
            substitute.Points.Add(mouseDownPoint);
            Owner.AddROIChild(substitute);
            // Drawing then runs through these three view events until a double click, or a right
            // click with no vertex left.
            Owner.OnDrawRoi_MouseDownChange += OnDrawROISubstitute_MouseDown;
            Owner.OnDrawRoi_MouseMoveChange += OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_RightMouseUpChange += OnDrawROISubstitute_RightMouseUp;
        }

        public static void DoFinishSubstitute()
        {
            if (Owner == null)
                return;
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnDrawRoi_MouseDownChange -= OnDrawROISubstitute_MouseDown;
            Owner.OnDrawRoi_MouseMoveChange -= OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_RightMouseUpChange -= OnDrawROISubstitute_RightMouseUp;
            Owner = null;
            substitute = null;
        }

        public static void OnDrawROISubstitute_MouseMove(object sender, MouseEventArgs e)
        {
            if (Owner == null)
                return;
            // Only the trailing point follows the mouse; placed vertices stay where they are.
            substitute.Points[substitute.Points.Count - 1] = e.GetPosition(Owner.SourceImage);
        }

        public static void OnDrawROISubstitute_MouseDown(object sender, MouseEventArgs e)
        {
            // ClickCount exists only on button events, so other events are ignored.
            if (Owner == null || !(e is MouseButtonEventArgs))
                return;
            // Count - 1 is the number of vertices. With a limit of 4, a band of 5 points ignores
            // further clicks and the trailing point keeps following the mouse.
            if ((e as MouseButtonEventArgs).ClickCount < 2)
            {
                // The trailing point becomes a vertex; a new trailing point follows the mouse.
                if (substitute.Points.Count - 1 < Owner.MaxPolygonPointNum)
                    substitute.Points.Add(substitute.Points[substitute.Points.Count - 1]);
                return;
            }
            // Kept because DoFinishSubstitute clears Owner.
            var view = Owner;
            // The double click's first press placed the last vertex; only the trailing point goes.
            var vertices = substitute.Points.Take(substitute.Points.Count - 1).ToList();
            DoFinishSubstitute();
            // With fewer than three vertices no region is added, though drawing has already ended.
            if (vertices.Count < 3)
                return;
            // Uses the view's extended parameter when it is of this type, otherwise a new default
            // one.
            var param = view.DoGetExtendROIParam(RoiUIType.DorderixPolygonRoi) as DorderixPolygonRoiParameter ?? new DorderixPolygonRoiParameter();
            // Cleared first so the parameter holds only the drawn vertices.
            param.PolygonPoints.Clear();
            uint index = 0;
            // Example with Radio 2: a vertex at (21, 41) becomes (10, 20). Index counts 0, 1, 2 in
            // click order.
            foreach (var v in vertices)
                param.PolygonPoints.Add(new PolygonPoint { X = (float)(v.X / view.Radio - 0.5), Y = (float)(v.Y / view.Radio - 0.5), Index = index++ });
            view.RoiList.Add(param);
        }

        public static void OnDrawROISubstitute_RightMouseUp(object sender, MouseEventArgs e)
        {
            if (Owner == null)
                return;
            // Removing the second-last point drops the latest vertex and keeps the trailing one.
            // When only the first vertex and the trailing point remain, the right click ends
            // drawing with no region.
            if (substitute.Points.Count > 2)
                substitute.Points.RemoveAt(substitute.Points.Count - 2);
            else
                DoFinishSubstitute();
        }
        #endregion
    }
}
