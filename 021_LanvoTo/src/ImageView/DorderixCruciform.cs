/*
 * Implements a cross-shaped region-of-interest control made of an outer 12-vertex outline and an
 * inset inner one, kept as 24 points in image coordinates (outer 0–11, then inner 12–23). The
 * static members run the draw-by-dragging workflow: InitSubstitute hooks the view's events, the
 * mouse-move handler fits a preview cross into the drag rectangle, and mouse-up converts it, adds
 * it to the view's RoiList when the mouse moved and calls DoFinishSubstitute to unhook everything.
 * Setting PolygonPoints rebuilds vertex and edge handles. Dragging is handled in
 * zparent_MouseMove, and mouse-up writes the points back and fires OnTheSizeChange.
 */
using Apps.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// DorderixCruciform.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixCruciform : DorderixROIBase, RectangleRoi, IDisposable
    {
        /// <summary>
        /// Sets the container of each entry in childControlList to this control, then places it at
        /// canvas position (10, 10) until points or TOriginPoint move it; OriginPoint reads these
        /// same attached values.
        /// </summary>
        public DorderixCruciform()
        {
            InitializeComponent();
            foreach (IArea c in childControlList)
            {
                c.Container = this;
            }
            this.SetValue(Canvas.LeftProperty, 10d);
            this.SetValue(Canvas.TopProperty, 10d);
        }

        /// <summary>
        /// Undoes several subscriptions and closes menus. DeInit removes the scale handlers, the
        /// parent canvas loses the MouseMove handler added on load, each outer vertex handle is
        /// unsubscribed from the owner's scale event, and any open context menu on either outline
        /// is closed. The null checks let this run on a control that never loaded or never received
        /// an owner.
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
                foreach (SquareArea it in squareAreas)
                {
                    owner.OnScaleChange -= it.OnScaleChange;
                }
            }
            if (this.polygon.ContextMenu != null)
            {
                this.polygon.ContextMenu.IsOpen = false;
            }
            if (this.polygonInside.ContextMenu != null)
            {
                this.polygonInside.ContextMenu.IsOpen = false;
            }
        }


        #region  增补
        /// <summary>
        /// View the static drawing workflow is attached to. Being static, one draw is active at a
        /// time across every instance; InitSubstitute and InitROI set it, DoFinishSubstitute clears
        /// it, and the static handlers return early while it is null.
        /// </summary>
        public static DorderixImageView Owner { get; set; }
        /// <summary>
        /// Preview outlines shown while a new cross is dragged out. They are static and reused
        /// between draws, so their Points keep the last preview until the next mouse move replaces
        /// them.
        /// </summary>
        public static Polygon substitute = new Polygon();
        public static Polygon substituteInside = new Polygon();
        /// <summary>
        /// Anchor corner of the drag rectangle, stored by InitSubstitute and compared against each
        /// mouse position in OnDrawROISubstitute_MouseMove.
        /// </summary>
        private static Point MouseDownPoint { get; set; }
        /// <summary>
        /// Set on the first mouse move after InitSubstitute; OnDrawROISubstitute_MouseUp adds a
        /// parameter to RoiList only when it is true, so a click without movement ends drawing
        /// without creating an ROI.
        /// </summary>
        private static bool IsMoved { get; set; }

        /// <summary>
        /// Inset in display units between the outer and inner outline of the default cross built by
        /// InitROI, which resets it to 15 on each call and may enlarge it for large Radio values.
        /// </summary>
        private static double outInDistancePx = 15;
        /// <summary>
        /// Side length of a vertex or edge handle, read once from the resource dictionary. Zero
        /// marks the cached field as not yet loaded, so FindResource runs on first access; the
        /// resource must exist and hold a double, or the lookup or the cast throws.
        /// </summary>
        public double recWidth
        {
            get
            {
                if (_recWidth == 0)
                    _recWidth = (double)FindResource("dwidth");
                return _recWidth;
            }
        }
        /// <summary>
        /// Width of the rotation handle, read lazily from resources with the same
        /// zero-means-unloaded cache; zparent_MouseMove adds half of it to find the handle's
        /// centre.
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
        /// <summary>
        /// Height of the rotation handle, cached the same way and used with angleWidth to locate
        /// the handle centre during a rotate drag.
        /// </summary>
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
        /// <summary>
        /// Base arrow size from resources; OnScaleChange divides it by the current zoom so the two
        /// side arrows keep a constant on-screen size.
        /// </summary>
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
        /// Starts the drag-to-draw session on a view. It subscribes the static scale, mouse-move
        /// and mouse-up handlers, styles and adds both preview polygons, and stores the anchor. It
        /// must be balanced by DoFinishSubstitute, which removes these subscriptions; each call
        /// without it adds one more subscription of each handler.
        /// </summary>
        public static void InitSubstitute(DorderixImageView view, Point mouseDownPoint)
        {
            Owner = view;
            Owner.OnScaleChange += OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseMoveChange += OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_MouseUpChange += OnDrawROISubstitute_MouseUp;
            substitute.Stroke = DorderixROIBase.SubstituteBrush;
            // Thickness is the reciprocal of the total zoom so the preview line stays one screen
            // pixel wide; with ScaleX 2 and ViewScale 0.5 the product is 1 and the thickness 1,
            // with ScaleX 4 and ViewScale 1 it is 0.25.
            substitute.StrokeThickness = 1 / (Owner.ScaleTransform.ScaleX * Owner.ViewScale);
            substitute.Opacity = 1;
            substituteInside.Stroke = DorderixROIBase.SubstituteBrush;
            substituteInside.StrokeThickness = 1 / (Owner.ScaleTransform.ScaleX * Owner.ViewScale);
            substituteInside.Opacity = 1;
            // IsMoved is cleared so a new draw creates an ROI only after at least one mouse move.
            IsMoved = false;
            Owner.AddROIChild(substitute);
            Owner.AddROIChild(substituteInside);
            MouseDownPoint = mouseDownPoint;
        }

        /// <summary>
        /// Builds a default cross centred on the image and returns it as a 24-point parameter
        /// without adding it to any list; a null view gives null. The geometry is first worked out
        /// in display units (image units times Radio) and then converted back to image coordinates.
        /// </summary>
        public static DorderixCruciformRoiParameter InitROI(DorderixImageView view)
        {
            if (view == null)
            {
                return null;
            }
            Owner = view;
            // 制作轮廓点
            double width = Owner.ImageSourceWidth > 0 ? Owner.ImageSourceWidth * Owner.Radio : 200;
            // Together with width above, this falls back to 200 display units when the view has no
            // image size yet.
            double height = Owner.ImageSourceHeight > 0 ? Owner.ImageSourceHeight * Owner.Radio : 200;
            // The inset starts at 15 and the bounding square at 150; when Radio exceeds 3 (15 < 5
            // * Radio) both grow with Radio instead. With Radio 4 the inset becomes 24 and the
            // square 192; with Radio 1 they stay 15 and 150.
            outInDistancePx = 15 * 1;
            double lineWidth = 150;
            if (outInDistancePx < 5 * Owner.Radio)
            {
                outInDistancePx = 6 * Owner.Radio;
                lineWidth = 48 * Owner.Radio;
            }
            // Square centred on the image that bounds the cross; for a 1000 by 800 display area
            // and a 150 side it starts at (425, 325).
            Rect rect = new Rect();
            rect.X = width / 2 - lineWidth / 2;
            rect.Y = height / 2 - lineWidth / 2;
            rect.Width = lineWidth;
            rect.Height = lineWidth;
            // Outer outline: twelve vertices, clockwise on screen, starting at the left end of the
            // top arm's cap. Each arm is one third of the square wide, and the concave corners
            // where arms meet land at indices 2, 5, 8 and 11, the order inPointIndex, sideMove and
            // getAddDistance rely on. With the square at (425, 325) and side 150, vertex 0 is
            // (475, 325) and vertex 2 is (525, 375).
            PointCollection points = new PointCollection() {
                new Point(rect.X+rect.Width/3, rect.Y),
                new Point(rect.X+rect.Width/3*2, rect.Y),
                new Point(rect.X+rect.Width/3*2,rect.Y+rect.Height/3),
                new Point(rect.X+rect.Width,rect.Y+rect.Height/3),
                new Point(rect.X+rect.Width,rect.Y+rect.Height/3*2),
                new Point(rect.X+rect.Width/3*2,rect.Y+rect.Height/3*2),
                new Point(rect.X+rect.Width/3*2,rect.Y+rect.Height),
                new Point(rect.X+rect.Width/3,rect.Y+rect.Height),
                new Point(rect.X+rect.Width/3,rect.Y+rect.Height/3*2),
                new Point(rect.X,rect.Y+rect.Height/3*2),
                new Point(rect.X,rect.Y+rect.Height/3),
                new Point(rect.X+rect.Width/3,rect.Y+rect.Height/3)
            };
            // Inner outline: every outer vertex moves by outInDistancePx on both axes toward the
            // inside of the cross. The sign pair is chosen per vertex so convex and concave
            // corners both move inward. With inset 15, vertex 0 (475, 325) becomes (490, 340) and
            // concave vertex 2 (525, 375) becomes (510, 390).
            PointCollection pointsInside = new PointCollection() {
                new Point(points[0].X+outInDistancePx,points[0].Y+outInDistancePx),
                new Point(points[1].X-outInDistancePx,points[1].Y+outInDistancePx),
                new Point(points[2].X-outInDistancePx,points[2].Y+outInDistancePx),
                new Point(points[3].X-outInDistancePx,points[3].Y+outInDistancePx),
                new Point(points[4].X-outInDistancePx,points[4].Y-outInDistancePx),
                new Point(points[5].X-outInDistancePx,points[5].Y-outInDistancePx),
                new Point(points[6].X-outInDistancePx,points[6].Y-outInDistancePx),
                new Point(points[7].X+outInDistancePx,points[7].Y-outInDistancePx),
                new Point(points[8].X+outInDistancePx,points[8].Y-outInDistancePx),
                new Point(points[9].X+outInDistancePx,points[9].Y-outInDistancePx),
                new Point(points[10].X+outInDistancePx,points[10].Y+outInDistancePx),
                new Point(points[11].X+outInDistancePx,points[11].Y+outInDistancePx)
            };
            // Points are converted to image coordinates by dividing by Radio and subtracting 0.5;
            // PointsDataDraw and PointsDataDrawE undo this with (x + 0.5) * Radio. With Radio 1,
            // (475, 325) is stored as (474.5, 324.5). Outer points are added first, so indices 0
            // to 11 are the outer outline and 12 to 23 the inner one.
            DorderixCruciformRoiParameter params1 = new DorderixCruciformRoiParameter();
            foreach (Point p in points)
            {
                PolygonPoint pp = new PolygonPoint
                {
                    x = (float)(((p.X / Owner.Radio) - 0.5)),
                    y = (float)(((p.Y / Owner.Radio) - 0.5))
                };
                params1.PolygonPoints.Add(pp);
            }
            foreach (Point p in pointsInside)
            {
                PolygonPoint pp = new PolygonPoint
                {
                    x = (float)((p.X / Owner.Radio) - 0.5),
                    y = (float)((p.Y / Owner.Radio) - 0.5)
                };
                params1.PolygonPoints.Add(pp);
            }
            // Clears Owner and unhooks the static handlers, so no drawing session is left active
            // after a default ROI is created.
            DoFinishSubstitute();
            return params1;
        }

        /// <summary>
        /// Subscribes each child control and this control to the owner's scale event. Pair it with
        /// DeInit; calling it twice subscribes every handler twice.
        /// </summary>
        public void Init()
        {
            if (owner != null)
            {
                foreach (IArea iter in childControlList)
                {
                    owner.OnScaleChange += iter.OnScaleChange;
                }
                owner.OnScaleChange += OnScaleChange;
            }
        }

        /// <summary>
        /// Removes the subscriptions Init made; Dispose calls it first.
        /// </summary>
        public void DeInit()
        {
            if (owner != null)
            {
                foreach (IArea iter in childControlList)
                {
                    owner.OnScaleChange -= iter.OnScaleChange;
                }
                owner.OnScaleChange -= OnScaleChange;
            }
        }

        /// <summary>
        /// Adapts line widths and handle sizes to the zoom. The sender is taken as the view's
        /// ScaleTransform, and Tag, when it is a double, as an extra view scale; otherwise 1 is
        /// used. With ScaleX 2 and Tag 1.5 the total zoom is 3, so lines become 1/3 wide and the
        /// arrows arrowWidth/3 high and twice that wide.
        /// </summary>
        public void OnScaleChange(object sender, object Tag)
        {
            double curScalse = 1;
            if (Tag is double)
            {
                curScalse = (double)Tag;
            }
            double rwidth = 1 / ((sender as ScaleTransform).ScaleX * curScalse);
            // The static preview outlines are updated too, so their width follows whichever
            // instance handled the scale event last.
            substitute.StrokeThickness = rwidth;
            substituteInside.StrokeThickness = rwidth;
            polygon.StrokeThickness = rwidth;
            polygonInside.StrokeThickness = rwidth;
            // scaleRect keeps the total zoom for changeRect, which divides recWidth by it to size
            // the edge handles in local units.
            scaleRect = (sender as ScaleTransform).ScaleX * curScalse;
            TarrowView0.StrokeThickness = rwidth * 2;
            TarrowView0.Height = arrowWidth / ((sender as ScaleTransform).ScaleX * curScalse);
            TarrowView0.Width = TarrowView0.Height * 2;
            TarrowView1.StrokeThickness = rwidth * 2;
            TarrowView1.Height = arrowWidth / ((sender as ScaleTransform).ScaleX * curScalse);
            TarrowView1.Width = TarrowView1.Height * 2;
            // Edge handles and side arrows are laid out again because their sizes just changed.
            changeRect();
            changeArrowPosition();
        }

        /// <summary>
        /// Redraws the preview cross while the mouse moves during drawing. The mouse position is
        /// clamped to the image, the rectangle between it and MouseDownPoint is taken whatever the
        /// drag direction, and a cross with the same vertex layout as InitROI is fitted into it.
        /// Nothing happens while no view or image source is set.
        /// </summary>
        public static void OnDrawROISubstitute_MouseMove(object sender, MouseEventArgs e)
        {
            if (Owner == null) return;
            if (Owner.SourceImage.Source == null) return;
            if (!IsMoved) IsMoved = true;
            // The position is in SourceImage coordinates, the same frame MouseDownPoint was
            // captured in.
            var point = e.GetPosition(Owner.SourceImage);
            if (point.X < 0)
            {
                point.X = 0;
            }
            if (point.Y < 0)
            {
                point.Y = 0;
            }
            if (point.X > Owner.SourceImage.Width)
            {
                point.X = Owner.SourceImage.Width;
            }
            if (point.Y > Owner.SourceImage.ActualHeight)
            {
                point.Y = Owner.SourceImage.ActualHeight;
            }

            //实时画roi区域
            double left = 0, top = 0;
            // Left and top take the smaller coordinate so dragging up or left works. With the
            // anchor at (100, 100) and the mouse at (40, 160), the rectangle sits at (40, 100)
            // with width 60 and height 60.
            if (point.X < MouseDownPoint.X)
            {
                left = point.X;
            }
            else
            {
                left = MouseDownPoint.X;
            }
            if (point.Y < MouseDownPoint.Y)
            {
                top = point.Y;
            }
            else
            {
                top = MouseDownPoint.Y;
            }
            var curRect = new Rect { X = left, Y = top, Width = Math.Abs(point.X - MouseDownPoint.X), Height = Math.Abs(point.Y - MouseDownPoint.Y) };
            PointCollection points = new PointCollection() {
                new Point(curRect.X+curRect.Width/3, curRect.Y),
                new Point(curRect.X+curRect.Width/3*2, curRect.Y),
                new Point(curRect.X+curRect.Width/3*2,curRect.Y+curRect.Height/3),
                new Point(curRect.X+curRect.Width,curRect.Y+curRect.Height/3),
                new Point(curRect.X+curRect.Width,curRect.Y+curRect.Height/3*2),
                new Point(curRect.X+curRect.Width/3*2,curRect.Y+curRect.Height/3*2),
                new Point(curRect.X+curRect.Width/3*2,curRect.Y+curRect.Height),
                new Point(curRect.X+curRect.Width/3,curRect.Y+curRect.Height),
                new Point(curRect.X+curRect.Width/3,curRect.Y+curRect.Height/3*2),
                new Point(curRect.X,curRect.Y+curRect.Height/3*2),
                new Point(curRect.X,curRect.Y+curRect.Height/3),
                new Point(curRect.X+curRect.Width/3,curRect.Y+curRect.Height/3)
            };
            // The outer preview gets a whole new point collection on each move.
            substitute.Points = points;
            // The preview inner outline uses a fixed inset of 15 in image-element coordinates
            // rather than outInDistancePx, with the same per-vertex sign pairs as InitROI.
            substituteInside.Points = new PointCollection() {
                new Point(substitute.Points[0].X+15,substitute.Points[0].Y+ 15),
                new Point(substitute.Points[1].X-15,substitute.Points[1].Y+ 15),
                new Point(substitute.Points[2].X-15,substitute.Points[2].Y+ 15),
                new Point(substitute.Points[3].X-15,substitute.Points[3].Y+ 15),
                new Point(substitute.Points[4].X-15,substitute.Points[4].Y- 15),
                new Point(substitute.Points[5].X-15,substitute.Points[5].Y- 15),
                new Point(substitute.Points[6].X-15,substitute.Points[6].Y- 15),
                new Point(substitute.Points[7].X+15,substitute.Points[7].Y- 15),
                new Point(substitute.Points[8].X+15,substitute.Points[8].Y- 15),
                new Point(substitute.Points[9].X+15,substitute.Points[9].Y- 15),
                new Point(substitute.Points[10].X+15,substitute.Points[10].Y+ 15),
                new Point(substitute.Points[11].X+15,substitute.Points[11].Y+ 15)
            };
        }

        /// <summary>
        /// Ends a drawing session. Only a button event converts the preview; plain MouseEventArgs
        /// leave drawing active. Both preview outlines become 24 image-coordinate points through
        /// the same divide-by-Radio-minus-0.5 mapping as InitROI. The result joins RoiList only
        /// after movement, but DoFinishSubstitute runs on every button-up.
        /// </summary>
        public static void OnDrawROISubstitute_MouseUp(object sender, MouseEventArgs e)
        {
            if (Owner == null) return;
            if (e is MouseButtonEventArgs)
            {
                DorderixCruciformRoiParameter params1 = new DorderixCruciformRoiParameter();
                foreach (Point p in substitute.Points)
                {
                    PolygonPoint pp = new PolygonPoint();
                    pp.x = (float)((p.X / Owner.Radio) - 0.5);
                    pp.y = (float)((p.Y / Owner.Radio) - 0.5);
                    params1.PolygonPoints.Add(pp);
                }
                foreach (Point p in substituteInside.Points)
                {
                    PolygonPoint pp = new PolygonPoint();
                    pp.x = (float)((p.X / Owner.Radio) - 0.5);
                    pp.y = (float)((p.Y / Owner.Radio) - 0.5);
                    params1.PolygonPoints.Add(pp);
                }
                if (IsMoved) Owner.RoiList.Add(params1);
                DoFinishSubstitute();
            }
        }

        /// <summary>
        /// Shared teardown for InitSubstitute and InitROI. It leaves draw mode, removes both
        /// preview polygons, releases the image's mouse capture and unsubscribes the three static
        /// handlers. Owner is cleared last because the removals need it; a second call finds it
        /// null and does nothing.
        /// </summary>
        public static void DoFinishSubstitute()
        {
            if (Owner == null) return;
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
        /// Keeps the preview lines one screen pixel wide when the zoom changes, using only the
        /// transform's ScaleX.
        /// </summary>
        public static void OnScaleChangeSubstitute(object sender, object e)
        {
            substitute.StrokeThickness = 1 / (sender as ScaleTransform).ScaleX;
            substituteInside.StrokeThickness = 1 / (sender as ScaleTransform).ScaleX;
        }
        #endregion 增补


        #region 增补


        /// <summary>
        /// The ROI as 24 points in image coordinates, outer outline at 0–11 and inner at 12–23.
        /// Assigning a new collection triggers a full rebuild of the handles. Changing the items of
        /// the current collection does not, because dependency-property callbacks fire only when
        /// the property value itself changes; curciformControl_MouseUp relies on this when it
        /// refills the same collection.
        /// </summary>
        public ObservableCollection<PolygonPoint> PolygonPoints
        {
            get
            {
                return (ObservableCollection<PolygonPoint>)GetValue(PolygonPointsProperty);
            }
            set { SetValue(PolygonPointsProperty, value); }
        }



        // Using a DependencyProperty as the backing store for PolygonPoints.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PolygonPointsProperty =
            DependencyProperty.Register("PolygonPoints", typeof(ObservableCollection<PolygonPoint>), typeof(DorderixCruciform), new PropertyMetadata(null, OnPolygonPointsChanged));



        /// <summary>
        /// Rebuilds the polygons and every handle from the new value.
        /// </summary>
        private static void OnPolygonPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            (d as DorderixCruciform).PointsDataDrawT((d as DorderixCruciform).PolygonPoints);
        }

        /// <summary>
        /// Callback signature for OnTheSizeChange, which DoCallBack invokes with the control's
        /// DataContext after a drag that set IsParamChanged.
        /// </summary>
        public delegate void SizeChange(object Param);

        public SizeChange OnTheSizeChange;

        /// <summary>
        /// Bounding rectangle of the outer outline in control-local coordinates: left from vertex
        /// 10, top from vertex 0, right from vertex 4, bottom from vertex 6. It is static, so every
        /// instance writes the same field and it holds whichever cross was laid out or dragged
        /// last.
        /// </summary>
        public static Rect outRect;

        private const double _Min = 0.0001;

        List<Control> childControlList = new List<Control>();

        /// <summary>
        /// Name of the element that started the current drag; the body branch of zparent_MouseMove
        /// acts only for "curciformControl" (move) and "angle" (rotate).
        /// </summary>
        private string curType = "";
        /// <summary>
        /// Handle being dragged. Its runtime type picks the branch in zparent_MouseMove, and null
        /// or any other IArea falls through to the move/rotate branch. Mouse-up resets it to null.
        /// </summary>
        private IArea curControl = null;

        /// <summary>
        /// Offsets accumulated by the move branch of zparent_MouseMove, reset to zero on every
        /// mouse move before use.
        /// </summary>
        private double theTemp1 = 0;
        private double theTemp2 = 0;

        /// <summary>
        /// Vertex handles: squareAreas[i] follows polygon.Points[i] and squareAreasInside[i]
        /// follows polygonInside.Points[i]. Built from a 24-point list, both hold twelve entries
        /// whose indices match the vertex order.
        /// </summary>
        private List<SquareArea> squareAreas = new List<SquareArea>();
        private List<SquareArea> squareAreasInside = new List<SquareArea>();
        /// <summary>
        /// Edge handles: entry i covers the edge from vertex i to vertex i + 1 (11 wraps to 0) and
        /// is sized and centred by changeRect.
        /// </summary>
        private List<RectangleArea> rectangleAreas = new List<RectangleArea>();
        private List<RectangleArea> rectangleAreaInside = new List<RectangleArea>();
        /// <summary>
        /// Total zoom recorded by OnScaleChange; changeRect divides recWidth by it.
        /// </summary>
        private double scaleRect = 0;
        /// <summary>
        /// Size captured by Doth at the start of a drag.
        /// </summary>
        private double oldHeight = 0;
        private double oldWeight = 0;
        private double _recWidth = 0;
        private double _angleWidth = 0;
        private double _angleHeight = 0;
        private double _arrowWidth = 0;

        /// <summary>
        /// Smallest allowed gap between the outer and inner outline while editing; PointsDataDraw
        /// sets it to outInDistancePxBase times Radio, so with Radio 2 it is 10.
        /// </summary>
        private double outInDistancePxArray = 5;//支持的内外矩形点之间最距离
        /// <summary>
        /// Smallest allowed distance between opposite sides of a bar, so it cannot fold over;
        /// PointsDataDraw sets it to minSideDistancePxBase times Radio.
        /// </summary>
        private double minSideDistancePx = 1;//中央矩形四边之间的最小距离
        private readonly double outInDistancePxBase = 5;
        private readonly double minSideDistancePxBase = 1;


        /// <summary>
        /// Bounds of the current point list in display units, reset before each scan. min_x and
        /// min_y become the control's canvas origin and each vertex is stored relative to them, so
        /// the control's box starts at the cross's top-left.
        /// </summary>
        private double min_x = double.MaxValue;
        private double max_x = 0;
        private double min_y = double.MaxValue;
        private double max_y = 0;

        /// 
        /// 用于记录中心十字线中心点的数值
        /// 
        private Point CPoint = new Point(0, 0);
        /// <summary>
        /// hu rotates around the control centre in parent coordinates and is inverted to bring the
        /// mouse into the unrotated frame. hu2 rotates about the origin to turn a local offset back
        /// into parent axes. Both are reconfigured on every body-drag move.
        /// </summary>
        private RotateTransform hu = new RotateTransform();
        private RotateTransform hu2 = new RotateTransform();

        /// <summary>
        /// Concave corners of either outline, where two arms meet. getAddDistance returns offsets
        /// in this same order, so element k of its result belongs to vertex inPointIndex[k].
        /// </summary>
        int[] inPointIndex = new int[] { 2, 5, 8, 11 };
        /// <summary>
        /// For each edge index, the vertex pairs an edge-handle drag moves. The first half move by
        /// the drag delta and the second half by its negative, so opposite sides move apart or
        /// together symmetrically. Dragging edge 0 (the top cap) up by 10 moves vertices 0 and 1 up
        /// by 10 and vertices 6 and 7 (the bottom cap) down by 10. Edge 1 pairs the two right sides
        /// of the vertical bar against the two left sides, widening that bar.
        /// </summary>
        Dictionary<int, int[][]> sideMove = new Dictionary<int, int[][]>()
        {
            {0,new int[][]{new int[]{0,1},new int[]{6,7}}},
            {1,new int[][]{new int[]{1,2},new int[]{5,6},new int[]{7,8},new int[]{11,0}}},
            {2,new int[][]{new int[]{2,3},new int[]{10,11},new int[]{4,5},new int[]{8,9}}},
            {3,new int[][]{new int[]{3,4},new int[]{9,10}}},
            {4,new int[][]{new int[]{4,5},new int[]{8,9},new int[]{10,11},new int[]{2,3}}},
            {5,new int[][]{new int[]{5,6},new int[]{1,2},new int[]{7,8},new int[]{11,0}}},
            {6,new int[][]{new int[]{6,7},new int[]{0,1}}},
            {7,new int[][]{new int[]{7,8},new int[]{11,0},new int[]{1,2},new int[]{5,6}}},
            {8,new int[][]{new int[]{8,9},new int[]{4,5},new int[]{2,3},new int[]{10,11}}},
            {9,new int[][]{new int[]{9,10},new int[]{3,4}}},
            {10,new int[][]{new int[]{10,11},new int[]{2,3},new int[]{4,5},new int[]{8,9}}},
            {11,new int[][]{new int[]{11,0},new int[]{7,8},new int[]{1,2},new int[]{5,6}}},
        };

        /// <summary>
        /// 公用点列更新显示
        /// </summary>
        /// <param name="list"></param>
        private void PointsDataDrawE(IList list, bool IsChangeStructure)
        {
            // Repositions the existing polygons and handles from a point list without creating
            // anything. It resets the rotation to 0, moves the control's canvas origin to the
            // top-left of the points' bounds, stores each vertex relative to that origin and
            // resizes the control to the bounds. The list must hold 24 points and both handle
            // lists twelve entries.
            tlt.Angle = 0;
            min_x = double.MaxValue;
            max_x = 0;
            min_y = double.MaxValue;
            max_y = 0;
            foreach (PolygonPoint p1 in list)
            {
                // min_x, max_x, min_y and max_y are reset above and widened here, so they hold
                // the extent of the current list.
                if (min_x > (p1.x + 0.5) * owner.Radio)
                    min_x = (p1.x + 0.5) * owner.Radio;
                if (max_x < (p1.x + 0.5) * owner.Radio)
                    max_x = (p1.x + 0.5) * owner.Radio;
                if (min_y > (p1.y + 0.5) * owner.Radio)
                    min_y = (p1.y + 0.5) * owner.Radio;
                if (max_y < (p1.y + 0.5) * owner.Radio)
                    max_y = (p1.y + 0.5) * owner.Radio;
            }
            // Moves the control so (min_x, min_y) becomes its top-left. With Radio 2, a point at x
            // 99.5 has display x (99.5 + 0.5) * 2 = 200, and with min_x 150 it is stored locally
            // at 50.
            OriginPoint = new Point(min_x, min_y);
            for (int i = 0; i < list.Count; i++)
            {
                var point = (PolygonPoint)list[i];
                // Points 0–11 feed the outer polygon and its handles, and points 12–23 feed the
                // inner ones at i − 12.
                if (i <= 11)//表示是外层
                {
                    squareAreas[i].X = (point.X + 0.5) * owner.Radio - OriginPoint.X;
                    squareAreas[i].Y = (point.Y + 0.5) * owner.Radio - OriginPoint.Y;
                    Point temppoint = new Point()
                    {
                        X = (point.x + 0.5) * owner.Radio - min_x,
                        Y = (point.y + 0.5) * owner.Radio - min_y
                    };
                    polygon.Points[i] = temppoint;
                    // polygonAll joins both outlines into one shape: outer 0–11, outer vertex 0
                    // repeated at 12 to close the ring, inner vertices at 13–24 and inner vertex 0
                    // repeated at 25.
                    polygonAll.Points[i] = temppoint;
                    if (i == 11)
                    {
                        polygonAll.Points[i + 1] = polygon.Points[0];
                    }
                    // With IsChangeStructure, each handle records its position as a fraction of
                    // the bounding box; a vertex 50 units from the left of a 200-wide box gets
                    // OldRateX 0.25.
                    if (IsChangeStructure)
                    {
                        squareAreas[i].OldRateX = temppoint.X / (max_x - min_x);
                        squareAreas[i].OldRateY = temppoint.Y / (max_y - min_y);
                    }
                }
                else//表示是里层
                {
                    squareAreasInside[i - 12].X = (point.X + 0.5) * owner.Radio - OriginPoint.X;
                    squareAreasInside[i - 12].Y = (point.Y + 0.5) * owner.Radio - OriginPoint.Y;

                    Point temppoint = new Point()
                    {
                        X = (point.x + 0.5) * owner.Radio - min_x,
                        Y = (point.y + 0.5) * owner.Radio - min_y
                    };

                    polygonInside.Points[i - 12] = temppoint;
                    polygonAll.Points[i + 1] = temppoint;
                    if (i == 23)
                    {
                        polygonAll.Points[i + 2] = polygonInside.Points[0];
                    }
                    if (IsChangeStructure)
                    {
                        squareAreasInside[i - 12].OldRateX = temppoint.X / (max_x - min_x);
                        squareAreasInside[i - 12].OldRateY = temppoint.Y / (max_y - min_y);
                    }
                }
            }

            // Edge handles and arrows depend on the vertex handles just moved, so they are laid
            // out after the loop.
            changeRect();
            changeArrowPosition();
            outRect = new Rect(new Point(polygon.Points[10].X, polygon.Points[0].Y), new Point(polygon.Points[4].X, polygon.Points[6].Y));
            // Width and Height take the bounding box, so the control's own area covers the whole
            // cross and its middle is the rotation centre set below.
            Width = max_x - min_x;
            Height = max_y - min_y;
            // The rotation handle is centred horizontally on the bounding rectangle and raised by
            // half its own height from the top edge.
            angle.X = outRect.X + Width / 2;
            angle.Y = outRect.Y - angle.Height / 2;
            angle.Container = this;
            //初始化时定位矩心为旋转按钮
            tlt.CenterY = Height / 2;
            tlt.CenterX = Width / 2;
        }

        /// <summary>
        /// Full rebuild: removes every vertex and edge handle from WorkView, empties the handle
        /// lists and all three polygons, then lets PointsDataDraw recreate everything from the
        /// list. Clearing first matters because PointsDataDraw appends points and handles instead
        /// of replacing them.
        /// </summary>
        private void PointsDataDrawT(IList list)
        {
            tlt.Angle = 0;
            polygon.Points.Clear();
            foreach (var item in squareAreas)
            {
                WorkView.Children.Remove(item);
            }
            squareAreas.Clear();
            polygonInside.Points.Clear();
            foreach (var item in squareAreasInside)
            {
                WorkView.Children.Remove(item);
            }
            squareAreasInside.Clear();
            foreach (var item in rectangleAreas)
            {
                WorkView.Children.Remove(item);
            }
            rectangleAreas.Clear();
            foreach (var item in rectangleAreaInside)
            {
                WorkView.Children.Remove(item);
            }
            rectangleAreaInside.Clear();
            polygonAll.Points.Clear();
            PointsDataDraw(list);
        }

        /// <summary>
        /// 统一参数初始化
        /// </summary>
        /// <param name="list"></param>
        private void PointsDataDraw(IList list)
        {
            // Creates the polygons and handles from a 24-point list and then positions them
            // through PointsDataDrawE. Without an owner there is no Radio to map image
            // coordinates, so nothing is built. The bounds scan must finish before the creation
            // loop, because each vertex is stored relative to min_x and min_y.
            if (owner == null) return;
            min_x = double.MaxValue;
            max_x = 0;
            min_y = double.MaxValue;
            max_y = 0;
            foreach (PolygonPoint p1 in list)
            {
                if (min_x > (p1.x + 0.5) * owner.Radio)
                    min_x = (p1.x + 0.5) * owner.Radio;
                if (max_x < (p1.x + 0.5) * owner.Radio)
                    max_x = (p1.x + 0.5) * owner.Radio;
                if (min_y > (p1.y + 0.5) * owner.Radio)
                    min_y = (p1.y + 0.5) * owner.Radio;
                if (max_y < (p1.y + 0.5) * owner.Radio)
                    max_y = (p1.y + 0.5) * owner.Radio;
            }

            // Each point gets one vertex handle and one edge handle. An item's slot comes from
            // list.IndexOf, which finds the first equal entry, so the list must not contain equal
            // entries twice.
            foreach (PolygonPoint p1 in list)
            {
                //实例化外层
                if (list.IndexOf(p1) <= 11)
                {
                    Point temppoint = new Point
                    {
                        X = (p1.x + 0.5) * owner.Radio - min_x,
                        Y = (p1.y + 0.5) * owner.Radio - min_y
                    };
                    polygon.Points.Add(temppoint);
                    polygonAll.Points.Add(temppoint);
                    if (list.IndexOf(p1) == 11)
                    {
                        polygonAll.Points.Add(polygon.Points[0]);
                    }
                    // The vertex handle is bound two-way from TX and TY to X and Y of its
                    // PolygonPoint through DataContext. Its Index is its position inside its own
                    // outline, 0–11 for both outer and inner.
                    SquareArea s = new SquareArea();
                    s.Width = recWidth;
                    s.Height = recWidth;
                    s.Opacity = 0;
                    s.SetBinding(SquareArea.TXProperty, new Binding("X")
                    {
                        Mode = BindingMode.TwoWay
                    });
                    s.SetBinding(SquareArea.TYProperty, new Binding("Y")
                    {
                        Mode = BindingMode.TwoWay
                    });
                    s.Container = this;
                    s.DataContext = p1;
                    s.Index = polygon.Points.Count - 1;
                    // Names are one-based, out_1 to out_12, and Child_MouseMove picks the cursor
                    // direction from them.
                    s.Name = "out_" + polygon.Points.Count;
                    s.Tag = null;
                    s.OldRateX = temppoint.X / (max_x - min_x);
                    s.OldRateY = temppoint.Y / (max_y - min_y);
                    // Each handle follows the owner's zoom; its starting scale is the zoom times
                    // viewScal.
                    owner.OnScaleChange += s.OnScaleChange;
                    if (owner != null)
                    {
                        s.SetScaleUI(owner.ScaleTransform.ScaleX * owner.viewScal);
                    }
                    else
                    {
                        s.SetScaleUI(owner.ScaleTransform.ScaleX);
                    }

                    s.MouseMove += Child_MouseMove;
                    WorkView.Children.Add(s);
                    squareAreas.Add(s);
                    // The matching edge handle starts as a recWidth square and is sized and placed
                    // later by changeRect; it shares Index with the vertex that starts its edge.
                    RectangleArea r = new RectangleArea();
                    r.Width = recWidth;
                    r.Height = recWidth;

                    r.Opacity = 0;
                    r.Container = this;
                    r.Name = "outrect_" + polygon.Points.Count;
                    r.Tag = null;
                    r.Index = polygon.Points.Count - 1;
                    owner.OnScaleChange += r.OnScaleChange;
                    r.MouseMove += Child_MouseMove;
                    WorkView.Children.Add(r);
                    rectangleAreas.Add(r);
                }
                else
                {
                    // Inner points mirror the outer branch with in_ and inrect_ names and the
                    // inner lists.
                    Point temppoint = new Point()
                    {
                        X = (p1.x + 0.5) * owner.Radio - min_x,
                        Y = (p1.y + 0.5) * owner.Radio - min_y
                    };
                    polygonInside.Points.Add(temppoint);
                    polygonAll.Points.Add(temppoint);
                    if (list.IndexOf(p1) == 23)
                    {
                        polygonAll.Points.Add(polygonInside.Points[0]);
                    }
                    SquareArea s = new SquareArea();
                    s.Width = recWidth;
                    s.Height = recWidth;
                    s.Opacity = 0;
                    s.SetBinding(SquareArea.TXProperty, new Binding("X")
                    {
                        Mode = BindingMode.TwoWay
                    });
                    s.SetBinding(SquareArea.TYProperty, new Binding("Y")
                    {
                        Mode = BindingMode.TwoWay
                    });
                    s.Container = this;
                    s.DataContext = p1;
                    s.Index = polygonInside.Points.Count - 1;
                    s.Name = "in_" + polygonInside.Points.Count;
                    s.Tag = null;
                    s.OldRateX = temppoint.X / (max_x - min_x);
                    s.OldRateY = temppoint.Y / (max_y - min_y);
                    owner.OnScaleChange += s.OnScaleChange;
                    if (owner != null)
                    {
                        s.SetScaleUI(owner.ScaleTransform.ScaleX * owner.viewScal);
                    }
                    else
                    {
                        s.SetScaleUI(owner.ScaleTransform.ScaleX);
                    }

                    s.MouseMove += Child_MouseMove;
                    WorkView.Children.Add(s);
                    squareAreasInside.Add(s);
                    RectangleArea r = new RectangleArea();
                    r.Width = recWidth;
                    r.Height = recWidth;

                    r.Opacity = 0;
                    r.Container = this;
                    r.Name = "inrect_" + polygonInside.Points.Count;
                    r.Tag = null;
                    r.Index = polygonInside.Points.Count - 1;
                    owner.OnScaleChange += r.OnScaleChange;
                    r.MouseMove += Child_MouseMove;
                    WorkView.Children.Add(r);
                    rectangleAreaInside.Add(r);
                }
            }
            // The editing gaps scale with Radio so the limits stay the same in image units; with
            // Radio 3 the outline gap is 15 and the side gap 3.
            outInDistancePxArray = outInDistancePxBase * owner.Radio;
            minSideDistancePx = minSideDistancePxBase * owner.Radio;
            // Positions everything and stores the OldRate fractions. It reads PolygonPoints, which
            // is the same collection as list when called from the property callback.
            PointsDataDrawE(PolygonPoints, true);
        }
        #endregion 增补

        /// <summary>
        /// 旋转角度
        /// </summary>
        public double TAngle
        {
            // Rotation in degrees. Setting it applies the value to tlt directly, without the range
            // check of Angle, and mouse-up writes tlt.Angle back into it.
            get { return (double)GetValue(TAngleProperty); }
            set { SetValue(TAngleProperty, value); }
        }
        // Using a DependencyProperty as the backing store for TAngle.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TAngleProperty =
            DependencyProperty.Register("TAngle", typeof(double), typeof(DorderixCruciform), new PropertyMetadata(0d, new PropertyChangedCallback(OnTAngleChanged)));


        private static void OnTAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCruciform).OnChangeAngle();
        }

        private void OnChangeAngle()
        {
            tlt.Angle = TAngle;
        }


        /// <summary>
        /// 宽度
        /// </summary>
        public double TWidth
        {
            get { return (double)GetValue(TWidthProperty); }
            set { SetValue(TWidthProperty, value); }
        }
        // Using a DependencyProperty as the backing store for TWidth.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TWidthProperty =
            DependencyProperty.Register("TWidth", typeof(double), typeof(DorderixCruciform), new PropertyMetadata(0d, new PropertyChangedCallback(OnTWidthChanged)));


        private static void OnTWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCruciform).OnChangeWidth();
        }

        /// <summary>
        /// TWidth is in image units: the control becomes TWidth * Radio + recWidth wide and the
        /// rotation centre moves to its middle. With TWidth 100, Radio 2 and recWidth 10, the width
        /// is 210 and CenterX 105; negative values are ignored.
        /// </summary>
        private void OnChangeWidth()
        {
            if (TWidth >= 0)
            {
                Width = TWidth * owner.Radio + recWidth;
                tlt.CenterX = Width / 2;
            }
        }

        /// <summary>
        /// 高度
        /// </summary>
        public double THeight
        {
            get { return (double)GetValue(THeightProperty); }
            set { SetValue(THeightProperty, value); }
        }
        // Using a DependencyProperty as the backing store for THeight.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty THeightProperty =
            DependencyProperty.Register("THeight", typeof(double), typeof(DorderixCruciform), new PropertyMetadata(0d, new PropertyChangedCallback(OnTHeightChanged)));


        private static void OnTHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCruciform).OnChangHeight();
        }

        /// <summary>
        /// Same conversion as OnChangeWidth, applied to the height and the vertical rotation
        /// centre.
        /// </summary>
        private void OnChangHeight()
        {
            if (THeight >= 0)
            {
                Height = THeight * owner.Radio + recWidth;
                tlt.CenterY = Height / 2;
            }
        }

        /// <summary>
        /// 起始位置
        /// </summary>
        public Point TOriginPoint
        {
            get { return (Point)GetValue(TOriginPointProperty); }
            set { SetValue(TOriginPointProperty, value); }
        }
        // Using a DependencyProperty as the backing store for TOriginPoint.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TOriginPointProperty =
            DependencyProperty.Register("TOriginPoint", typeof(Point), typeof(DorderixCruciform), new PropertyMetadata(new Point(0, 0), new PropertyChangedCallback(OnTOriginPointChanged)));


        private static void OnTOriginPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCruciform).OnChangOriginPoint();
        }

        /// <summary>
        /// Moves the control's canvas position to the point minus recWidth on each axis; an
        /// infinite result leaves that axis unchanged.
        /// </summary>
        private void OnChangOriginPoint()
        {
            double itemX = TOriginPoint.X - recWidth;
            if (!double.IsInfinity(itemX))
            {
                this.SetValue(Canvas.LeftProperty, itemX);
            }
            double itemY = TOriginPoint.Y - recWidth;
            if (!double.IsInfinity(itemY))
            {
                this.SetValue(Canvas.TopProperty, itemY);
            }

        }

        #region 属性

        /// <summary>
        /// 角度
        /// </summary>
        public double Angle
        {
            // Values outside [-180, 180] are ignored without any error. The rotation centre is
            // reset to the middle of the current size before the angle is applied.
            get { return tlt.Angle; }
            set
            {
                if (value >= -180 && value <= 180)
                {
                    tlt.CenterX = Width / 2;
                    tlt.CenterY = Height / 2;
                    tlt.Angle = value;
                }
            }
        }

        /// <summary>
        /// 起始位置
        /// </summary>
        public Point OriginPoint
        {
            // The control's canvas Left and Top as a point; PointsDataDrawE sets it to the
            // top-left of the outline bounds.
            get
            {
                return new Point((double)GetValue(Canvas.LeftProperty), (double)GetValue(Canvas.TopProperty));
            }
            set
            {
                SetValue(Canvas.LeftProperty, value.X);
                SetValue(Canvas.TopProperty, value.Y);
            }
        }



        #endregion

        #region 帮助函数
        /// <summary>
        /// Makes the angle and move elements and all vertex handles visible while the pointer is
        /// over the control; the leave handler hides them again. Neither handler changes the edge
        /// handles.
        /// </summary>
        private void curciformControl_MouseEnter(object sender, MouseEventArgs e)
        {
            angle.Opacity = 1;
            move.Opacity = 1;
            foreach (Control item in squareAreas)
            {
                item.Opacity = 1;
            }
            foreach (Control item in squareAreasInside)
            {
                item.Opacity = 1;
            }
        }

        private void curciformControl_MouseLeave(object sender, MouseEventArgs e)
        {
            angle.Opacity = 0;
            move.Opacity = 0;
            foreach (Control item in squareAreas)
            {
                item.Opacity = 0;
            }
            foreach (Control item in squareAreasInside)
            {
                item.Opacity = 0;
            }
        }

        /// <summary>
        /// Starts a drag for the given element. It clears IsParamChanged and marks dragging, then
        /// remembers the element's Name in curType and, when the element is an IArea, the element
        /// itself in curControl. It also records the current size and captures the mouse, so moves
        /// keep arriving after the pointer leaves the shape.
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
            oldHeight = Height;
            oldWeight = Width;

            this.CaptureMouse();
        }

        /// <summary>
        /// On first load, finds the nearest Canvas ancestor and listens to its MouseMove, where all
        /// dragging is handled. The walk has no other exit, so the control must sit under a Canvas;
        /// afterwards parent is set and later loads skip this.
        /// </summary>
        private void curciformControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (parent == null)
            {
                //向根查找，找到Canvas就返回
                DependencyObject d = VisualTreeHelper.GetParent(this);
                while (true)
                {
                    if (d is Canvas)
                    {
                        break;
                    }
                    d = VisualTreeHelper.GetParent(d);
                }

                parent = d as Canvas;

                parent.MouseMove += zparent_MouseMove;
            }
        }

        /// <summary>
        /// 获取两个点之间的距离
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        private double GetTwoPointDistance(Point p1, Point p2)
        {
            // Euclidean distance; (0, 0) and (3, 4) give 5.
            return Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y));
        }


        /// <summary>
        /// 鼠标位置移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void zparent_MouseMove(object sender, MouseEventArgs e)
        {
            // Applies one step of a drag started by Doth, depending on what is held: a vertex
            // handle, an edge handle, or else the body or rotation handle. Each check that would
            // break the shape returns before the geometry changes, so a rejected step leaves the
            // outlines as they were and the next mouse move is tried afresh.
            if (isDragging)
            {
                if (curControl is SquareArea)
                {
                    var p = e.GetPosition(WorkView);
                    SquareArea s = curControl as SquareArea;
                    double oldX = s.X;
                    double oldY = s.Y;
                    // The handle's centre is the mouse position in WorkView minus the grab offset
                    // inside the handle, plus half a handle.
                    double curX = p.X - curControl.CurPoint.X + recWidth / 2;
                    double curY = p.Y - curControl.CurPoint.Y + recWidth / 2;
                    if (Math.Abs(oldX - curX) > 0.0001 || Math.Abs(oldY - curY) > 0.0001)
                    {
                        // Centre of the cross: the midpoint of vertex 0 (top-left of the top cap)
                        // and vertex 6 (bottom-right of the bottom cap).
                        var CenterPoint = new Point((polygon.Points[0].X + polygon.Points[6].X) / 2, (polygon.Points[0].Y + polygon.Points[6].Y) / 2);
                        Point currPoint = new Point(curX, curY);
                        IsParamChanged = true;
                        // Scaling about the centre that carries the dragged vertex's old position
                        // onto the new one. With the centre at (100, 100), old (130, 80) and new
                        // (145, 70), the factors are 45/30 = 1.5 and −30/−20 = 1.5.
                        ScaleTransform curTra = new ScaleTransform((curX - CenterPoint.X) / (oldX - CenterPoint.X), (curY - CenterPoint.Y) / (oldY - CenterPoint.Y), CenterPoint.X, CenterPoint.Y);
                        if (squareAreas.Contains(s))
                        {
                            int index = s.Index;
                            //外层
                            if (index == 2 || index == 5 || index == 8 || index == 11)
                            {
                                // Dragging an outer concave corner changes the bar widths
                                // symmetrically: getAddDistance mirrors the delta to the other
                                // three concave corners. Only corner 2's new position is checked,
                                // against the top cap, the right cap and inner corner 2, because
                                // the mirrored moves keep the four corners symmetric.
                                double xadd = currPoint.X - oldX;
                                double yadd = currPoint.Y - oldY;
                                var olddisarry = getAddDistance(index, xadd, yadd);
                                var newpp = new Point(polygon.Points[inPointIndex[0]].X + olddisarry[0].X, polygon.Points[inPointIndex[0]].Y + olddisarry[0].Y);
                                if (newpp.Y - polygon.Points[1].Y < minSideDistancePx) return;
                                if (polygon.Points[3].X - newpp.X < minSideDistancePx) return;
                                if (newpp.X - squareAreasInside[2].X < outInDistancePxArray || squareAreasInside[2].Y - newpp.Y < outInDistancePxArray) return;
                                // The dragged vertex takes the exact new position; the other
                                // corners get their mirrored offsets below.
                                s.X = curX;
                                s.Y = curY;
                                polygon.Points[s.Index] = new Point(s.X, s.Y);
                                for (int i = 0; i < 4; i++)
                                {
                                    if (index != inPointIndex[i])
                                        polygon.Points[inPointIndex[i]] = new Point(polygon.Points[inPointIndex[i]].X + olddisarry[i].X, polygon.Points[inPointIndex[i]].Y + olddisarry[i].Y);
                                }
                                // Restores axis-aligned edges after the corners moved. For corners
                                // 2 and 8 the previous vertex takes the corner's X and the next
                                // its Y; for 5 and 11 the previous takes its Y and the next its X,
                                // with 11 wrapping to 0. Corner 2 moved to (529, 372) sets vertex
                                // 1 to X 529 and vertex 3 to Y 372.
                                for (int i = 0; i < polygon.Points.Count; i++)
                                {
                                    if (i == 2 || i == 8)
                                    {
                                        polygon.Points[i - 1] = new Point(polygon.Points[i].X, polygon.Points[i - 1].Y);
                                        polygon.Points[i + 1] = new Point(polygon.Points[i + 1].X, polygon.Points[i].Y);
                                    }
                                    else if (i == 5 || i == 11)
                                    {
                                        polygon.Points[i - 1] = new Point(polygon.Points[i - 1].X, polygon.Points[i].Y);
                                        int index2 = (i + 1) > 11 ? 0 : (i + 1);
                                        polygon.Points[index2] = new Point(polygon.Points[i].X, polygon.Points[index2].Y);
                                    }
                                }
                                // The dragged handle is skipped because it already holds the new
                                // position.
                                for (int i = 0; i < squareAreas.Count; i++)
                                {
                                    if (squareAreas[i] == s)
                                    {
                                    }
                                    else
                                    {
                                        squareAreas[i].X = polygon.Points[i].X;
                                        squareAreas[i].Y = polygon.Points[i].Y;
                                    }
                                }
                            }
                            else
                            {
                                // Dragging an outer convex vertex scales the whole cross about its
                                // centre. The step is refused when the scaled inner corner 2 would
                                // come within outInDistancePxArray of the scaled outer corner 2 on
                                // either axis.
                                var newpoint = curTra.Transform(new Point(polygonInside.Points[2].X, polygonInside.Points[2].Y));
                                var newpoint2 = curTra.Transform(new Point(polygon.Points[2].X, polygon.Points[2].Y));
                                if (newpoint2.X - newpoint.X < outInDistancePxArray || newpoint.Y - newpoint2.Y < outInDistancePxArray) return;
                                s.X = curX;
                                s.Y = curY;
                                polygon.Points[s.Index] = new Point(s.X, s.Y);
                                for (int i = 0; i < polygon.Points.Count; i++)
                                {
                                    if (i == s.Index)
                                    {
                                    }
                                    else
                                        polygon.Points[i] = curTra.Transform(new Point(polygon.Points[i].X, polygon.Points[i].Y));
                                }
                                for (int i = 0; i < squareAreas.Count; i++)
                                {
                                    if (squareAreas[i] == s)
                                    {
                                    }
                                    else
                                    {
                                        squareAreas[i].X = polygon.Points[i].X;
                                        squareAreas[i].Y = polygon.Points[i].Y;
                                    }
                                }
                                // The inner outline and its handles are scaled with the same
                                // transform, so the whole shape keeps its proportions.
                                for (int i = 0; i < polygonInside.Points.Count; i++)
                                {
                                    polygonInside.Points[i] = curTra.Transform(new Point(polygonInside.Points[i].X, polygonInside.Points[i].Y));
                                }
                                for (int i = 0; i < squareAreasInside.Count; i++)
                                {
                                    squareAreasInside[i].X = polygonInside.Points[i].X;
                                    squareAreasInside[i].Y = polygonInside.Points[i].Y;
                                }
                                // The rotation handle is scaled too, so it stays above the top
                                // edge.
                                var point1 = curTra.Transform(new Point(angle.X, angle.Y));
                                angle.X = point1.X;
                                angle.Y = point1.Y;
                                outRect = new Rect(new Point(polygon.Points[10].X, polygon.Points[0].Y), new Point(polygon.Points[4].X, polygon.Points[6].Y));

                            }
                        }
                        else if (squareAreasInside.Contains(s))
                        {
                            int index = s.Index;
                            // Inner concave corner: the same mirrored corner move as outside. It
                            // is checked so the inner vertical bar (corner 2 to 11 in X) and
                            // horizontal bar (corner 2 to 5 in Y) stay at least the gap wide, and
                            // corner 2 stays the gap inside outer corner 2.
                            if (index == 2 || index == 5 || index == 8 || index == 11)
                            {
                                double xadd = currPoint.X - oldX;
                                double yadd = currPoint.Y - oldY;
                                var newdisarry = getAddDistance(index, xadd, yadd);
                                Point[] olddisarry = new Point[4];
                                for (int i = 0; i < 4; i++)
                                {
                                    olddisarry[i] = new Point(polygonInside.Points[inPointIndex[i]].X + newdisarry[i].X, polygonInside.Points[inPointIndex[i]].Y + newdisarry[i].Y);
                                }
                                if (olddisarry[0].X - olddisarry[3].X < outInDistancePxArray || olddisarry[1].Y - olddisarry[0].Y < outInDistancePxArray) return;
                                if (polygon.Points[2].X - olddisarry[0].X < outInDistancePxArray || olddisarry[0].Y - polygon.Points[2].Y < outInDistancePxArray) return;

                                s.X = curX;
                                s.Y = curY;
                                // Unlike the outer case, all four corners including the dragged
                                // one get their offsets here, so the dragged vertex follows
                                // through newdisarry.
                                for (int i = 0; i < 4; i++)
                                {
                                    polygonInside.Points[inPointIndex[i]] = new Point(polygonInside.Points[inPointIndex[i]].X + newdisarry[i].X, polygonInside.Points[inPointIndex[i]].Y + newdisarry[i].Y);
                                }
                                for (int i = 0; i < polygonInside.Points.Count; i++)
                                {
                                    if (i == 2 || i == 8)
                                    {
                                        polygonInside.Points[i - 1] = new Point(polygonInside.Points[i].X, polygonInside.Points[i - 1].Y);
                                        polygonInside.Points[i + 1] = new Point(polygonInside.Points[i + 1].X, polygonInside.Points[i].Y);
                                    }
                                    else if (i == 5 || i == 11)
                                    {
                                        polygonInside.Points[i - 1] = new Point(polygonInside.Points[i - 1].X, polygonInside.Points[i].Y);
                                        int index2 = (i + 1) > 11 ? 0 : (i + 1);
                                        polygonInside.Points[index2] = new Point(polygonInside.Points[i].X, polygonInside.Points[index2].Y);
                                    }
                                }
                            }
                            else
                            {
                                // Inner convex vertex: only the inner outline is scaled. The step
                                // is refused if inner corner 2, vertex 1 or vertex 3 would come
                                // within the gap of their outer counterparts, or if the inner bars
                                // would get narrower than minSideDistancePx (corner 5 below corner
                                // 2, corner 2 right of corner 11).
                                var newpoint = curTra.Transform(new Point(polygonInside.Points[2].X, polygonInside.Points[2].Y));
                                var newpoint2 = polygon.Points[2].X;
                                var newpoint3 = polygon.Points[2].Y;
                                if (newpoint2 - newpoint.X < outInDistancePxArray || newpoint.Y - newpoint3 < outInDistancePxArray) return;
                                //再次验证与外侧圆之间的距离
                                var newpoint11 = curTra.Transform(new Point(polygonInside.Points[1].X, polygonInside.Points[1].Y));
                                var newpoint12 = curTra.Transform(new Point(polygonInside.Points[3].X, polygonInside.Points[3].Y));
                                if (polygon.Points[1].X - newpoint11.X < outInDistancePxArray || newpoint11.Y - polygon.Points[1].Y < outInDistancePxArray) return;
                                if (polygon.Points[3].X - newpoint12.X < outInDistancePxArray || newpoint12.Y - polygon.Points[3].Y < outInDistancePxArray) return;
                                //验证与当前对应边之间的距离
                                var newpoint9 = curTra.Transform(new Point(polygonInside.Points[5].X, polygonInside.Points[5].Y));
                                if (newpoint9.Y - newpoint.Y < minSideDistancePx) return;
                                var newpoint10 = curTra.Transform(new Point(polygonInside.Points[11].X, polygonInside.Points[11].Y));
                                if (newpoint.X - newpoint10.X < minSideDistancePx) return;

                                s.X = curX;
                                s.Y = curY;
                                polygonInside.Points[s.Index] = new Point(s.X, s.Y);
                                for (int i = 0; i < polygonInside.Points.Count; i++)
                                {
                                    if (i == s.Index)
                                    {
                                    }
                                    else
                                        polygonInside.Points[i] = curTra.Transform(new Point(polygonInside.Points[i].X, polygonInside.Points[i].Y));
                                }
                            }

                            // Inner vertex handles are synced after either inner case; the dragged
                            // one already holds the new position.
                            for (int i = 0; i < squareAreasInside.Count; i++)
                            {
                                if (squareAreasInside[i] == s)
                                {
                                }
                                else
                                {
                                    squareAreasInside[i].X = polygonInside.Points[i].X;
                                    squareAreasInside[i].Y = polygonInside.Points[i].Y;
                                }
                            }
                        }

                        // polygonAll is refilled in its fixed layout: outer 0–11, closing outer
                        // vertex at 12, inner at 13–24 via i − 13, closing inner vertex at 25.
                        for (int i = 0; i < polygonAll.Points.Count; i++)
                        {
                            if (i < 12)
                            {
                                polygonAll.Points[i] = polygon.Points[i];
                            }
                            else if (i == 12)
                            {
                                polygonAll.Points[i] = polygon.Points[0];
                            }
                            else if (i == 25)
                            {
                                polygonAll.Points[i] = polygonInside.Points[0];
                            }
                            else
                            {
                                polygonAll.Points[i] = polygonInside.Points[i - 13];
                            }
                        }
                        // Only the side arrows move here; edge handles are laid out again by
                        // changeRect on mouse-up.
                        changeArrowPosition();
                    }
                }
                else if (curControl is RectangleArea)
                {
                    var p = e.GetPosition(WorkView);
                    RectangleArea s = curControl as RectangleArea;
                    double oldX = s.X;
                    double oldY = s.Y;
                    // Edge handles use their own half size instead of recWidth to find their
                    // centre.
                    double curX = p.X - curControl.CurPoint.X + s.Width / 2;
                    double curY = p.Y - curControl.CurPoint.Y + s.Height / 2;
                    double xadd = 0;
                    double yadd = 0;
                    Point p2 = new Point(curX, curY);
                    if (Math.Abs(oldX - curX) > 0.0001 || Math.Abs(oldY - curY) > 0.0001)
                    {
                        IsParamChanged = true;
                        int index = s.Index;
                        // Even edges are horizontal and odd edges vertical in this vertex order,
                        // so only the component of the drag across the edge is kept.
                        if (index % 2 == 0)//索引为偶数的话，只沿Y轴滑动
                        {
                            yadd = curY - oldY;
                        }
                        else
                        {
                            xadd = curX - oldX;
                        }
                        // pp lists the vertex pairs to move. line groups edges in threes and, with
                        // innerpointindex below, picks the concave corner 2, 5, 8 or 11 that
                        // closes each group.
                        var pp = sideMove[index];
                        bool outrect = rectangleAreas.Contains(s);
                        int line = index / 3;
                        //四角的矩形区域
                        if (index % 3 == 0)
                        {
                            // Caps (edges 0, 3, 6, 9) move in and out along their arm.
                            // centerPoint1 is the matching cap handle of the other outline, and
                            // oddis flips the test so an outer cap stays at least the gap outside
                            // the inner one and an inner cap the gap inside the outer one. For the
                            // outer top cap with the inner cap at y 40, curY 30 passes (40 − 30 =
                            // 10 ≥ 5) and curY 37 fails.
                            var CenterPoint = new Point((polygon.Points[0].X + polygon.Points[6].X) / 2, (polygon.Points[0].Y + polygon.Points[6].Y) / 2);
                            var centerPoint1 = outrect ? new Point(rectangleAreaInside[index].X, rectangleAreaInside[index].Y) : new Point(rectangleAreas[index].X, rectangleAreas[index].Y);
                            var oddis = outrect ? 1 : -1; //外侧减少操作空间，内侧增加操作空间
                            if (index == 0)
                            {
                                if (oddis * (centerPoint1.Y - curY) < outInDistancePxArray) return;
                            }
                            else if (index == 6)
                            {
                                if (oddis * (curY - centerPoint1.Y) < outInDistancePxArray) return;
                            }
                            else if (index == 3)
                            {
                                if (oddis * (curX - centerPoint1.X) < outInDistancePxArray) return;
                            }
                            else if (index == 9)
                            {
                                if (oddis * (centerPoint1.X - curX) < outInDistancePxArray) return;
                            }
                            // As a second test, the handle must end farther from the centre
                            // (outer) or nearer to it (inner) than its counterpart.
                            if (outrect)
                            {
                                //外侧矩形单独判断距离
                                if (GetTwoPointDistance(p2, CenterPoint) <= GetTwoPointDistance(centerPoint1, CenterPoint)) return;
                            }
                            else
                            {
                                //内侧矩形单独判断距离
                                if (GetTwoPointDistance(p2, CenterPoint) >= GetTwoPointDistance(centerPoint1, CenterPoint)) return;
                                // For an inner cap, the moved cap vertex must stay at least
                                // minSideDistancePx beyond the vertex before it (index − 1, with 0
                                // wrapping to 11), which keeps the arm from collapsing.
                                var newpoint1 = new Point(polygonInside.Points[index].X + xadd, polygonInside.Points[index].Y + yadd);
                                int index3 = (index - 1) < 0 ? 11 : (index - 1);
                                if (index == 3)
                                {
                                    //如果是右下角的角，x要大于左下角的x
                                    if (newpoint1.X - polygonInside.Points[index3].X < minSideDistancePx) return;
                                }
                                if (index == 9)
                                {
                                    //如果是左上角的角，x要小于右上角的x
                                    if (polygonInside.Points[index3].X - newpoint1.X < minSideDistancePx) return;
                                }
                                if (index == 0)
                                {
                                    //如果是左上角的角，y要小于左下角的y
                                    if (polygonInside.Points[index3].Y - newpoint1.Y < minSideDistancePx) return;
                                }
                                if (index == 6)
                                {
                                    //如果是左下角的角，y要大于左上角的y
                                    if (newpoint1.Y - polygonInside.Points[index3].Y < minSideDistancePx) return;
                                }
                            }
                        }
                        else
                        {
                            //先求出对应拐角点变化后所在点位
                            int innerpointindex = (line + 1) * 3 - 1;
                            var olddisarry = getAddDistance(innerpointindex, xadd, yadd);
                            if (outrect)
                            {
                                //在外侧矩形时，在当前矩形框大于内侧距离小于指定距离时，忽略操作，避免区域失效
                                var newpoint = new Point(polygon.Points[inPointIndex[0]].X + olddisarry[0].X, polygon.Points[inPointIndex[0]].Y + olddisarry[0].Y);
                                var inpoint0X= polygonInside.Points[2].X;
                                var inpoint0Y = polygonInside.Points[2].Y;
                                // Outer side: refused when outer corner 2 would come within the
                                // gap of inner corner 2 or cross it, or within minSideDistancePx
                                // of the top cap (vertex 1) or the right cap (vertex 3).
                                if (newpoint.X - inpoint0X <outInDistancePxArray || inpoint0Y - newpoint.Y < outInDistancePxArray) return;
                                //当四角由长宽互变时或互变后距离太近，则不允许操作
                                if (newpoint.X <= inpoint0X || newpoint.Y >= inpoint0Y) return;
                                //相邻矩形之间的间距限定
                                if (newpoint.Y - polygon.Points[1].Y < minSideDistancePx) return;
                                if (polygon.Points[3].X - newpoint.X < minSideDistancePx) return;
                            }
                            else
                            {
                                //在内侧矩形时，在当前矩形框小于外侧距离大于指定距离时，忽略操作，避免区域失效
                                var newpoint = new Point[4];
                                // Inner side: all four new inner corners are computed so the inner
                                // bars can be checked for crossing, then corner 2 is kept the gap
                                // inside outer corner 2.
                                for (int i = 0; i < 4; i++)
                                {
                                    newpoint[i] = new Point(polygonInside.Points[inPointIndex[i]].X + olddisarry[i].X, polygonInside.Points[inPointIndex[i]].Y + olddisarry[i].Y);
                                }
                                //先扇检查内部矩阵，避免新四个点交叉错位
                                if (newpoint[0].X - newpoint[3].X < minSideDistancePx || newpoint[1].Y - newpoint[0].Y < minSideDistancePx) return;

                                var newpoint8 = new Point(polygonInside.Points[inPointIndex[0]].X + olddisarry[0].X, polygonInside.Points[inPointIndex[0]].Y + olddisarry[0].Y);
                                var newoint9 = polygon.Points[2].X;
                                var newpoint10 = polygon.Points[2].Y;
                                if (newoint9 - newpoint8.X < outInDistancePxArray || newpoint8.Y - newpoint10 < outInDistancePxArray) return;
                            }
                        }
                        // Applies the step: pairs in the first half of pp get +delta and the rest
                        // −delta. This updates the polygon vertices, their vertex handles and the
                        // edge handles with the same indices, on whichever outline was dragged.
                        int length = pp.Length / 2;
                        for (int i = 0; i < pp.Length; i++)
                        {
                            double yaddvaller = i < length ? yadd : -yadd;
                            double xaddvaller = i < length ? xadd : -xadd;
                            for (int j = 0; j < pp[i].Length; j++)
                            {
                                if (outrect)
                                {
                                    polygon.Points[pp[i][j]] = new Point(polygon.Points[pp[i][j]].X + xaddvaller, polygon.Points[pp[i][j]].Y + yaddvaller);
                                    squareAreas[pp[i][j]].X = polygon.Points[pp[i][j]].X;
                                    squareAreas[pp[i][j]].Y = polygon.Points[pp[i][j]].Y;
                                    rectangleAreas[pp[i][j]].X = rectangleAreas[pp[i][j]].X + xaddvaller;
                                    rectangleAreas[pp[i][j]].Y = rectangleAreas[pp[i][j]].Y + yaddvaller;
                                }
                                else
                                {
                                    polygonInside.Points[pp[i][j]] = new Point(polygonInside.Points[pp[i][j]].X + xaddvaller, polygonInside.Points[pp[i][j]].Y + yaddvaller);
                                    squareAreasInside[pp[i][j]].X = polygonInside.Points[pp[i][j]].X;
                                    squareAreasInside[pp[i][j]].Y = polygonInside.Points[pp[i][j]].Y;
                                    rectangleAreaInside[pp[i][j]].X = rectangleAreaInside[pp[i][j]].X + xaddvaller;
                                    rectangleAreaInside[pp[i][j]].Y = rectangleAreaInside[pp[i][j]].Y + yaddvaller;
                                }
                            }
                        }
                        for (int i = 0; i < polygonAll.Points.Count; i++)
                        {
                            if (i < 12)
                            {
                                polygonAll.Points[i] = polygon.Points[i];
                            }
                            else if (i == 12)
                            {
                                polygonAll.Points[i] = polygon.Points[0];
                            }
                            else if (i == 25)
                            {
                                polygonAll.Points[i] = polygonInside.Points[0];
                            }
                            else
                            {
                                polygonAll.Points[i] = polygonInside.Points[i - 13];
                            }
                        }
                        // The rotation handle is re-centred above the new top edge because the
                        // caps may have moved.
                        outRect = new Rect(new Point(polygon.Points[10].X, polygon.Points[0].Y), new Point(polygon.Points[4].X, polygon.Points[6].Y));
                        angle.X = outRect.X + outRect.Width / 2;
                        angle.Y = outRect.Y - angle.Height / 2;
                        changeArrowPosition();
                    }
                }
                else
                {
                    // Body branch: the mouse is taken in parent coordinates and rotated back by hu
                    // around the control centre, so movement and angle are computed as if the
                    // control were unrotated.
                    double theleft = 0;
                    double thetop = 0;

                    double cx = 0;//center的x坐标
                    double cy = 0;//center的y坐标

                    double t_width = 0;
                    double t_height = 0;
                    double t_angle = 0;
                    var p = e.GetPosition(parent);
                    //（X,Y）为元素左上角的坐标点
                    Point origin = new Point((double)GetValue(Canvas.LeftProperty), (double)GetValue(Canvas.TopProperty));
                    hu.Angle = tlt.Angle;
                    hu.CenterX = origin.X + Width / 2;
                    hu.CenterY = origin.Y + Height / 2;
                    p = hu.Inverse.Transform(p);
                    // Size is carried through unchanged; only position and angle can change in
                    // this branch.
                    t_width = Width;
                    t_height = Height;
                    t_angle = tlt.Angle;
                    hu2.Angle = tlt.Angle;
                    hu2.CenterX = 0;
                    hu2.CenterY = 0;
                    theTemp1 = 0;
                    theTemp2 = 0;
                    /// 
                    /// 切换到图形中心
                    /// 
                    if (curType == "curciformControl")
                    {
                        // Move: the offset of the unrotated mouse from the spot it grabbed
                        // (CurPoint, relative to the control's top-left). hu2 turns it back into
                        // parent axes before it is accumulated.
                        double changex = p.X - origin.X - CurPoint.X;
                        double changey = p.Y - origin.Y - CurPoint.Y;
                        if (Math.Abs(changex) > 0.0001 || Math.Abs(changey) > 0.0001)
                        {
                            CPoint = hu2.Transform(new Point(changex, changey));
                            theTemp1 += CPoint.X;
                            theTemp2 += CPoint.Y;
                            IsParamChanged = true;
                        }
                    }
                    else if (curType == "angle")
                    {
                        IsParamChanged = true;
                        // Rotate: CPoint is the control centre in parent coordinates, and hu maps
                        // the handle's centre back into parent coordinates. The angle is measured
                        // from the centre with +90, so a handle straight above gives 0, to the
                        // right 90, below 180, and to the left 270, which the checks below wrap to
                        // −90.
                        CPoint = new Point(origin.X + Width / 2, origin.Y + Height / 2);
                        Point currPoint = new Point(p.X - curControl.CurPoint.X + angleWidth / 2, p.Y - curControl.CurPoint.Y + angleHeight / 2);
                        currPoint = hu.Transform(currPoint);
                        double tempA = Math.Atan2(currPoint.Y - CPoint.Y, currPoint.X - CPoint.X);
                        t_angle = tempA * 180 / Math.PI + 90;
                        if (t_angle > 180)
                        {
                            t_angle -= 360;
                        }
                        if (t_angle < -180)
                        {
                            t_angle += 360;
                        }
                    }
                    // Since t_width equals Width and t_height equals Height, this reduces to the
                    // origin plus half the accumulated offset; an offset of 10 moves the left edge
                    // by 5 on this mouse event.
                    cx = origin.X + (Width + theTemp1 - t_width) / 2;
                    cy = origin.Y + (Height + theTemp2 - t_height) / 2;

                    theleft = cx;
                    thetop = cy;
                    if (t_width != Width)
                    {
                        Width = t_width;
                    }
                    if (t_height != Height)
                    {
                        Height = t_height;
                    }
                    if (t_angle != tlt.Angle)
                        tlt.Angle = t_angle;
                    if (theleft != (double)GetValue(Canvas.LeftProperty))
                        SetValue(Canvas.LeftProperty, theleft);
                    if (thetop != (double)GetValue(Canvas.TopProperty))
                        SetValue(Canvas.TopProperty, thetop);
                    // The rotation centre is kept at the middle after any change.
                    tlt.CenterX = Width / 2;
                    tlt.CenterY = Height / 2;
                    outRect = new Rect(new Point(polygon.Points[10].X, polygon.Points[0].Y), new Point(polygon.Points[4].X, polygon.Points[6].Y));

                }
            }
        }
        /// <summary>
        /// 获取xadd、yadd发生改变后其他点相应改变的偏移量
        /// </summary>
        /// <param name="index">已经发生变化的点</param>
        /// <param name="xadd"></param>
        /// <param name="yadd"></param>
        /// <returns></returns>
        private Point[] getAddDistance(int index, double xadd, double yadd)
        {
            // Offsets for the four concave corners, in inPointIndex order, when concave corner
            // index moves by (xadd, yadd); the signs make the four move symmetrically about the
            // centre. For corner 2 moving (+4, −3), corner 2 gets (4, −3), 5 gets (4, 3), 8 gets
            // (−4, 3) and 11 gets (−4, −3), so both bars widen evenly. Any other index leaves all
            // four offsets at (0, 0).
            Point[] olddisarry = new Point[4];
            switch (index)
            {
                case 2:
                    olddisarry[0] = new Point(xadd, yadd);
                    olddisarry[1] = new Point(xadd, -yadd);
                    olddisarry[2] = new Point(-xadd, -yadd);
                    olddisarry[3] = new Point(-xadd, yadd);
                    break;
                case 5:
                    olddisarry[0] = new Point(xadd, -yadd);
                    olddisarry[1] = new Point(xadd, yadd);
                    olddisarry[2] = new Point(-xadd, yadd);
                    olddisarry[3] = new Point(-xadd, -yadd);
                    break;
                case 8:
                    olddisarry[0] = new Point(-xadd, -yadd);
                    olddisarry[1] = new Point(-xadd, yadd);
                    olddisarry[2] = new Point(xadd, yadd);
                    olddisarry[3] = new Point(xadd, -yadd);
                    break;
                case 11:
                    olddisarry[0] = new Point(-xadd, yadd);
                    olddisarry[1] = new Point(-xadd, -yadd);
                    olddisarry[2] = new Point(xadd, -yadd);
                    olddisarry[3] = new Point(xadd, yadd);
                    break;
            }
            return olddisarry;
        }

        /// <summary>
        /// Refreshes a handle's cursor to a double-arrow turned to match the control. The handle's
        /// Tag caches the angle the current cursor was built for, so the image work runs only when
        /// the rotation has changed since the last hover.
        /// </summary>
        private void Child_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is SquareArea)
            {
                SquareArea s = sender as SquareArea;
                string tags = s.Name;
                if (s.Tag == null || (double)s.Tag != tlt.Angle)
                {
                    s.Tag = tlt.Angle;
                }
                else
                {
                    return;
                }
                Bitmap forshow = null;
                // Vertex names are one-based, so out_1 is vertex 0. Names 1, 11, 12 and 5, 6, 7
                // get the angle plus 45, and names 2–4 and 8–10 the angle minus 45. The angle is
                // truncated to an int first, so 30.7 degrees with +45 gives 75.
                switch (tags)
                {
                    case "in_1":
                    case "in_11":
                    case "in_12":
                    case "out_1":
                    case "out_11":
                    case "out_12":
                        forshow = GetRotateImage(GetBiArrowImage(), (int)this.Angle + 45);
                        break;
                    case "in_2":
                    case "in_3":
                    case "in_4":
                    case "out_2":
                    case "out_3":
                    case "out_4":
                        forshow = GetRotateImage(GetBiArrowImage(), (int)this.Angle - 45);
                        break;
                    case "in_5":
                    case "in_6":
                    case "in_7":
                    case "out_5":
                    case "out_6":
                    case "out_7":
                        forshow = GetRotateImage(GetBiArrowImage(), (int)this.Angle + 45);
                        break;
                    case "in_8":
                    case "in_9":
                    case "in_10":
                    case "out_8":
                    case "out_9":
                    case "out_10":
                        forshow = GetRotateImage(GetBiArrowImage(), (int)this.Angle - 45);
                        break;
                    default:
                        break;
                }
                if (forshow != null)
                {
                    // The previous cursor is disposed before it is replaced.
                    if (s.Cursor != null)
                        s.Cursor.Dispose();
                    s.Cursor = BitmapCursor.CreateBmpCursor(forshow);
                }
            }
            else if (sender is RectangleArea)
            {
                RectangleArea r = sender as RectangleArea;
                string tags = r.Name;
                // Edge handles use the same angle cache in Tag.
                if (r.Tag == null || (double)r.Tag != tlt.Angle)
                {
                    r.Tag = tlt.Angle;
                }
                else
                {
                    return;
                }
                Bitmap forshow = null;
                // Even edges are horizontal, so their arrow is turned an extra 90 degrees; odd,
                // vertical edges use the control angle alone.
                if (r.Index % 2 == 0)
                {
                    forshow = GetRotateImage(GetBiArrowImage(), (int)this.Angle + 90);
                }
                else
                {
                    forshow = GetRotateImage(GetBiArrowImage(), (int)this.Angle);
                }
                if (forshow != null)
                {
                    if (r.Cursor != null)
                        r.Cursor.Dispose();
                    r.Cursor = BitmapCursor.CreateBmpCursor(forshow);
                }
            }
        }
        /// <summary>
        /// Cached arrow bitmap shared by every instance, loaded once by GetBiArrowImage.
        /// </summary>
        private static Bitmap image;
        /// <summary>
        /// Loads the embedded arrow image on first use. It is copied into a new Bitmap because a
        /// GDI+ image created from a stream needs that stream for its lifetime, and the copy lets
        /// both the loaded image and the stream be disposed. A missing resource yields a null
        /// stream, and Image.FromStream then throws.
        /// </summary>
        public static Bitmap GetBiArrowImage()
        {
            if (image == null)
            {
                var st_infooem = Assembly.GetExecutingAssembly().GetManifestResourceStream("VM.PcUI.Resources.鼠标双向箭头.png");
                using (Image loaded = Image.FromStream(st_infooem))
                {
                    image = new Bitmap(loaded);
                }
                st_infooem.Dispose();
            }
            return image;
        }
        /// <summary>
        /// Notifies the subscriber, if any, passing DataContext rather than the control.
        /// </summary>
        public void DoCallBack()
        {
            if (OnTheSizeChange != null)
            {
                OnTheSizeChange.Invoke(this.DataContext);
            }
        }

        #endregion

        /// <summary>
        /// Mouse position inside mainGrid when the body was pressed; the move branch of
        /// zparent_MouseMove subtracts it to keep the grabbed spot under the pointer.
        /// </summary>
        public Point CurPoint { get; set; }

        /// <summary>
        /// DoDragROI gets the first chance at the press and ends handling when it returns true.
        /// Otherwise the ROI is selected through the containing ROIContainer's selection service
        /// when there is one, else the owner's. The control then takes focus, and a drag begins
        /// unless one is already running.
        /// </summary>
        private void curciformControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DoDragROI(e)) return;
            //设置为选中状态
            {
                var container = ownerCanvas as ROIContainer;
                if ((ownerCanvas != null) && (container != null))
                {
                    container.SelectionService.RoiSelected(DataContext);

                }
                else
                    owner.SelectionService.RoiSelected(DataContext);
            }

            this.Focus();
            if (!isDragging)
            {
                CurPoint = e.GetPosition(mainGrid);
                // Doth with this control sets curType to its Name; the move branch of
                // zparent_MouseMove expects that name to be "curciformControl".
                Doth(this, e);

                // The owner is told of the click after the drag state is set up.
                owner.DoRoiClick(this, e);
            }
        }

        /// <summary>
        /// 修改外侧圆的范围，使得外侧圆始终与中心圆之间的距离为指定值
        /// </summary>
        private void changeRect()
        {
            // Sizes and centres every edge handle on both outlines from the vertex handles. For
            // edge i to j (11 wraps to 0), the length along the edge is shortened by one handle
            // size and the thickness across it is one handle size, in local units of recWidth /
            // scaleRect. With an edge 60 long, recWidth 10 and zoom 2, the handle is 55 by 5; a
            // non-positive size falls back to 5.
            for (int i = 0; i < squareAreas.Count; i++)
            {
                int j = i == (squareAreas.Count - 1) ? 0 : i + 1;
                bool isE = i % 2 == 0;
                double tempxd = 0;
                double tempyd = 0;
                tempxd = isE ? Math.Abs(squareAreas[j].X - squareAreas[i].X) - recWidth / scaleRect : Math.Abs(squareAreas[j].X - squareAreas[i].X) + recWidth / scaleRect;
                tempyd = !isE ? Math.Abs(squareAreas[j].Y - squareAreas[i].Y) - recWidth / scaleRect : Math.Abs(squareAreas[j].Y - squareAreas[i].Y) + recWidth / scaleRect;
                rectangleAreas[i].Width = tempxd <= 0 ? recWidth / scaleRect : tempxd;
                rectangleAreas[i].Height = tempyd <= 0 ? recWidth / scaleRect : tempyd;
                rectangleAreas[i].ChangeSize();
                rectangleAreas[i].X = squareAreas[i].X + (squareAreas[j].X - squareAreas[i].X) / 2;
                rectangleAreas[i].Y = squareAreas[i].Y + (squareAreas[j].Y - squareAreas[i].Y) / 2;

                tempxd = isE ? Math.Abs(squareAreasInside[j].X - squareAreasInside[i].X) - recWidth / scaleRect : Math.Abs(squareAreasInside[j].X - squareAreasInside[i].X) + recWidth / scaleRect;
                tempyd = !isE ? Math.Abs(squareAreasInside[j].Y - squareAreasInside[i].Y) - recWidth / scaleRect : Math.Abs(squareAreasInside[j].Y - squareAreasInside[i].Y) + recWidth / scaleRect;
                rectangleAreaInside[i].Width = tempxd <= 0 ? recWidth / scaleRect : tempxd;
                rectangleAreaInside[i].Height = tempyd <= 0 ? recWidth / scaleRect : tempyd;
                rectangleAreaInside[i].ChangeSize();
                rectangleAreaInside[i].X = squareAreasInside[i].X + (squareAreasInside[j].X - squareAreasInside[i].X) / 2;
                rectangleAreaInside[i].Y = squareAreasInside[i].Y + (squareAreasInside[j].Y - squareAreasInside[i].Y) / 2;
            }
        }

        /// <summary>
        /// 在修改角点位置后，计算左侧边线中点和右侧边线中点所在的新位置，用于后续将双向箭头移动到相应的位置
        /// </summary>
        private void changeArrowPosition()
        {
            // Puts the two side arrows on the midpoints of the right cap (vertices 3–4) and the
            // left cap (9–10), offset by half their size so they are centred. It needs more than
            // nine vertex handles because index 10 is read. With vertices at (150, 50) and (150,
            // 100), the arrow centre is (150, 75).
            if (squareAreas != null && squareAreas.Count > 9)
            {
                int index1 = 3;
                int index2 = 9;
                double tempx = squareAreas[index1].X + (squareAreas[index1 + 1].X - squareAreas[index1].X) / 2.0;
                double tempy = squareAreas[index1].Y + (squareAreas[index1 + 1].Y - squareAreas[index1].Y) / 2.0;
                TarrowView0.SetValue(Canvas.LeftProperty, tempx - TarrowView0.Width / 2);
                TarrowView0.SetValue(Canvas.TopProperty, tempy - TarrowView0.Height / 2);
                tempx = squareAreas[index2].X + (squareAreas[index2 + 1].X - squareAreas[index2].X) / 2.0;
                tempy = squareAreas[index2].Y + (squareAreas[index2 + 1].Y - squareAreas[index2].Y) / 2.0;
                TarrowView1.SetValue(Canvas.LeftProperty, tempx - TarrowView1.Width / 2);
                TarrowView1.SetValue(Canvas.TopProperty, tempy - TarrowView1.Height / 2);
            }
        }

        /// <summary>
        /// 释放鼠标的处理动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void curciformControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Finishes a drag. It publishes the rotation through TAngle, releases the capture,
            // lays out the edge handles again and rewrites PolygonPoints from both outlines, outer
            // first. Each stored value is the local vertex plus the canvas origin, divided by
            // Radio; with origin 100, local X 50 and Radio 2 it is 75. OnTheSizeChange fires only
            // when a step set IsParamChanged.
            if (isDragging)
            {
                double curScal = 1;
                if (owner != null)
                {
                    curScal = owner.Radio;
                }
                isDragging = false;
                double orgleft = (double)GetValue(Canvas.LeftProperty);
                double orgtop = (double)GetValue(Canvas.TopProperty);
                TAngle = tlt.Angle;
                //利用回调来传入修改的值;
                if (curControl != null)
                    curControl.IsPressed = false;
                curControl = null;
                ReleaseMouseCapture();
                changeRect();
                // The existing collection is cleared and refilled rather than replaced, so the
                // PolygonPoints callback does not fire and the handles are not rebuilt.
                PolygonPoints.Clear();
                foreach (var point1 in polygon.Points)
                {
                    PolygonPoint pp = new PolygonPoint { X = (float)((orgleft + point1.X) / owner.Radio), Y = (float)((orgtop + point1.Y) / owner.Radio) };
                    PolygonPoints.Add(pp);
                }
                foreach (var point1 in polygonInside.Points)
                {
                    PolygonPoint pp = new PolygonPoint { X = (float)((orgleft + point1.X) / owner.Radio), Y = (float)((orgtop + point1.Y) / owner.Radio) };
                    PolygonPoints.Add(pp);
                }
                if (IsParamChanged)
                {
                    DoCallBack();
                }

            }
        }
    }
}
