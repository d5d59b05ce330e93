/*
 * Edits a hollow rectangular region of interest: an outer and an inner four-corner polygon held as
 * eight image-pixel points in PolygonPoints, the first four outer and the last four inner. Setting
 * PolygonPoints rebuilds the corner handles and side bars through PointsDataDrawT, PointsDataDraw
 * and PointsDataDrawE, which place each point in view pixels as (p + 0.5) * owner.Radio, relative
 * to the points' bounding box. A left press starts a drag through Doth, and moves on the parent
 * Canvas then reshape, move or rotate the shape in zparent_MouseMove. The mouse-up handler writes
 * the view positions back as image points and raises OnTheSizeChange. Static members share the
 * static Owner to create a default region and to draw a rubber-band preview that becomes a new
 * parameter on the owner's RoiList.
 */
using Apps.Interface;
using LanvoTo.ImageView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Bitmap = System.Drawing.Bitmap;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// DorderixCoverHollow.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixCoverHollow : DorderixROIBase, RectangleRoi, IDisposable
    {
        /// <summary>
        /// Raised by DoCallBack with the DataContext after a drag that changed the shape; when it
        /// is null nobody is told.
        /// </summary>
        public SizeChange OnTheSizeChange;
        /// <summary>
        /// theTemp1 and theTemp2 hold the move offset, rotated back into canvas axes, for the
        /// current mouse-move event only; zparent_MouseMove zeroes them on every call.
        /// </summary>
        private double theTemp1;
        private double theTemp2;
        /// <summary>
        /// Arrow cursor bitmap shared by all instances and loaded once by GetBiArrowImage.
        /// </summary>
        private static Bitmap image;

        /// <summary>
        /// InitializeComponent creates the named XAML parts (tlt, polygon, polygonInside,
        /// polygonAll, WorkView and the handles) that the rest of the class uses, so nothing may
        /// touch them before it runs.
        /// </summary>
        public DorderixCoverHollow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static owner view used only by the static creation and preview methods; it is separate
        /// from the instance field owner, and DoFinishSubstitute sets it back to null.
        /// </summary>
        public static DorderixImageView Owner { get; set; }

        #region 依赖属性
        /// <summary>
        /// Eight points in image pixels: indices 0 to 3 are the outer corners and 4 to 7 the inner
        /// ones, in the order top-left, top-right, bottom-right, bottom-left, as InitROI and the
        /// preview build them.
        /// </summary>
        public ObservableCollection<PolygonPoint> PolygonPoints
        {
            get { return (ObservableCollection<PolygonPoint>)GetValue(PolygonPointsProperty); }
            set { SetValue(PolygonPointsProperty, value); }
        }

        public static readonly DependencyProperty PolygonPointsProperty =
            DependencyProperty.Register("PolygonPoints", typeof(ObservableCollection<PolygonPoint>), typeof(DorderixCoverHollow), new PropertyMetadata(null, OnPolygonPointsChanged));

        /// <summary>
        /// Runs only when a different collection instance is assigned; adding to or clearing the
        /// existing collection, as the mouse-up handler does, does not rebuild the handles.
        /// </summary>
        private static void OnPolygonPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverHollow).PointsDataDrawT((d as DorderixCoverHollow).PolygonPoints);
        }

        /// <summary>
        /// Rotation in degrees, mirrored to the rotate transform tlt; the mouse-up handler copies
        /// tlt.Angle back here after a drag.
        /// </summary>
        public double TAngle
        {
            get { return (double)GetValue(TAngleProperty); }
            set { SetValue(TAngleProperty, value); }
        }
        //实现依赖属性
        public static readonly DependencyProperty TAngleProperty =
            DependencyProperty.Register("TAngle", typeof(double), typeof(DorderixCoverHollow), new PropertyMetadata((double)0, OnTAngleChanged));

        private static void OnTAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverHollow).OnChangeAngle();
        }

        private void OnChangeAngle()
        {
            tlt.Angle = TAngle;
        }

        /// <summary>
        /// Width in image pixels; the control's own width is this times owner.Radio plus one handle
        /// size, recWidth.
        /// </summary>
        public double TWidth
        {
            get { return (double)GetValue(TWidthProperty); }
            set { SetValue(TWidthProperty, value); }
        }
        public static readonly DependencyProperty TWidthProperty =
            DependencyProperty.Register("TWidth", typeof(double), typeof(DorderixCoverHollow), new PropertyMetadata((double)0, OnTWidthChanged));

        private static void OnTWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverHollow).OnChangeWidth();
        }
        private void OnChangeWidth()
        {
            if (TWidth >= 0)
            {
                // Example: TWidth 100, Radio 2 and a handle size of 8 give a Width of 208 and a
                // rotation centre of 104. Negative values are ignored.
                this.Width = TWidth * owner.Radio + recWidth;
                tlt.CenterX = this.Width / 2;
            }
        }
        public double THeight
        {
            get { return (double)GetValue(THeightProperty); }
            set { SetValue(THeightProperty, value); }
        }

        public static readonly DependencyProperty THeightProperty =
            DependencyProperty.Register("THeight", typeof(double), typeof(DorderixCoverHollow), new PropertyMetadata((double)0, OnTHeightChanged));

        private static void OnTHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverHollow).OnChangHeight();
        }
        private void OnChangHeight()
        {
            if (THeight >= 0)
            {
                // Same rule as for width: THeight * Radio + recWidth, with the rotation centre
                // kept at half the height.
                this.Height = THeight * owner.Radio + recWidth;
                tlt.CenterY = this.Height / 2;
            }
        }
        /// <summary>
        /// Top-left point in view pixels; the handler places the control one handle size up and to
        /// the left of it.
        /// </summary>
        public Point TOriginPoint
        {
            get { return (Point)GetValue(TOriginPointProperty); }
            set { SetValue(TOriginPointProperty, value); }
        }

        public static readonly DependencyProperty TOriginPointProperty =
            DependencyProperty.Register("TOriginPoint", typeof(Point), typeof(DorderixCoverHollow), new PropertyMetadata(new Point(0, 0), OnTOriginPointChanged));

        private static void OnTOriginPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverHollow).OnChangOriginPoint();
        }
        private void OnChangOriginPoint()
        {
            double temp;
            temp = TOriginPoint.X - recWidth;
            // An infinite result is skipped, so Canvas.Left and Canvas.Top never receive an
            // infinite value; each axis is checked on its own.
            if (!double.IsInfinity(temp))
            {
                SetValue(Canvas.LeftProperty, temp);
            }
            temp = TOriginPoint.Y - recWidth;
            if (!double.IsInfinity(temp))
            {
                SetValue(Canvas.TopProperty, temp);
            }
        }
        #endregion
        #region 子控件的集合
        /// <summary>
        /// Walked by Init and DeInit to add and remove zoom subscriptions.
        /// </summary>
        private List<Control> childControlList = new List<Control>();
        /// <summary>
        /// Outer and inner corner handles, indexed 0 to 3 in the same order as polygon.Points and
        /// polygonInside.Points; PointsDataDrawT clears and rebuilds these lists.
        /// </summary>
        private List<SquareArea> squareAreas = new List<SquareArea>();
        private List<SquareArea> squareAreasInside = new List<SquareArea>();
        /// <summary>
        /// Side bars: bar i lies between corner i and corner i+1, wrapping from 3 to 0. Even
        /// indices are therefore the top and bottom sides, and odd indices the right and left
        /// sides.
        /// </summary>
        private List<RectangleArea> rectangleAreas = new List<RectangleArea>();
        private List<RectangleArea> rectangleAreaInside = new List<RectangleArea>();
        /// <summary>
        /// Name of the element that started the drag, set by Doth; the whole-shape branch of
        /// zparent_MouseMove compares it with "coverHollowControl" and "angle".
        /// </summary>
        private string curType = "";
        /// <summary>
        /// The handle being dragged, or null when the pressed element is not an IArea; its type
        /// selects the branch taken in zparent_MouseMove.
        /// </summary>
        private IArea curControl = null;
        #endregion
        #region 事件

        /// <summary>
        /// Shows the rotate and move handles and all eight corner handles while the pointer is over
        /// the control; the side bars are not touched here.
        /// </summary>
        private void CoverHollowControl_MouseEnter(object sender, MouseEventArgs e)
        {
            angle.Opacity = 1f;
            move.Opacity = 1f;
            foreach (var item in squareAreas)
            {
                item.Opacity = 1;
            }
            foreach (var item in squareAreasInside)
            {
                item.Opacity = 1;
            }
        }

        /// <summary>
        /// Hides the same elements again when the pointer leaves.
        /// </summary>
        private void CoverHollowControl_MouseLeave(object sender, MouseEventArgs e)
        {
            angle.Opacity = 0f;
            move.Opacity = 0f;
            foreach (var item in squareAreas)
            {
                item.Opacity = 0;
            }
            foreach (var item in squareAreasInside)
            {
                item.Opacity = 0;
            }
        }

        /// <summary>
        /// DoDragROI gets the press first; when it returns true the press is handled there, and no
        /// selection or drag starts.
        /// </summary>
        private void CoverHollowControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DoDragROI(e))
                return;

            // Selection goes to the containing ROIContainer when the canvas is one, otherwise to
            // the owner view.
            if (ownerCanvas != null && ownerCanvas is ROIContainer roiContainer)
            {
                roiContainer.SelectionService.RoiSelected(DataContext);
            }
            else
            {
                owner.SelectionService.RoiSelected(DataContext);
            }
            this.Focus();
            // While a drag is already running, a press only selects and focuses.
            if (!isDragging)
            {
                // CurPoint is the grab offset inside mainGrid; the move branch subtracts it so the
                // shape does not jump to the pointer.
                CurPoint = e.GetPosition(mainGrid);
                Doth(this, e);
                owner.DoRoiClick(this, e);
            }
        }

        /// <summary>
        /// Finds the nearest Canvas ancestor once and listens to its MouseMove, where all dragging
        /// is handled. Because parent stays set afterwards, a second Loaded does not subscribe
        /// again.
        /// </summary>
        private void CoverHollowControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (parent == null)
            {
                DependencyObject obj = System.Windows.Media.VisualTreeHelper.GetParent(this);
                // The only way out of this walk is finding a Canvas, so the control has to be
                // placed somewhere beneath one.
                while (true)
                {
                    if (obj is Canvas)
                    {
                        break;
                    }
                    obj = System.Windows.Media.VisualTreeHelper.GetParent(obj);
                }

                parent = obj as Canvas;
                parent.MouseMove += zparent_MouseMove;
            }
        }

        /// <summary>
        /// Ends a drag: releases capture, resizes the side bars and rebuilds PolygonPoints from the
        /// drawn polygons.
        /// </summary>
        private void CoverHollowControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            //End Dragging Element
            if (isDragging)
            {
                double wndScale = 1;
                if (owner != null)
                {
                    wndScale = owner.Radio;
                }

                isDragging = false;
                // The control's Canvas position; the polygon points are relative to it, so adding
                // it gives view pixels on the canvas.
                double left = (double)this.GetValue(Canvas.LeftProperty);
                double top = (double)this.GetValue(Canvas.TopProperty);

                // Assigning TAngle runs OnChangeAngle, which writes the same value back to tlt.
                TAngle = tlt.Angle;

                // Because curControl is cleared before capture is released, a later move is not
                // treated as a handle drag.
                if (curControl != null)
                {
                    curControl.IsPressed = false;
                }
                curControl = null;
                this.ReleaseMouseCapture();
                // During a drag the side bars are only shifted; their lengths are recomputed here.
                this.changeRect();
                // The bound list is rebuilt from view pixels back to image pixels: outer corners
                // first, then inner, eight points in total. As in the inverse in InitROI, the
                // half-pixel shift is subtracted here.
                PolygonPoints.Clear();
                foreach (var item in polygon.Points)
                {
                    PolygonPoint polygonPoint = new PolygonPoint
                    {
                        X = (float)((left + item.X) / owner.Radio - 0.5),
                        Y = (float)((top + item.Y) / owner.Radio - 0.5)
                    };
                    PolygonPoints.Add(polygonPoint);
                }
                foreach (var item in polygonInside.Points)
                {
                    PolygonPoint polygonPoint = new PolygonPoint
                    {
                        X = (float)((left + item.X) / owner.Radio - 0.5),
                        Y = (float)((top + item.Y) / owner.Radio - 0.5)
                    };
                    PolygonPoints.Add(polygonPoint);
                }
                // The callback fires only when some move step passed MinMoveDistance; a click with
                // no real movement stays silent.
                if (IsParamChanged)
                {
                    DoCallBack();
                }
            }
        }

        /// <summary>
        /// Sizes and centres each side bar between its two corner handles, for the outer and inner
        /// rings in the same pass; both corner lists and both bar lists must hold the same count.
        /// </summary>
        private void changeRect()
        {
            for (int i = 0; i < squareAreas.Count; i++)
            {
                // index1 is the next corner, wrapping from 3 to 0; an even i is a horizontal side.
                int index1 = i == squareAreas.Count - 1 ? 0 : i + 1;
                bool IsdistanceX = i % 2 == 0 ? true : false;
                double xdistance = 0;
                double ydistance = 0;
                // Along the side, the bar spans the corner distance minus one handle size; across
                // it, the handle size is added. recWidth/scaleRect is the handle size at the
                // current zoom. Example: handle 8, scaleRect 2, corners (0,0) and (100,0) give a
                // width of 96 and a height of 4.
                xdistance = IsdistanceX ? Math.Abs(squareAreas[index1].X - squareAreas[i].X) - recWidth / scaleRect : Math.Abs(squareAreas[index1].X - squareAreas[i].X) + recWidth / scaleRect;
                ydistance = !IsdistanceX ? Math.Abs(squareAreas[index1].Y - squareAreas[i].Y) - recWidth / scaleRect : Math.Abs(squareAreas[index1].Y - squareAreas[i].Y) + recWidth / scaleRect;
                // A side shorter than the handle gives a length of zero or less, which falls back
                // to the handle size.
                rectangleAreas[i].Width = xdistance <= 0 ? recWidth / scaleRect : xdistance;
                rectangleAreas[i].Height = ydistance <= 0 ? recWidth / scaleRect : ydistance;
                rectangleAreas[i].ChangeSize();
                // The bar's X and Y are the midpoint of its side, which is (50, 0) in the example.
                rectangleAreas[i].X = squareAreas[i].X + (squareAreas[index1].X - squareAreas[i].X) / 2;
                rectangleAreas[i].Y = squareAreas[i].Y + (squareAreas[index1].Y - squareAreas[i].Y) / 2;

                // The same computation for the inner ring.
                xdistance = IsdistanceX ? Math.Abs(squareAreasInside[index1].X - squareAreasInside[i].X) - recWidth / scaleRect : Math.Abs(squareAreasInside[index1].X - squareAreasInside[i].X) + recWidth / scaleRect;
                ydistance = !IsdistanceX ? Math.Abs(squareAreasInside[index1].Y - squareAreasInside[i].Y) - recWidth / scaleRect : Math.Abs(squareAreasInside[index1].Y - squareAreasInside[i].Y) + recWidth / scaleRect;
                rectangleAreaInside[i].Width = xdistance <= 0 ? recWidth / scaleRect : xdistance;
                rectangleAreaInside[i].Height = ydistance <= 0 ? recWidth / scaleRect : ydistance;
                rectangleAreaInside[i].ChangeSize();
                rectangleAreaInside[i].X = squareAreasInside[i].X + (squareAreasInside[index1].X - squareAreasInside[i].X) / 2;
                rectangleAreaInside[i].Y = squareAreasInside[i].Y + (squareAreasInside[index1].Y - squareAreasInside[i].Y) / 2;
            }
        }
        /// <summary>
        /// Places TarrowView0 at the middle of the right side (corners 1 to 2) and TarrowView1 at
        /// the middle of the left side (corners 3 to 0). Half their size is subtracted because
        /// Canvas.Left and Canvas.Top position the top-left corner.
        /// </summary>
        private void changeArrowPosition()
        {


            // Nothing is placed until four outer corners exist.
            if (squareAreas != null && squareAreas.Count > 3)
            {
                int index = 1;
                int index1 = 3;
                double x = squareAreas[index].X + (squareAreas[index + 1].X - squareAreas[index].X) / 2;
                double y = squareAreas[index].Y + (squareAreas[index + 1].Y - squareAreas[index].Y) / 2;
                TarrowView0.SetValue(Canvas.LeftProperty, x - TarrowView0.Width / 2);
                TarrowView0.SetValue(Canvas.TopProperty, y - TarrowView0.Height / 2);

                x = squareAreas[index1].X + (squareAreas[0].X - squareAreas[index1].X) / 2;
                y = squareAreas[index1].Y + (squareAreas[0].Y - squareAreas[index1].Y) / 2;
                TarrowView1.SetValue(Canvas.LeftProperty, x - TarrowView1.Width / 2);
                TarrowView1.SetValue(Canvas.TopProperty, y - TarrowView1.Height / 2);
            }
        }
        #endregion

        #region 内部成员
        public Point CurPoint { get; set; }

        /// <summary>
        /// Static state for the preview drawing: the press point in SourceImage coordinates, and
        /// whether the pointer has moved since InitSubstitute.
        /// </summary>
        private static Point MouseDownPoint { get; set; }

        private static bool IsMoved { get; set; }

        /// <summary>
        /// Starts a drag for this control or one of its handles. It clears IsParamChanged, stores
        /// the element's name and, when the element is an IArea, the handle itself, then captures
        /// the mouse so that moves and the release reach this control; the mouse-up handler undoes
        /// all of this.
        /// </summary>
        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
            IsParamChanged = false;
            isDragging = true;
            curType = rectangleArea.Name;
            if (rectangleArea is IArea)
            {
                curControl = rectangleArea as IArea;
            }
            oldHeight = this.Height;
            oldWeight = this.Width;
            this.CaptureMouse();
        }

        public void DoCallBack()
        {
            if (OnTheSizeChange != null)
            {
                OnTheSizeChange(DataContext);
            }
        }

        /// <summary>
        /// Current zoom factor, set by OnScaleChange and used by changeRect to turn recWidth into
        /// the handle size on screen.
        /// </summary>
        private double scaleRect = 0;
        private double oldHeight = 0;
        private double oldWeight = 0;
        /// <summary>
        /// Scratch point: the rotated move offset in the move case, and the control centre in the
        /// rotate case.
        /// </summary>
        private Point CPoint = new Point(0, 0);
        /// <summary>
        /// hu rotates about the control's centre and is used inverted to bring canvas points into
        /// the unrotated frame; hu2 rotates about (0,0) and turns an offset back into canvas axes.
        /// </summary>
        private RotateTransform hu = new RotateTransform();
        private RotateTransform hu2 = new RotateTransform();
        /// <summary>
        /// Minimum gap between the outer and inner rings, and minimum inner side length, both in
        /// view pixels; PointsDataDraw sets them to the base values times owner.Radio.
        /// </summary>
        private double outInDistancePxArray = 5;
        private double minSideDistancePx = 1;
        /// <summary>
        /// Base values in image pixels: 5 for the gap and 1 for the inner side.
        /// </summary>
        private readonly double outInDistancePxBase = 5;
        private readonly double minSideDistancePxBase = 1;
        private Dictionary<int, int[][]> sideMove = new Dictionary<int, int[][]>
            {
            {0,new int[][]{new int[]{0,1},new int[]{2,3}}},
            {1,new int[][]{new int[]{1,2},new int[]{3,0}}},
            {2,new int[][]{new int[]{2,3},new int[]{0,1}}},
            {3,new int[][]{new int[]{0,3},new int[]{1,2}}},
            };
        /// <summary>
        /// Returns the offset for each of the four corners when side index is dragged. The two
        /// corners of that side get (xadd, yadd) and the opposite two get the negated value, so the
        /// opposite side moves the other way and the centre stays in place. Example: dragging side
        /// 0 down by 5 gives corners 0 and 1 +5 and corners 2 and 3 -5, so the height shrinks by
        /// 10.
        /// </summary>
        private Point[] getAddDistance(int index, double xadd, double yadd)
        {
            Point[] points = new Point[4];
            switch (index)
            {
                case 0:
                    points[0] = new Point(xadd, yadd);
                    points[1] = new Point(xadd, yadd);
                    points[2] = new Point(-xadd, -yadd);
                    points[3] = new Point(-xadd, -yadd);
                    break;
                case 1:
                    points[0] = new Point(-xadd, -yadd);
                    points[1] = new Point(xadd, yadd);
                    points[2] = new Point(xadd, yadd);
                    points[3] = new Point(-xadd, -yadd);
                    break;
                case 2:
                    points[0] = new Point(-xadd, -yadd);
                    points[1] = new Point(-xadd, -yadd);
                    points[2] = new Point(xadd, yadd);
                    points[3] = new Point(xadd, yadd);
                    break;
                case 3:
                    points[0] = new Point(xadd, yadd);
                    points[1] = new Point(-xadd, -yadd);
                    points[2] = new Point(-xadd, -yadd);
                    points[3] = new Point(xadd, yadd);
                    break;
                // Any other index leaves all four points at (0,0), so nothing moves.
                default:
                    break;
            }
            return points;
        }
        /// <summary>
        /// Handles every drag step according to what was pressed: a corner handle scales the shape,
        /// a side bar moves a pair of sides, and anything else moves or rotates the whole control.
        /// </summary>
        private void zparent_MouseMove(object sender, MouseEventArgs e)
        {
            //Dragging
            if (isDragging)
            {
                if (curControl is SquareArea)
                {
                    // The handle's new centre in WorkView coordinates: the pointer minus the grab
                    // offset, plus half the handle size.
                    Point currentPoint = e.GetPosition(WorkView as UIElement);
                    SquareArea squareArea = curControl as SquareArea;
                    double oldxdistance = squareArea.X;
                    double oldydistance = squareArea.Y;
                    double xdistance = currentPoint.X - curControl.CurPoint.X + recWidth / 2;
                    double ydistance = currentPoint.Y - curControl.CurPoint.Y + recWidth / 2;
                    if (Math.Abs(oldxdistance - xdistance) > MinMoveDistance || Math.Abs(oldydistance - ydistance) > MinMoveDistance)//前后位置有变化，且大于移动最小值0.5个像素
                    {
                        // Scaling is done about the outer ring's centre, the midpoint of corners 0
                        // and 2.
                        var origin = new Point((polygon.Points[0].X + polygon.Points[2].X) / 2, (polygon.Points[0].Y + polygon.Points[2].Y) / 2);
                        Point oldPoint = new Point(xdistance, ydistance);
                        IsParamChanged = true;
                        // The factors map the dragged corner's old position exactly onto the new
                        // one. Example: centre (50,50), old (100,100) and new (110,105) give
                        // factors 1.2 and 1.1, and corner (0,0) moves to (-10,-5).
                        ScaleTransform scaleTransform = new ScaleTransform((xdistance - origin.X) / (oldxdistance - origin.X), (ydistance - origin.Y) / (oldydistance - origin.Y), origin.X, origin.Y);
                        // Outer corner: the outer ring and the whole inner ring are scaled
                        // together.
                        if (squareAreas.Contains(squareArea))
                        {
                            int index = squareArea.Index;

                            Point[] Points = new Point[4];
                            for (int i = 0; i < 4; i++)
                            {
                                if (index == i)
                                {
                                    Points[i] = new Point(oldPoint.X, oldPoint.Y);
                                }
                                else
                                {
                                  // The candidate corner set is built from the outer polygon's
                                  // points, since an outer corner is being dragged. The check
                                  // below therefore compares the candidate outer shape.
                                  Points[i]= scaleTransform.Transform(new Point(polygon.Points[i].X, polygon.Points[i].Y));
                                }
                            }
                            // The step is dropped when the candidate outer width (corner 1 minus
                            // corner 0) or height (corner 2 minus corner 1) falls below the gap;
                            // the shape then stays as it was.
                            if (Points[1].X - Points[0].X < outInDistancePxArray || Points[2].Y - Points[1].Y < outInDistancePxArray)//1:88:1
                            {
                                return;
                            }
                            // Only after the check passes are the handle, the outer polygon, the
                            // other handles and the inner ring updated.
                            squareArea.X = oldPoint.X;
                            squareArea.Y = oldPoint.Y;
                            polygon.Points[squareArea.Index] = new Point(oldPoint.X, oldPoint.Y);
                            for (int i = 0; i < polygon.Points.Count; i++)
                            {
                                if (i == squareArea.Index)
                                    continue;
                                polygon.Points[i] = scaleTransform.Transform(new Point(polygon.Points[i].X, polygon.Points[i].Y));
                            }
                            for (int i = 0; i < squareAreas.Count; i++)
                            {
                                if (squareAreas[i] == squareArea)
                                    continue;
                                squareAreas[i].X = polygon.Points[i].X;
                                squareAreas[i].Y = polygon.Points[i].Y;
                            }

                            for (int i = 0; i < polygonInside.Points.Count; i++)
                            {
                                polygonInside.Points[i] = scaleTransform.Transform(new Point(polygonInside.Points[i].X, polygonInside.Points[i].Y));
                            }
                            for (int i = 0; i < squareAreasInside.Count; i++)
                            {
                                squareAreasInside[i].X = polygonInside.Points[i].X;
                                squareAreasInside[i].Y = polygonInside.Points[i].Y;
                            }
                            // The rotate handle stays centred on the top edge, half its own height
                            // above it.
                            Rect rect = new Rect(new Point(polygon.Points[0].X, polygon.Points[0].Y), new Point(polygon.Points[2].X, polygon.Points[2].Y));
                            angle.X = rect.X + rect.Width / 2;
                            angle.Y = rect.Y - angle.Height / 2;
                        }
                        else if (squareAreasInside.Contains(squareArea))
                        {

                            // Inner corner: only the inner ring changes, though it is still scaled
                            // about the outer ring's centre.
                            int index = squareArea.Index;
                            // The gap is tested at corner 2: the scaled inner bottom-right corner
                            // must stay at least outInDistancePxArray to the left of and above the
                            // outer bottom-right corner.
                            Point one = scaleTransform.Transform(new Point(polygonInside.Points[2].X, polygonInside.Points[2].Y));
                            double xone_p = polygon.Points[2].X;
                            double yone_p = polygon.Points[2].Y;
                            if (xone_p - one.X < outInDistancePxArray || yone_p - one.Y < outInDistancePxArray)//1:88:1
                            {
                                return;
                            }
                            Point[] Points = new Point[4];
                            for (int i = 0; i < 4; i++)
                            {
                                if (index == i)
                                {
                                    Points[i] = new Point(oldPoint.X, oldPoint.Y);
                                }
                                else
                                {
                                    Points[i] = scaleTransform.Transform(new Point(polygonInside.Points[i].X, polygonInside.Points[i].Y));
                                }
                            }
                            // Then the inner width and height must each be at least
                            // minSideDistancePx.
                            if (Points[1].X - Points[0].X < minSideDistancePx || Points[2].Y - Points[1].Y < minSideDistancePx)
                            {
                                return;
                            }
                            squareArea.X = oldPoint.X;
                            squareArea.Y = oldPoint.Y;
                            polygonInside.Points[squareArea.Index] = new Point(oldPoint.X, oldPoint.Y);
                            for (int i = 0; i < polygonInside.Points.Count; i++)
                            {
                                if (i == squareArea.Index)
                                    continue;
                                polygonInside.Points[i] = new Point( Points[i].X, Points[i].Y);
                                squareAreasInside[i].X = polygonInside.Points[i].X;
                                squareAreasInside[i].Y = polygonInside.Points[i].Y;
                            }

                        }
                        // polygonAll holds ten points: outer 0 to 3, outer 0 again at slot 4,
                        // inner 0 to 3 at slots 5 to 8, and inner 0 again at slot 9, so each ring
                        // is closed within the one polygon. It is refreshed after either kind of
                        // corner drag.
                        for (int i = 0; i < polygonAll.Points.Count; i++)
                        {
                            if (i < 4)
                            {
                                polygonAll.Points[i] = polygon.Points[i];
                            }
                            else if (i == 4)
                            {
                                polygonAll.Points[i] = polygon.Points[0];
                            }
                            else if (i == 9)
                            {
                                polygonAll.Points[i] = polygonInside.Points[0];
                            }
                            else
                            {
                                polygonAll.Points[i] = polygonInside.Points[i - 5];
                            }
                        }
                        this.changeArrowPosition();
                    }
                }
                else if (curControl is RectangleArea)
                {
                    // Side bar drag: xdistance and ydistance are the bar's new centre.
                    Point rectangleAreaPoint = e.GetPosition(WorkView as UIElement);
                    RectangleArea rectangleArea = curControl as RectangleArea;
                    double oldxdistance = rectangleArea.X;
                    double oldydistance = rectangleArea.Y;
                    double xdistance = rectangleAreaPoint.X - curControl.CurPoint.X + rectangleArea.Width / 2;
                    double ydistance = rectangleAreaPoint.Y - curControl.CurPoint.Y + rectangleArea.Height / 2;
                    double x = 0;
                    double y = 0;
                    Point oldPoint = new Point(xdistance, ydistance);

                    // When the move is below MinMoveDistance on both axes, the step returns
                    // without any change.
                    if (Math.Abs(oldxdistance - xdistance) > MinMoveDistance || Math.Abs(oldydistance - ydistance) > MinMoveDistance)//前后位置有变化，且大于移动最小值0.5个像素
                    {
                        IsParamChanged = true;
                        int index = rectangleArea.Index;
                        // A horizontal bar (even index) moves only in Y and a vertical one only in
                        // X; the other component stays 0.
                        if (index % 2 == 0) { y = ydistance - oldydistance; }
                        else { x = xdistance - oldxdistance; }
                        var moveSide = sideMove[index];

                        // True for an outer bar, in which case the checks and updates apply to
                        // polygon; otherwise they apply to polygonInside.
                        bool isoutX = rectangleAreas.Contains(rectangleArea);
                        Point[] points = new Point[4];
                        Point[] addPoints = getAddDistance(index, x, y);
                        if (isoutX)
                        {
                            // For an outer bar the gap is tested at corner 0: the inner top-left
                            // corner must stay at least outInDistancePxArray to the right of and
                            // below the new outer top-left corner.
                            double x_p = polygonInside.Points[0].X;
                            double y_p = polygonInside.Points[0].Y;
                            for (int i = 0; i < 4; i++)
                            {
                                points[i] = new Point(polygon.Points[i].X + addPoints[i].X, polygon.Points[i].Y + addPoints[i].Y);
                            }
                            if (x_p - points[0].X < outInDistancePxArray || y_p - points[0].Y < outInDistancePxArray)//1:88:1
                            {
                                return;
                            }
                        }
                        else
                        {
                            // For an inner bar, the inner width and height must stay at least
                            // minSideDistancePx, and the inner top-left corner must stay at least
                            // outInDistancePxArray inside the outer one.
                            double x_p = polygon.Points[0].X;
                            double y_p = polygon.Points[0].Y;
                            for (int i = 0; i < 4; i++)
                            {
                                points[i] = new Point(polygonInside.Points[i].X + addPoints[i].X, polygonInside.Points[i].Y + addPoints[i].Y);
                            }
                            if (points[1].X - points[0].X < minSideDistancePx || points[2].Y - points[1].Y < minSideDistancePx)
                            {
                                return;
                            }
                            if (points[0].X - x_p < outInDistancePxArray || points[0].Y - y_p < outInDistancePxArray)//1:88:1
                            {
                                return;
                            }
                        }
                        // Bar i is shifted by addPoints[i]; bar lengths are recomputed only by
                        // changeRect, on release or on zoom.
                        for (int i = 0; i < polygon.Points.Count; i++)
                        {
                            if (isoutX)
                            {
                                polygon.Points[i] = new Point(points[i].X, points[i].Y);
                                squareAreas[i].X = polygon.Points[i].X;
                                squareAreas[i].Y = polygon.Points[i].Y;
                                rectangleAreas[i].X = rectangleAreas[i].X + addPoints[i].X;
                                rectangleAreas[i].Y = rectangleAreas[i].Y + addPoints[i].Y;
                            }
                            else
                            {
                                polygonInside.Points[i] = new Point(points[i].X, points[i].Y);
                                squareAreasInside[i].X = polygonInside.Points[i].X;
                                squareAreasInside[i].Y = polygonInside.Points[i].Y;
                                rectangleAreaInside[i].X = rectangleAreaInside[i].X + addPoints[i].X;
                                rectangleAreaInside[i].Y = rectangleAreaInside[i].Y + addPoints[i].Y;
                            }
                        }
                        for (int i = 0; i < polygonAll.Points.Count; i++)
                        {
                            if (i < 4)
                            {
                                polygonAll.Points[i] = polygon.Points[i];
                            }
                            else if (i == 4)
                            {
                                polygonAll.Points[i] = polygon.Points[0];
                            }
                            else if (i == 9)
                            {
                                polygonAll.Points[i] = polygonInside.Points[0];
                            }
                            else
                            {
                                polygonAll.Points[i] = polygonInside.Points[i - 5];
                            }
                        }
                        // The rotate handle and the arrows are then placed as they are after a
                        // corner drag.
                        Rect rect = new Rect(new Point(polygon.Points[0].X, polygon.Points[0].Y), new Point(polygon.Points[2].X, polygon.Points[2].Y));
                        angle.X = rect.X + rect.Width / 2;
                        angle.Y = rect.Y - angle.Height / 2;
                        this.changeArrowPosition();
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // Whole-control drag: the pointer is read in parent canvas coordinates and
                    // rotated back into the control's unrotated frame, so offsets are measured
                    // along the control's own axes.
                    double newWidth = 0;  //更改后的计算宽度和
                    double newHeight = 0;
                    double newTAngle = 0;
                    double newLeft = 0;
                    double newTop = 0;
                    double newOldWidth = 0;
                    double newOldHeight = 0;
                    Point newCurrentPoint = e.GetPosition(parent);
                    Point ControlPoint = new Point((double)this.GetValue(Canvas.LeftProperty), (double)this.GetValue(Canvas.TopProperty));
                    double mouseAngle = Math.Sin(tlt.Angle * Math.PI / 180);
                    double mouseAngle2 = Math.Cos(tlt.Angle * Math.PI / 180);
                    hu.Angle = tlt.Angle;
                    hu.CenterX = ControlPoint.X + this.Width / 2;
                    hu.CenterY = ControlPoint.Y + this.Height / 2;
                    newCurrentPoint = hu.Inverse.Transform(newCurrentPoint);
                    newOldWidth = this.Width;
                    newOldHeight = this.Height;
                    newTAngle = tlt.Angle;
                    hu2.Angle = tlt.Angle;
                    hu2.CenterX = 0;
                    hu2.CenterY = 0;
                    // Reset on every event, so only this event's offset is applied.
                    theTemp1 = 0;
                    theTemp2 = 0;
                    // Move: the offset of the unrotated pointer from the grab point is rotated
                    // back into canvas axes by hu2.
                    if (curType == "coverHollowControl")
                    {
                        newLeft = newCurrentPoint.X - ControlPoint.X - CurPoint.X;
                        newTop = newCurrentPoint.Y - ControlPoint.Y - CurPoint.Y;
                        if (Math.Abs(newLeft) > MinMoveDistance || Math.Abs(newTop) > MinMoveDistance)//前后位置有变化，且大于移动最小值0.5个像素
                        {
                            CPoint = hu2.Transform(new Point(newLeft, newTop));
                            theTemp1 += CPoint.X;
                            theTemp2 += CPoint.Y;
                            IsParamChanged = true;
                        }
                    }
                    else if (curType == "angle")
                    {

                        // Rotate: CPoint is the control centre on the canvas; point is the angle
                        // handle's centre, computed in the unrotated frame and then rotated
                        // forward by hu.
                        CPoint = new Point(ControlPoint.X + this.Width / 2, ControlPoint.Y + this.Height / 2);
                        Point point = new Point(newCurrentPoint.X - curControl.CurPoint.X + angleWidth / 2, newCurrentPoint.Y - curControl.CurPoint.Y + angleHeight / 2);
                        point = hu.Transform(point);
                        double angle = Math.Atan2(point.Y - CPoint.Y, point.X - CPoint.X);
                        // Adding 90 makes a handle straight above the centre 0 degrees: atan2 of
                        // (0, -1) is -90, which gives 0, and a handle to the right gives 90. The
                        // result is then folded into the range -180 to 180.
                        newTAngle = angle * 180 / Math.PI + 90f;
                        if (newTAngle > 180)
                        {
                            newTAngle -= 360;
                        }
                        if (newTAngle < -180)
                        {
                            newTAngle += 360;
                        }
                        IsParamChanged = true;

                    }
                    // The size does not change in this branch, so newLeft is Left plus half of
                    // theTemp1. Example: an offset of 10 moves the control 5 to the right on this
                    // event, and the next event measures whatever offset remains.
                    newLeft = ControlPoint.X + (this.Width + theTemp1 - newOldWidth) / 2;
                    newTop = ControlPoint.Y + (this.Height + theTemp2 - newOldHeight) / 2;
                    // Width and Height are only restored if something changed them, and Left, Top
                    // and the angle are written only when they differ.
                    if (newOldWidth != this.Width)
                        this.Width = newOldWidth;
                    if (newOldHeight != this.Height)
                        this.Height = newOldHeight;
                    if (newTAngle != tlt.Angle)
                        tlt.Angle = newTAngle;
                    if (newLeft != (double)this.GetValue(Canvas.LeftProperty))
                        SetValue(Canvas.LeftProperty, newLeft);
                    if (newTop != (double)this.GetValue(Canvas.TopProperty))
                        SetValue(Canvas.TopProperty, newTop);
                    // The rotation centre stays at the middle of the control.
                    tlt.CenterY = this.Height / 2;
                    tlt.CenterX = this.Width / 2;
                }
            }
        }
        /// <summary>
        /// Handle size from the "dwidth" resource, looked up on first use and then cached.
        /// FindResource throws when the key is missing, and a stored value of 0 is looked up again
        /// on every access.
        /// </summary>
        public double recWidth
        {
            get
            {
                if (_recWidth == 0)
                {
                    _recWidth = (double)FindResource("dwidth");
                }
                return _recWidth;
            }
        }


        private double _recWidth = 0;
        private double _angleWidth = 0;
        private double _angleHeight = 0;
        private double _arrowWidth = 0;

        /// <summary>
        /// The same lazy lookup for the rotate handle's width; angleHeight and arrowWidth below
        /// follow the same pattern.
        /// </summary>
        public double angleWidth
        {
            get
            {
                if (_angleWidth == 0)
                {
                    _angleWidth = (double)FindResource("angleWidth");
                }
                return _angleWidth;
            }
        }

        public double angleHeight
        {
            get
            {
                if (_angleHeight == 0)
                {
                    _angleHeight = (double)FindResource("angleHeight");
                }
                return _angleHeight;
            }
        }
        public double arrowWidth
        {
            get
            {
                if (_arrowWidth == 0)
                {
                    _arrowWidth = (double)FindResource("arrowHalfWidth");
                }
                return _arrowWidth;
            }
        }


        /// <summary>
        /// 获取设置中心点角度
        /// </summary>
        public double Angle
        {
            // Reads and writes tlt directly, without touching TAngle.
            get { return tlt.Angle; }
            set
            {
                // Values outside -180 to 180 are ignored; the centre is reset before the angle so
                // the rotation is about the current middle.
                if (value >= -180 && value <= 180)
                {
                    tlt.CenterX = Width / 2;
                    tlt.CenterY = Height / 2;
                    tlt.Angle = value;
                }
            }
        }

        /// <summary>
        /// 获取设置中心原点
        /// </summary>
        public Point OriginPoint
        {
            // Unlike TOriginPoint, this is the control's plain Canvas.Left and Canvas.Top, with no
            // handle offset.
            get { return new Point((double)GetValue(Canvas.LeftProperty), (double)GetValue(Canvas.TopProperty)); }
            set
            {
                SetValue(Canvas.LeftProperty, value.X);
                SetValue(Canvas.TopProperty, value.Y);
            }
        }

        /// <summary>
        /// Bounding box of the eight points in view pixels, filled by PointsDataDraw and
        /// PointsDataDrawE; the minimums start at MaxValue and the maximums at 0.
        /// </summary>
        private double min_x = double.MaxValue;
        private double max_x = 0;
        private double min_y = double.MaxValue;
        private double max_y = 0;

        /// <summary>
        /// Lays out existing shapes from list without creating anything. The bounding box becomes
        /// the control's position and size, and every polygon point, handle and polygonAll slot is
        /// written relative to its top-left. The collections must already hold four outer and four
        /// inner entries, as PointsDataDraw leaves them.
        /// </summary>
        private void PointsDataDrawE(System.Collections.IList list, bool IsChangeStructure)
        {
            this.tlt.Angle = 0; //把角度偏移回原位  

            min_x = double.MaxValue;
            max_x = 0;
            min_y = double.MaxValue;
            max_y = 0;
            foreach (PolygonPoint item in list)
            {
                // Points are shifted by half a pixel to pixel centres, then scaled to view pixels.
                // The bounds are reset above, so each call starts from this list alone.
                if (min_x > (item.x + 0.5) * owner.Radio) min_x = (item.x + 0.5) * owner.Radio;
                if (max_x < (item.x + 0.5) * owner.Radio) max_x = (item.x + 0.5) * owner.Radio;
                if (min_y > (item.y + 0.5) * owner.Radio) min_y = (item.y + 0.5) * owner.Radio;
                if (max_y < (item.y + 0.5) * owner.Radio) max_y = (item.y + 0.5) * owner.Radio;
            }
            // The control's Canvas position becomes the box's top-left corner.
            OriginPoint =new Point( min_x,min_y);
            for (int i = 0; i < list.Count; i++)
            {
                PolygonPoint item = (PolygonPoint)list[i];
                // Entries 4 to 7 fill the inner ring; entry i goes to polygonAll slot i+1, and
                // entry 7 also closes the inner loop at slot 9.
                if (i > 3)
                {
                    squareAreasInside[i - 4].X = (item.X + 0.5) * owner.Radio - OriginPoint.X;
                    squareAreasInside[i - 4].Y = (item.Y + 0.5) * owner.Radio - OriginPoint.Y;
                    Point out_point = new Point
                    {
                        X = ((item.x + 0.5) * owner.Radio - min_x),
                        Y = ((item.y + 0.5) * owner.Radio - min_y)
                    };
                    polygonInside.Points[i - 4] = out_point;
                    polygonAll.Points[i + 1] = out_point;
                    if (i == 7)
                        polygonAll.Points[i + 2] = polygonInside.Points[0];
                    // When IsChangeStructure is set, each handle records its position as a
                    // fraction of the box. Example: a box width of 100 and a point X of 25 give an
                    // OldRateX of 0.25.
                    if (IsChangeStructure)
                    {
                        squareAreasInside[i - 4].OldRateX = (out_point.X) / (max_x - min_x);
                        squareAreasInside[i - 4].OldRateY = (out_point.Y) / (max_y - min_y);
                    }
                }
                else
                {
                    // Entries 0 to 3 are the outer ring and use the same slot number in
                    // polygonAll; entry 3 also writes the closing copy at slot 4.
                    squareAreas[i].X = (item.X + 0.5) * owner.Radio - OriginPoint.X;
                    squareAreas[i].Y = (item.Y + 0.5) * owner.Radio - OriginPoint.Y;
                    Point inside_point = new Point
                    {
                        X = ((item.x + 0.5) * owner.Radio - min_x),
                        Y = ((item.y + 0.5) * owner.Radio - min_y)
                    };
                    polygon.Points[i] = inside_point;
                    polygonAll.Points[i] = inside_point;
                    if (i == 3)
                        polygonAll.Points[i + 1] = polygon.Points[0];
                    if (IsChangeStructure)
                    {
                        squareAreas[i].OldRateX = (inside_point.X) / (max_x - min_x);
                        squareAreas[i].OldRateY = (inside_point.Y) / (max_y - min_y);
                    }
                }
            }
            // The bars and arrows depend on the handle positions just written.
            this.changeRect();
            this.changeArrowPosition();
            // The rect from corners 0 and 3 gives the left edge; the rotate handle goes half the
            // width across from it, above the top.
            Point point0 = new Point(polygon.Points[0].X, polygon.Points[0].Y);
            Point point1 = new Point(polygon.Points[3].X, polygon.Points[3].Y);
            Rect rect = new Rect(point0, point1);
            this.Width = max_x - min_x;
            this.Height = max_y - min_y;
            angle.X = rect.X + this.Width / 2;
            angle.Y = rect.Y - angle.Height / 2;
            angle.Container = this;   //有加载的顺序问题，，，，原本是3个属性里面赋值，，

            tlt.CenterY = this.Height / 2;
            tlt.CenterX = this.Width / 2;
        }

        /// <summary>
        /// The points, handles, side bars and combined polygon are cleared before they are
        /// rebuilt, so the Add calls in PointsDataDraw start from empty lists.
        /// </summary>
        private void PointsDataDrawT(System.Collections.IList list)
        {
            this.tlt.Angle = 0; //把角度偏移回原位   
            polygon.Points.Clear();
            foreach (SquareArea item in squareAreas)
            {
                // Each old handle and bar is taken off WorkView before its list is cleared, so a
                // rebuild does not leave old ones on screen.
                WorkView.Children.Remove(item);
            }
            squareAreas.Clear();
            polygonInside.Points.Clear();
            foreach (SquareArea item in squareAreasInside)
            {
                WorkView.Children.Remove(item);
            }
            squareAreasInside.Clear();
            foreach (RectangleArea item in rectangleAreas)
            {
                WorkView.Children.Remove(item);
            }
            rectangleAreas.Clear();
            foreach (RectangleArea item in rectangleAreaInside)
            {
                WorkView.Children.Remove(item);
            }
            rectangleAreaInside.Clear();
            polygonAll.Points.Clear();
            PointsDataDraw(list);
        }

        /// <summary>
        /// Creates one corner handle and one side bar per point and adds each point to its ring and
        /// to polygonAll in order. It then calls PointsDataDrawE to lay them out and record the
        /// ratios. It does nothing while owner is null.
        /// </summary>
        private void PointsDataDraw(System.Collections.IList list)
        {
            if (owner == null)
                return;
            min_x = double.MaxValue;
            max_x = 0;
            min_y = double.MaxValue;
            max_y = 0;
            foreach (PolygonPoint item in list)
            {
                if (min_x > (item.x + 0.5) * owner.Radio) min_x = (item.x + 0.5) * owner.Radio;
                if (max_x < (item.x + 0.5) * owner.Radio) max_x = (item.x + 0.5) * owner.Radio;
                if (min_y > (item.y + 0.5) * owner.Radio) min_y = (item.y + 0.5) * owner.Radio;
                if (max_y < (item.y + 0.5) * owner.Radio) max_y = (item.y + 0.5) * owner.Radio;
            }
            foreach (PolygonPoint item in list)
            {
                // The slot comes from list.IndexOf, which returns the first matching entry; the
                // first four entries form the outer ring.
                if (list.IndexOf(item) < 4)
                {
                    Point out_point = new Point
                    {
                        X = ((item.x + 0.5) * owner.Radio - min_x),
                        Y = ((item.y + 0.5) * owner.Radio - min_y)
                    };
                    polygon.Points.Add(out_point);
                    polygonAll.Points.Add(out_point);
                    if (list.IndexOf(item) == 3)//第4个顶点的时候需要在多加一个点帮助闭合
                    {
                        polygonAll.Points.Add(polygon.Points[0]);
                    }
                    SquareArea square = new SquareArea
                    {
                        Width = recWidth,
                        Height = recWidth,
                        Opacity = 0,
                    };
                    // The handle's TX and TY are bound two-way to the X and Y of the point, which
                    // is its DataContext.
                    square.SetBinding(SquareArea.TXProperty, new Binding("X") { Mode = BindingMode.TwoWay });
                    square.SetBinding(SquareArea.TYProperty, new Binding("Y") { Mode = BindingMode.TwoWay });
                    square.Container = this;
                    square.DataContext = item;
                    // Index is the corner number 0 to 3, and the name "out_1" to "out_4" is what
                    // Child_MouseMove reads to choose a cursor.
                    square.Index = polygon.Points.Count - 1;
                    square.Name = "out_" + polygon.Points.Count;
                    square.Tag = null;
                    square.OldRateX = (out_point.X) / (max_x - min_x);
                    square.OldRateY = (out_point.Y) / (max_y - min_y);
                    // Each handle follows the owner's zoom changes, and SetScaleUI applies the
                    // current zoom right away.
                    owner.OnScaleChange += square.OnScaleChange;
                    if (owner != null)
                    {
                        square.SetScaleUI(owner.ScaleTransform.ScaleX * owner.viewScal);
                    }
                    else
                    {
                        square.SetScaleUI(owner.ScaleTransform.ScaleX);
                    }
                    square.MouseMove += Child_MouseMove;
                    WorkView.Children.Add(square);
                    squareAreas.Add(square);

                    // The side bar created with each corner starts at handle size; its Index ties
                    // it to the side that begins at that corner, and changeRect sizes it later.
                    RectangleArea rectangleArea = new RectangleArea
                    {
                        Width = recWidth,
                        Height = recWidth,
                        Opacity = 0,
                        Container = this,
                        Name = "outrect_" + polygon.Points.Count,
                        Tag = null,
                        Index = polygon.Points.Count - 1
                    };
                    owner.OnScaleChange += rectangleArea.OnScaleChange;
                    rectangleArea.MouseMove += Child_MouseMove;
                    WorkView.Children.Add(rectangleArea);
                    rectangleAreas.Add(rectangleArea);


                }
                else
                {
                    Point out_point = new Point
                    {
                        X = ((item.x + 0.5) * owner.Radio - min_x),
                        Y = ((item.y + 0.5) * owner.Radio - min_y)
                    };
                    // Entries from the fifth onward form the inner ring, with handles named "in_1"
                    // to "in_4" and bars named "inrect_1" to "inrect_4".
                    polygonInside.Points.Add(out_point);
                    polygonAll.Points.Add(out_point);
                    if (list.IndexOf(item) == 7)//第4个顶点的时候需要在多加一个点帮助闭合
                    {
                        polygonAll.Points.Add(polygonInside.Points[0]);
                    }
                    SquareArea square = new SquareArea
                    {
                        Width = recWidth,
                        Height = recWidth,
                        Opacity = 0,
                    };
                    square.SetBinding(SquareArea.TXProperty, new Binding("X") { Mode = BindingMode.TwoWay });
                    square.SetBinding(SquareArea.TYProperty, new Binding("Y") { Mode = BindingMode.TwoWay });
                    square.Container = this;
                    square.DataContext = item;
                    square.Index = polygonInside.Points.Count - 1;
                    square.Name = "in_" + polygonInside.Points.Count;
                    square.Tag = null;
                    square.OldRateX = (out_point.X) / (max_x - min_x);
                    square.OldRateY = (out_point.Y) / (max_y - min_y);
                    owner.OnScaleChange += square.OnScaleChange;
                    if (owner != null)
                    {
                        square.SetScaleUI(owner.ScaleTransform.ScaleX * owner.viewScal);
                    }
                    else
                    {
                        square.SetScaleUI(owner.ScaleTransform.ScaleX);
                    }
                    square.MouseMove += Child_MouseMove;
                    WorkView.Children.Add(square);
                    squareAreasInside.Add(square);




                    RectangleArea rectangleArea = new RectangleArea
                    {
                        Width = recWidth,
                        Height = recWidth,
                        Opacity = 0,
                        Container = this,
                        Name = "inrect_" + polygonInside.Points.Count,
                        Tag = null,
                        Index = polygonInside.Points.Count - 1
                    };
                    owner.OnScaleChange += rectangleArea.OnScaleChange;
                    rectangleArea.MouseMove += Child_MouseMove;
                    WorkView.Children.Add(rectangleArea);
                    rectangleAreaInside.Add(rectangleArea);
                }
            }
            // The gap thresholds are given in image pixels and are converted here from their base
            // values to view pixels, so running this method again does not scale them twice.
            outInDistancePxArray = outInDistancePxBase * owner.Radio;
            minSideDistancePx = minSideDistancePxBase * owner.Radio;
            // Layout uses the bound PolygonPoints, which is the same collection as list when this
            // is reached from OnPolygonPointsChanged.
            PointsDataDrawE(PolygonPoints, true);
        }
        #region 子控件事件
        /// <summary>
        /// Gives a handle or bar a rotated double-arrow cursor when the pointer moves over it. The
        /// angle the cursor was built for is kept in Tag, so a new cursor is made only after the
        /// rotation has changed.
        /// </summary>
        private void Child_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is SquareArea)
            {
                SquareArea tempSquareArea = sender as SquareArea;
                string name = tempSquareArea.Name;
                if (tempSquareArea.Tag == null || (double)tempSquareArea.Tag != tlt.Angle)
                {
                    tempSquareArea.Tag = tlt.Angle;
                }
                else
                {
                    return;
                }
                Bitmap bitmap = null;
                // Corners 1 and 3 (top-left and bottom-right) get the arrow turned by the angle
                // plus 45, and corners 2 and 4 by the angle minus 45; the (int) cast truncates the
                // angle toward zero.
                switch (name)
                {
                    case "in_1":
                    case "out_1":
                        bitmap = GetRotateImage(GetBiArrowImage(), (int)Angle + 45);
                        break;
                    case "in_2":
                    case "out_2":
                        bitmap = GetRotateImage(GetBiArrowImage(), (int)Angle - 45);
                        break;
                    case "in_3":
                    case "out_3":
                        bitmap = GetRotateImage(GetBiArrowImage(), (int)Angle + 45);
                        break;
                    case "in_4":
                    case "out_4":
                        bitmap = GetRotateImage(GetBiArrowImage(), (int)Angle - 45);
                        break;
                    default:
                        break;
                }
                if (bitmap != null)
                {
                    // The previous cursor is disposed before the new one replaces it.
                    if (tempSquareArea.Cursor != null) tempSquareArea.Cursor.Dispose();
                    tempSquareArea.Cursor = BitmapCursor.CreateBmpCursor(bitmap);
                }
            }
            else if (sender is RectangleArea)
            {
                RectangleArea tempRectangleArea = sender as RectangleArea;
                string name = tempRectangleArea.Name;
                if (tempRectangleArea.Tag == null || (double)tempRectangleArea.Tag != tlt.Angle)
                {
                    tempRectangleArea.Tag = tlt.Angle;
                }
                else
                {
                    return;
                }
                Bitmap bitmap = null;
                // Horizontal bars (even index) turn the arrow by the angle plus 90, while vertical
                // bars use the angle itself.
                if (tempRectangleArea.Index % 2 == 0)
                {
                    bitmap = GetRotateImage(GetBiArrowImage(), (int)Angle + 90);
                }
                else
                {
                    bitmap = GetRotateImage(GetBiArrowImage(), (int)Angle);
                }
                if (bitmap != null)
                {
                    if (tempRectangleArea.Cursor != null) tempRectangleArea.Cursor.Dispose();
                    tempRectangleArea.Cursor = BitmapCursor.CreateBmpCursor(bitmap);
                }
            }
        }

        /// <summary>
        /// Loads the embedded arrow image once and keeps a copy. Copying into a new Bitmap lets the
        /// stream be disposed, since an image made by Image.FromStream needs its stream to stay
        /// open.
        /// </summary>
        public static Bitmap GetBiArrowImage()
        {
            if (image == null)
            {
                System.IO.Stream image_file = Assembly.GetExecutingAssembly().GetManifestResourceStream("VM.PcUI.Resources.鼠标双向箭头.png");
                using (System.Drawing.Image loaded = System.Drawing.Image.FromStream(image_file))
                {
                    image = new Bitmap(loaded);
                }
                image_file.Dispose();
            }
            return image;
        }

        #endregion
        #endregion

        #region Roi标准接口
        /// <summary>
        /// Subscribes the listed children and this control to the owner's zoom event; DeInit
        /// removes the same subscriptions, and calling Init twice subscribes twice.
        /// </summary>
        public void Init()
        {
            if (owner != null)
            {
                foreach (IArea item in childControlList)
                {
                    owner.OnScaleChange += item.OnScaleChange;
                }
                owner.OnScaleChange += OnScaleChange;
            }
        }

        public void DeInit()
        {
            if (owner != null)
            {
                foreach (IArea item in childControlList)
                {
                    owner.OnScaleChange -= item.OnScaleChange;
                }
                owner.OnScaleChange -= OnScaleChange;
            }
        }

        /// <summary>
        /// Tears down in this order: the zoom subscriptions, the parent canvas MouseMove hooked in
        /// Loaded, the outer handles' zoom subscriptions, and any open context menus.
        /// </summary>
        public void Dispose()
        {
            DeInit();
            if (parent != null)
            {
                parent.MouseMove -= zparent_MouseMove;
            }
            if (squareAreas != null && owner != null)
            {
                foreach (SquareArea item in squareAreas)
                {
                    owner.OnScaleChange -= item.OnScaleChange;
                }
            }

            if (polygon.ContextMenu != null)
            {
                polygon.ContextMenu.IsOpen = false;
            }

            if (polygonInside.ContextMenu != null)
            {
                polygonInside.ContextMenu.IsOpen = false;
            }
        }

        #endregion

        /// <summary>
        /// Keeps lines and arrows at a constant size on screen. sender must be the owner's
        /// ScaleTransform and Tag an optional extra factor. Example: a ScaleX of 2 and a Tag of 1.5
        /// give a stroke of 1/3.
        /// </summary>
        public void OnScaleChange(object sender, object Tag)
        {
            double scaleBitmap = 1;// 当图像进行缩放变换后，关于此进行调整
            if (Tag is double)
            {
                scaleBitmap = (double)Tag;
            }
            double change = 1 / ((sender as ScaleTransform).ScaleX * scaleBitmap);
            substitute.StrokeThickness = change;
            substituteInside.StrokeThickness = change;
            polygon.StrokeThickness = change;
            polygonInside.StrokeThickness = change;
            TarrowView0.StrokeThickness = change*2;
            // The arrow height is arrowWidth divided by the same zoom, and its width is twice the
            // height.
            TarrowView0.Height = arrowWidth / ((sender as ScaleTransform).ScaleX * scaleBitmap);
            TarrowView0.Width= TarrowView0.Height * 2;
            TarrowView1.StrokeThickness = change*2;
            TarrowView1.Height = arrowWidth / ((sender as ScaleTransform).ScaleX * scaleBitmap);
            TarrowView1.Width = TarrowView1.Height * 2;
          
            // scaleRect is stored before the bars and arrows are redone, since both use it.
            scaleRect = (sender as ScaleTransform).ScaleX * scaleBitmap;
            this.changeRect();
            this.changeArrowPosition();
        }
        #region 静态初始化方法
        /// <summary>
        /// Builds a default parameter for a new region centred in the image, or returns null when
        /// there is no view. The result holds the outer corners and then the inner corners, in
        /// image pixels.
        /// </summary>
        public static DorderixCoverHollowRoiParameter InitROI(DorderixImageView view)
        {
            if (view == null)
            {
                return null;
            }
            Owner = view;
            // Image size in view pixels, or 200 when the source size is not positive.
            double imageWidth = Owner.ImageSourceWidth > 0 ? Owner.ImageSourceWidth * Owner.Radio : 200; //200图像宽度不对时的补偿
            double imageHeight = Owner.ImageSourceHeight > 0 ? Owner.ImageSourceHeight * Owner.Radio : 200;

            double rectWidth = 150;
            // By default the region is a 150 view-pixel square with the inner ring 15 inside it;
            // when 5 * Radio exceeds 15, both grow with Radio. Example: Radio 4 gives 20 > 15, so
            // an inset of 24 and a side of 72.
            outInDistancePx = 15;
            if (outInDistancePx < 5 * Owner.Radio)
            {
                outInDistancePx = 6 * Owner.Radio;
                rectWidth = 18 * Owner.Radio;
            }

            // The square is centred in the image.
            Rect rect = new Rect { X = imageWidth / 2 - rectWidth / 2, Y = imageHeight / 2 - rectWidth / 2, Width = rectWidth, Height = rectWidth };
            PointCollection polygon1 = new PointCollection { new Point(rect.X, rect.Y), new Point(rect.X + rect.Width, rect.Y), new Point(rect.X + rect.Width, rect.Y + rect.Height), new Point(rect.X, rect.Y + rect.Height) };
            PointCollection polygon2 = new PointCollection();
            polygon2.Add(new Point(polygon1[0].X + outInDistancePx, polygon1[0].Y + outInDistancePx));
            polygon2.Add(new Point(polygon1[1].X - outInDistancePx, polygon1[1].Y + outInDistancePx));
            polygon2.Add(new Point(polygon1[2].X - outInDistancePx, polygon1[2].Y - outInDistancePx));
            polygon2.Add(new Point(polygon1[3].X + outInDistancePx, polygon1[3].Y - outInDistancePx));

            PointCollection polygon = polygon2;

            DorderixCoverHollowRoiParameter Param = new DorderixCoverHollowRoiParameter();
            // This inverts the layout's (p + 0.5) * Radio: view pixels become image pixels through
            // p / Radio - 0.5.
            foreach (var item in polygon1)
            {
                PolygonPoint polygonPoint = new PolygonPoint
                {
                    x = (float)(item.X / Owner.Radio - 0.5),
                    y = (float)(item.Y / Owner.Radio - 0.5)
                };
                Param.PolygonPoints.Add(polygonPoint);
            }
            foreach (var item in polygon)
            {
                PolygonPoint polygonPoint = new PolygonPoint
                {
                    x = (float)(item.X / Owner.Radio - 0.5),
                    y = (float)(item.Y / Owner.Radio - 0.5)
                };
                Param.PolygonPoints.Add(polygonPoint);
            }
            // Owner, draw mode and the drawing handlers are reset before the parameter is
            // returned.
            DoFinishSubstitute();
            return Param;
        }
        
        /// <summary>
        /// Preview polygons shared by all instances and drawn on the owner during rubber-band
        /// creation.
        /// </summary>
        public static Polygon substitute = new Polygon();
        public static Polygon substituteInside = new Polygon();
        /// <summary>
        /// Inset used by InitROI, which reassigns it on every call.
        /// </summary>
        private static double outInDistancePx =15;
        /// <summary>
        /// Starts rubber-band drawing of a new region: hooks zoom, move and release handlers on the
        /// view, sets the strokes to one screen pixel and adds both preview polygons.
        /// </summary>
        public static void InitSubstitute(DorderixImageView view, Point mouseDownPoint)
        {
            Owner = view;
            Owner.OnScaleChange += OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseMoveChange += OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_MouseUpChange += OnDrawROISubstitute_MouseUp;
            substitute.Stroke = SubstituteBrush;
            substitute.StrokeThickness = 1 / (Owner.ScaleTransform.ScaleX * Owner.ViewScale);
            substitute.Opacity = 1;
            substituteInside.Stroke = SubstituteBrush;
            substituteInside.StrokeThickness = 1 / (Owner.ScaleTransform.ScaleX * Owner.ViewScale);
            substituteInside.Opacity = 1;
            // IsMoved tells the release handler whether anything was drawn.
            IsMoved = false;

            Owner.AddROIChild(substitute);
            Owner.AddROIChild(substituteInside);

            MouseDownPoint = mouseDownPoint;
        }

        /// <summary>
        /// Redraws the preview from the press point to the pointer; it stops when there is no owner
        /// or no image.
        /// </summary>
        public static void OnDrawROISubstitute_MouseMove(object sender, MouseEventArgs e)
        {
            if (Owner == null)
                return;
            if (Owner.SourceImage.Source == null)
                return;
            if (!IsMoved)
                IsMoved = true;
            var mouseMovePosition = e.GetPosition(Owner.SourceImage);
            // The pointer is clamped to the image area.
            if (mouseMovePosition.X < 0)
                mouseMovePosition.X = 0;
            if (mouseMovePosition.Y < 0)
                mouseMovePosition.Y = 0;
            if (mouseMovePosition.X > Owner.SourceImage.Width)
                mouseMovePosition.X = Owner.SourceImage.Width;
            if (mouseMovePosition.Y > Owner.SourceImage.ActualHeight)
                mouseMovePosition.Y = Owner.SourceImage.ActualHeight;
            double x, y;

            // The top-left is the smaller of the two points on each axis, so dragging in any
            // direction gives a positive width and height.
            if (mouseMovePosition.X < MouseDownPoint.X)
            {
                x = mouseMovePosition.X;
            }
            else
            {
                x = MouseDownPoint.X;
            }
            if (mouseMovePosition.Y < MouseDownPoint.Y)
            {
                y = mouseMovePosition.Y;
            }
            else
            {
                y = MouseDownPoint.Y;
            }
            var tempRect = new Rect
            {
                X = x,
                Y = y,
                Width = Math.Abs(mouseMovePosition.X - MouseDownPoint.X),
                Height = Math.Abs(mouseMovePosition.Y - MouseDownPoint.Y)
            };
            substitute.Points = new PointCollection { new Point(tempRect.X, tempRect.Y), new Point(tempRect.X + tempRect.Width, tempRect.Y), new Point(tempRect.X + tempRect.Width, tempRect.Y + tempRect.Height), new Point(tempRect.X, tempRect.Y + tempRect.Height) };
            // The inner ring is a fixed 15 view pixels inside the outer one. Example: a press at
            // (10,10) and the pointer at (60,40) give outer corners from (10,10) to (60,40) and
            // inner corners from (25,25) to (45,25); with a height of 30 the inner ring is flat.
            substituteInside.Points = new PointCollection() { 
                new Point( substitute.Points[0].X + 15,substitute.Points[0].Y + 15), 
                new Point( substitute.Points[1].X - 15,substitute.Points[1].Y + 15), 
                new Point( substitute.Points[2].X - 15,substitute.Points[2].Y - 15), 
                new Point( substitute.Points[3].X + 15,substitute.Points[3].Y - 15)
            };
        }

        /// <summary>
        /// Finishes drawing on a button release; other mouse events are ignored.
        /// </summary>
        public static void OnDrawROISubstitute_MouseUp(object sender, MouseEventArgs e)
        {
            if (Owner == null)
                return;
            if (e is MouseButtonEventArgs)
            {
                // A click without movement just cancels the preview.
                if (!IsMoved)
                {
                    DoFinishSubstitute();
                    return;
                }
                // The eight preview points are turned into image pixels, outer first, and the new
                // parameter is added to the owner's RoiList before the preview is removed.
                DorderixCoverHollowRoiParameter Param = new DorderixCoverHollowRoiParameter();
                foreach (var item in substitute.Points)
                {
                    PolygonPoint polygonPoint = new PolygonPoint
                    {
                        x = (float)(item.X / Owner.Radio - 0.5),
                        y = (float)(item.Y / Owner.Radio - 0.5)
                    };
                    Param.PolygonPoints.Add(polygonPoint);
                }
                foreach (var item in substituteInside.Points)
                {
                    PolygonPoint polygonPoint = new PolygonPoint
                    {
                        x = (float)(item.X / Owner.Radio - 0.5),
                        y = (float)(item.Y / Owner.Radio - 0.5)
                    };
                    Param.PolygonPoints.Add(polygonPoint);
                }
                Owner.RoiList.Add(Param);
                DoFinishSubstitute();
            }
        }

        /// <summary>
        /// Ends drawing: leaves draw mode, removes the previews, releases SourceImage capture and
        /// unhooks the three handlers. Owner is cleared last because each earlier step goes through
        /// it.
        /// </summary>
        public static void DoFinishSubstitute()
        {
            if (Owner == null)
                return;
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.RemoveROIChild(substituteInside);
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnScaleChange -= OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseMoveChange -= OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_MouseUpChange -= OnDrawROISubstitute_MouseUp;
            Owner = null;
        }

        /// <summary>
        /// Keeps the preview strokes one screen pixel wide while zooming; sender must be a
        /// ScaleTransform.
        /// </summary>
        public static void OnScaleChangeSubstitute(object sender, object e)
        {
            substitute.StrokeThickness = 1 / (sender as ScaleTransform).ScaleX;
            substituteInside.StrokeThickness = 1 / (sender as ScaleTransform).ScaleX;
        }


        #endregion
        /// <summary>
        /// Signature of OnTheSizeChange; Param is the control's DataContext.
        /// </summary>
        public delegate void SizeChange(object Param);
    }
}
