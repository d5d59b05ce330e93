/*
 * Implements a draggable annular-sector region of interest drawn over an image view: an outer
 * radius, an optional inner radius, and a start and end angle around a center. Each geometric
 * value exists twice, once in image pixels (TRadius, TMinRadius, TCenterPoint) and once in display
 * units (Radius, MinRadius, CenterPoint), and the change callbacks convert between them through
 * owner.Radio, so setting either side updates the other. Display changes recompute the control's
 * size, canvas position and arc end points, and place five handle controls, using one shared
 * RotateTransform whose center and angle are set right before each Transform call. A drag starts
 * when a handle calls Doth, continues in the grandparent's MouseMove handler, and ends on MouseUp,
 * which reports through OnTheSizeChange. A static group of members draws a temporary circle while
 * the user drags out a new region and, on release, adds a parameter object for it to the view's
 * RoiList.
 */
namespace LanvoTo.ImageView
{
    using Apps.Interface;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    public partial class DorderixCoverCircle : DorderixROIBase, RectangleRoi, IDisposable
    {
        /// <summary>
        /// Signature of the OnTheSizeChange callback; DoCallBack passes the control's DataContext
        /// as Param.
        /// </summary>
        public delegate void SizeChange(object Param);
        /// <summary>
        /// Invoked by DoCallBack when a handle drag ends; while it is null, nobody is notified.
        /// </summary>
        public SizeChange OnTheSizeChange;
        #region 属性
        #region MinEndPoint
        /// <summary>
        /// Inner-circle point at EndAngle in the control's local coordinates, recomputed whenever
        /// MinRadius, Radius or EndAngle changes.
        /// </summary>
        public static readonly DependencyProperty MinEndPointProperty
           = DependencyProperty.Register("MinEndPoint", typeof(Point), typeof(DorderixCoverCircle), new PropertyMetadata(new Point(0, 0)));
        /// <summary>
        /// 最大直径坐标1
        /// </summary>
        public Point MinEndPoint
        {
            get { return (Point)GetValue(MinEndPointProperty); ; }
            set { SetValue(MinEndPointProperty, value); }
        }
        #endregion
        #region MyCenterPoint
        /// <summary>
        /// Local center of the control, set to (Radius, Radius) by OnChangRadius because that
        /// method sizes the control to 2·Radius square.
        /// </summary>
        public static readonly DependencyProperty MyCenterPointProperty
            = DependencyProperty.Register("MyCenterPoint", typeof(Point), typeof(DorderixCoverCircle), new PropertyMetadata(new Point(0, 0)));
        /// <summary>
        /// 坐标
        /// </summary>
        public Point MyCenterPoint
        {
            get { return (Point)GetValue(MyCenterPointProperty); ; }
            set { SetValue(MyCenterPointProperty, value); }
        }
        #endregion
        #region MinStartPoint
        /// <summary>
        /// Inner-circle point at StartAngle in local coordinates, kept in step by the Radius,
        /// MinRadius and StartAngle handlers.
        /// </summary>
        public static readonly DependencyProperty MinStartPointProperty
            = DependencyProperty.Register("MinStartPoint", typeof(Point), typeof(DorderixCoverCircle), new PropertyMetadata(new Point(0, 0)));
        /// <summary>
        /// 最大直径坐标2
        /// </summary>
        public Point MinStartPoint
        {
            get { return (Point)GetValue(MinStartPointProperty); ; }
            set { SetValue(MinStartPointProperty, value); }
        }
        #endregion
        #region 最小半径图像
        /// <summary>
        /// Inner radius in image pixels; the default -1 marks it as unset. Its change callback
        /// multiplies by owner.Radio to produce MinRadius, e.g. 20 image pixels at Radio 1.5 give
        /// 30 display units.
        /// </summary>
        public static readonly DependencyProperty TMinRadiusProperty
            = DependencyProperty.Register("TMinRadius", typeof(double), typeof(DorderixCoverCircle), new PropertyMetadata(-1.0, OnTMinRadiusChanged));
        /// <summary>
        ///  图像半径
        /// </summary>
        public double TMinRadius
        {
            get { return (double)GetValue(TMinRadiusProperty); }
            set { this.SetValue(TMinRadiusProperty, value); }

        }
        /// <summary>
        /// 当图像半径改变
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnTMinRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle).MinRadius = (double)e.NewValue * (d as DorderixCoverCircle).owner.Radio;

        }
        #endregion
        #region 显示半径

        /// <summary>
        ///  显示半径
        /// </summary>
        public double MinRadius
        {
            get { return (double)GetValue(MinRadiusProperty); }
            set
            {
                this.SetValue(MinRadiusProperty, value);

            }

        }

        /// <summary>
        /// Inner radius in display units. Setting it runs OnChangMinRadius, which writes TMinRadius
        /// back as MinRadius / Radio; WPF raises a change callback only when the value actually
        /// changes, so the round trip stops once the two agree.
        /// </summary>
        public static readonly DependencyProperty MinRadiusProperty
            = DependencyProperty.Register("MinRadius", typeof(double), typeof(DorderixCoverCircle), new PropertyMetadata(-1.0, OnMinRadiusChanged));
        /// <summary>
        /// 当显示半径改变
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnMinRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle).OnChangMinRadius();

        }
        /// <summary>
        /// Propagates a new inner radius to the image-space copy, the arc size, the two inner end
        /// points and the inner handle rec2. tlt is shared with the other handlers, so its center
        /// and angle are set immediately before each Transform.
        /// </summary>
        private void OnChangMinRadius()
        {
            this.TMinRadius = this.MinRadius / owner.Radio;
            // MinSize carries the inner radius on both axes, as MaxSize does for the outer one.
            this.MinSize = new Size(this.MinRadius, this.MinRadius);
            tlt.CenterX = this.Radius;
            tlt.CenterY = this.Radius;
            tlt.Angle = this.StartAngle;
            // Rotating the point MinRadius to the right of the local center by StartAngle gives
            // the inner point on that ray; e.g. Radius 50, MinRadius 20 and StartAngle 90 map
            // (70,50) to (50,70), since positive angles turn clockwise when y points down.
            this.MinStartPoint = this.tlt.Transform(new Point((this.MinRadius + this.Radius), this.Radius));
            tlt.Angle = this.EndAngle;
            this.MinEndPoint = this.tlt.Transform(new Point((this.MinRadius + this.Radius), this.Radius));
            // The first time, rec2 is placed at 45 degrees on the inner circle; later changes keep
            // its direction and only move it to the new distance.
            if (!recInited2)
            {
                this.recInited2 = true;

                // Width is 2·Radius here, so this equals Radius + MinRadius·√2/2: Radius 100 and
                // MinRadius 40 give 200 × (0.5 + 0.3536 × 0.4) ≈ 128.28.
                this.rec2.X = this.Width * (0.5 + Math.Sqrt(2) / 4 * this.MinRadius / this.Radius);
                this.rec2.Y = this.Height * (0.5 + Math.Sqrt(2) / 4 * this.MinRadius / this.Radius);
            }
            else
            {
                RelocationRec2();
            }

        }
        //外径改变了
        private void RelocationRec1(double oldRadius)
        {
            // Scales rec1's offset from the old center (oldRadius, oldRadius) by the radius ratio
            // and adds the new center, so the handle keeps its angle: old radius 50 with rec1 at
            // (85,85) and new Radius 100 give (35,35) × 2 + 100 = (170,170).
            double ox = this.rec1.X - oldRadius;
            double oy = this.rec1.Y - oldRadius;
            // A zero old radius gives no ratio, so the handle falls back to the 45-degree point on
            // the outer circle.
            if (oldRadius != 0)
            {
                double scale = this.Radius / oldRadius;
                this.rec1.X = ox * scale + Radius;
                this.rec1.Y = oy * scale + Radius;
            }
            else
            {
                this.rec1.X = this.Width * (0.5 + Math.Sqrt(2) / 4);
                this.rec1.Y = this.Height * (0.5 + Math.Sqrt(2) / 4);
            }

        }
        /// <summary>
        /// Moves rec2 along its current direction from the local center (Radius, Radius) to
        /// distance MinRadius; e.g. an offset of (30,40) has length 50, and MinRadius 25 scales it
        /// by 0.5 to (15,20) from the center.
        /// </summary>
        private void RelocationRec2()
        {
            double ox = this.rec2.X - Radius;
            double oy = this.rec2.Y - Radius;
            double dis = Math.Sqrt(ox * ox + oy * oy);
            // A handle sitting exactly on the center has no direction, so it falls back to the
            // 45-degree placement on the inner circle.
            if (dis != 0)
            {
                double scale = this.MinRadius / dis;
                this.rec2.X = ox * scale + Radius;
                this.rec2.Y = oy * scale + Radius;
            }
            else
            {
                this.rec2.X = this.Width * (0.5 + Math.Sqrt(2) / 4 * this.MinRadius / this.Radius);
                this.rec2.Y = this.Height * (0.5 + Math.Sqrt(2) / 4 * this.MinRadius / this.Radius);
            }

        }
        #endregion
        #region 最小尺寸
        public static readonly DependencyProperty MinSizeProperty
            = DependencyProperty.Register("MinSize", typeof(Size), typeof(DorderixCoverCircle), new PropertyMetadata(new Size(0.0, 0.0)));
        public Size MinSize
        {
            get { return (Size)GetValue(MinSizeProperty); }
            set { this.SetValue(MinSizeProperty, value); }

        }
        #endregion
        #region 最大尺寸
        /// <summary>
        /// Outer radius on both axes, written by OnChangRadius.
        /// </summary>
        public static readonly DependencyProperty MaxSizeProperty
            = DependencyProperty.Register("MaxSize", typeof(Size), typeof(DorderixCoverCircle), new PropertyMetadata(new Size(0.0, 0.0)));
        public Size MaxSize
        {
            get { return (Size)GetValue(MaxSizeProperty); }
            set { this.SetValue(MaxSizeProperty, value); }

        }
        #endregion
        #region 弧长
        /// <summary>
        /// Recomputed from StartAngle and EndAngle each time either angle changes.
        /// </summary>
        public static readonly DependencyProperty IsLargeArcProperty
         = DependencyProperty.Register("IsLargeArc", typeof(bool), typeof(DorderixCoverCircle), new PropertyMetadata(false, OnIsLargeArcChanged));
        public bool IsLargeArc
        {
            get { return (bool)GetValue(IsLargeArcProperty); }
            set { this.SetValue(IsLargeArcProperty, value); }

        }
        private static void OnIsLargeArcChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle).OnChangedIsLargeArc();

        }
        private void OnChangedIsLargeArc()
        {

        }
        #endregion
        #region 起始角点
        /// <summary>
        /// Outer-circle point at StartAngle in local coordinates; written by the Radius and
        /// StartAngle handlers.
        /// </summary>
        public static readonly DependencyProperty StartPointProperty
            = DependencyProperty.Register("StartPoint", typeof(Point), typeof(DorderixCoverCircle), new PropertyMetadata(new Point(100, 0), OnStartPointChanged));
        public Point StartPoint
        {
            get { return (Point)GetValue(StartPointProperty); }
            set { this.SetValue(StartPointProperty, value); }

        }
        private static void OnStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle).OnChangedStartPoint();

        }
        private void OnChangedStartPoint()
        {

        }
        #endregion
        #region 结尾角点
        /// <summary>
        /// Outer-circle point at EndAngle in local coordinates; written by the Radius and EndAngle
        /// handlers.
        /// </summary>
        public static readonly DependencyProperty EndPointProperty
            = DependencyProperty.Register("EndPoint", typeof(Point), typeof(DorderixCoverCircle), new PropertyMetadata(new Point(100, 0), OnEndPointChanged));
        public Point EndPoint
        {
            get { return (Point)GetValue(EndPointProperty); }
            set { this.SetValue(EndPointProperty, value); }

        }
        private static void OnEndPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle).OnChangedEndPoint();

        }
        private void OnChangedEndPoint()
        {

        }
        #endregion
        #region 起始角度
        /// <summary>
        /// Start angle in degrees, measured clockwise from the positive x axis because the screen's
        /// y axis points down; the startAngle drag sets it from Math.Atan2 results.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty
   = DependencyProperty.Register("StartAngle", typeof(double), typeof(DorderixCoverCircle), new PropertyMetadata(0.0, OnStartAngleChanged));
        /// <summary>
        ///  起始角
        /// </summary>
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { this.SetValue(StartAngleProperty, value); }

        }
        /// <summary>
        /// 当起始角度发生改变
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnStartAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle).OnChangStartAngle();

        }
        /// <summary>
        /// Refreshes everything that depends on the start angle: which of the two fill paths is
        /// visible, the outer and inner start points, the startAngle handle's position and
        /// rotation, and IsLargeArc.
        /// </summary>
        private void OnChangStartAngle()
        {
            // Equal angles show PathFillColor2 instead of PathFillColor; the drag handlers snap
            // nearly equal angles together, so this case is reached in normal use.
            if (this.StartAngle == this.EndAngle)
            {
                this.PathFillColor.Visibility = Visibility.Collapsed;
                this.PathFillColor2.Visibility = Visibility.Visible;

            }
            else
            {
                this.PathFillColor.Visibility = Visibility.Visible;
                this.PathFillColor2.Visibility = Visibility.Collapsed;
            }
            tlt.CenterX = this.Radius;
            tlt.CenterY = this.Radius;

            tlt.Angle = this.StartAngle;
            // The rightmost point of the outer circle, (2·Radius, Radius), rotated by StartAngle
            // about the local center, lands on the start ray; Radius 50 and StartAngle 90 turn
            // (100,50) into (50,100).
            this.StartPoint = this.tlt.Transform(new Point((2 * this.Radius), this.Radius));
            this.MinStartPoint = this.tlt.Transform(new Point((this.MinRadius + this.Radius), this.Radius));

            // The handle is rotated about the control's middle; with Width = 2·Radius this is the
            // same center as above, but here it is taken from Width and Height.
            tlt.CenterX = this.Width / 2;
            tlt.CenterY = this.Height / 2;
            // Before rotation, the handle point lies beyond the right edge by half the handle
            // width plus md, and half a handle height below the midline; rotating it by StartAngle
            // carries it around with the start ray.
            Point move = tlt.Transform(new Point(Width + startAngle.Width / 2 + md, this.Height * 0.5 + startAngle.Height / 2));


            this.startAngle.X = move.X;
            this.startAngle.Y = move.Y;  
            this.startAngle.Angle = StartAngle;

                // Both angles are first mapped to the 0..360 range: EndAngle is negated when it is
                // zero or below and is otherwise subtracted from 360, and 360 is added to a
                // negative StartAngle. StartAngle 0 with EndAngle -90 gives 0 + 90 = 90 ≤ 180, so
                // IsLargeArc is true; with EndAngle 90 it gives 0 + 270 = 270 and IsLargeArc is
                // false.
                double endAngleDouble = (this.EndAngle <=0 ? -this.EndAngle : 360 - this.EndAngle);
                double starAngleDouble = (this.StartAngle < 0 ? 360 + this.StartAngle : this.StartAngle);
                if (((starAngleDouble + endAngleDouble) % 360) <= 180)
                {
                    this.IsLargeArc = true;
                }
                else
                {
                    this.IsLargeArc = false;
                }
        }
        #endregion
        #region 结尾角度
        public static readonly DependencyProperty EndAngleProperty
    = DependencyProperty.Register("EndAngle", typeof(double), typeof(DorderixCoverCircle), new PropertyMetadata(0.0, OnEndAngleChanged));
        /// <summary>
        ///  结尾角
        /// </summary>
        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { this.SetValue(EndAngleProperty, value); }

        }
        /// <summary>
        /// 当结尾角度发生改变
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnEndAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle).OnChangEndAngle();

        }
        /// <summary>
        /// Mirrors OnChangStartAngle for the end angle. The endAngle handle is offset half its
        /// height above the midline instead of below, and IsLargeArc uses the same formula, so both
        /// handlers agree.
        /// </summary>
        private void OnChangEndAngle()
        {
            if (this.StartAngle == this.EndAngle)
            {
                this.PathFillColor.Visibility = Visibility.Collapsed;
                this.PathFillColor2.Visibility = Visibility.Visible;

            }
            else
            {
                this.PathFillColor.Visibility = Visibility.Visible;
                this.PathFillColor2.Visibility = Visibility.Collapsed;
            }
            tlt.CenterX = Radius;
            tlt.CenterY = Radius;

            tlt.Angle = EndAngle;
            this.EndPoint = this.tlt.Transform(new Point((2 * this.Radius), this.Radius));
            this.MinEndPoint = this.tlt.Transform(new Point((this.MinRadius + this.Radius), this.Radius));
            tlt.CenterX = this.Width / 2;
            tlt.CenterY = this.Height / 2;
            Point move = tlt.Transform(new Point(Width + endAngle.Width / 2 + md,
            this.Height* 0.5 - endAngle.Height / 2));
            this.endAngle.X = move.X;
            this.endAngle.Y = move.Y;
            this.endAngle.Angle = EndAngle;

            double endAngleDouble = (this.EndAngle <= 0 ? -this.EndAngle : 360 - this.EndAngle);
            double starAngleDouble = (this.StartAngle < 0 ? 360 + this.StartAngle : this.StartAngle);
            if (((starAngleDouble + endAngleDouble) % 360) <= 180)
            {
                this.IsLargeArc = true;
            }
            else
            {
                this.IsLargeArc = false;
            }
        }
        #endregion
        #region 图像圆心



        /// <summary>
        /// Center in image pixels. Its callback multiplies by owner.Radio to set CenterPoint, and
        /// OnChangCenterPoint divides back: TCenterPoint (100,50) at Radio 2 gives CenterPoint
        /// (200,100), whose reverse conversion matches and ends the cycle.
        /// </summary>
        public static readonly DependencyProperty TCenterPointProperty
           = DependencyProperty.Register("TCenterPoint", typeof(Point), typeof(DorderixCoverCircle), new PropertyMetadata(new Point(0.0, 0.0), OnTCenterPointChanged));
        /// <summary>
        /// 图像圆心
        /// </summary>
        public Point TCenterPoint
        {
            get { return (Point)GetValue(TCenterPointProperty); }
            set { this.SetValue(TCenterPointProperty, value); }

        }
        /// <summary>
        /// 当图像圆心发生改变
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnTCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Point is a struct, so tp is a copy of the new value, and scaling it leaves
            // e.NewValue untouched.
            Point tp = (Point)e.NewValue;
            double Radio = (d as DorderixCoverCircle).owner.Radio;
            tp.X *= Radio;
            tp.Y *= Radio;
            (d as DorderixCoverCircle).CenterPoint = tp;
        }
        #endregion
        #region 半径圆心
        /// <summary>
        /// Center in display units within the parent canvas; the control's Canvas.Left and
        /// Canvas.Top are derived from it by subtracting Radius.
        /// </summary>
        public static readonly DependencyProperty CenterPointProperty
            = DependencyProperty.Register("CenterPoint", typeof(Point), typeof(DorderixCoverCircle), new PropertyMetadata(new Point(0.0, 0.0), OnCenterPointChanged));
        /// <summary>
        ///  显示圆心
        /// </summary>
        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { this.SetValue(CenterPointProperty, value); }

        }
        /// <summary>
        /// 当显示圆心发生改变
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCoverCircle).OnChangCenterPoint();
        }
        /// <summary>
        /// Converts the new center back to image pixels, then positions the control so its middle
        /// lies on CenterPoint, and keeps the Move handle centered inside it.
        /// </summary>
        private void OnChangCenterPoint()
        {
            double radio = this.owner.Radio;
            this.TCenterPoint = new Point(this.CenterPoint.X / radio, this.CenterPoint.Y / radio);
            double Left = this.CenterPoint.X - this.Radius;
            // Infinite results are not written to the canvas attached properties; the previous
            // position stays instead.
            if (!Double.IsInfinity(Left))
            {
                this.SetValue(Canvas.LeftProperty, Left);
            }
            double Top = this.CenterPoint.Y - this.Radius;
            if (!Double.IsInfinity(Top))
            {
                this.SetValue(Canvas.TopProperty, Top);
            }
            // Centers the Move handle in the control: Width 200 with Move.Width 20 puts it at left
            // 90.
            Left = (this.Width - this.Move.Width) / 2;
            if (!Double.IsInfinity(Left))
            {
                this.Move.SetValue(Canvas.LeftProperty, Left);
            }
            Top = (this.Height - this.Move.Height) / 2;
            if (!Double.IsInfinity(Top))
            {
                this.Move.SetValue(Canvas.TopProperty, Top);
            }
        }

        #endregion
        #region 半径
        #region 半径图像
        /// <summary>
        /// Outer radius in image pixels; -1 marks it as unset. Its callback scales it by
        /// owner.Radio into Radius.
        /// </summary>
        public static readonly DependencyProperty TRadiusProperty
        = DependencyProperty.Register("TRadius", typeof(double), typeof(DorderixCoverCircle), new PropertyMetadata(-1.0, OnTRadiusChanged));
        /// <summary>
        ///  图像半径
        /// </summary>
        public double TRadius
        {
            get { return (double)GetValue(TRadiusProperty); }
            set
            {
                this.SetValue(TRadiusProperty, value);

            }

        }
        /// <summary>
        /// 当图像半径改变
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnTRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            (d as DorderixCoverCircle).Radius = (double)e.NewValue * (d as DorderixCoverCircle).owner.Radio;

        }
        #endregion
        #region 显示半径
        /// <summary>
        /// Outer radius in display units. The callback passes the previous value on, so rec1 can be
        /// rescaled around the old center.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty
            = DependencyProperty.Register("Radius", typeof(double), typeof(DorderixCoverCircle), new PropertyMetadata(-1.0, OnRadiusChanged));
        /// <summary>
        ///  显示半径
        /// </summary>
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { this.SetValue(RadiusProperty, value); }
        }
        /// <summary>
        /// 当显示半径发生改变
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            (d as DorderixCoverCircle).OnChangRadius((double)e.OldValue);
        }
        /// <summary>
        /// Applies a new outer radius to everything that depends on it: the image-space radius,
        /// control size, local center, outer and inner end points, canvas position, handle
        /// positions and the inner handle's distance. Width and Height are set first because later
        /// steps read them.
        /// </summary>
        private void OnChangRadius(double oldRadius)
        {
            this.TRadius = this.Radius / owner.Radio;
            this.Width = 2 * this.Radius;
            this.Height = 2 * this.Radius;

            this.MyCenterPoint = new Point(this.Radius, this.Radius);


            tlt.CenterX = this.Radius;
            tlt.CenterY = this.Radius;

            tlt.Angle = StartAngle;
            this.StartPoint = this.tlt.Transform(new Point((2 * this.Radius), this.Radius));
            tlt.Angle = EndAngle;
            this.EndPoint = this.tlt.Transform(new Point((2 * this.Radius), this.Radius));
            this.MaxSize = new Size(this.Radius, this.Radius);
            // A new radius moves the control's top-left corner even when CenterPoint stays put, so
            // the canvas position is recomputed here too.
            double Left = this.CenterPoint.X - this.Radius;
            if (!Double.IsInfinity(Left))
            {
                this.SetValue(Canvas.LeftProperty, Left);
            }
            double Top = this.CenterPoint.Y - this.Radius;
            if (!Double.IsInfinity(Top))
            {
                this.SetValue(Canvas.TopProperty, Top);
            }
            Left = (this.Width - this.Move.Width) / 2;
            if (!Double.IsInfinity(Left))
            {
                this.Move.SetValue(Canvas.LeftProperty, Left);
            }
            Top = (this.Height - this.Move.Height) / 2;
            if (!Double.IsInfinity(Top))
            {
                this.Move.SetValue(Canvas.TopProperty, Top);
            }

            tlt.Angle = StartAngle;
            this.MinStartPoint = this.tlt.Transform(new Point((this.MinRadius + this.Radius), this.Radius));
            tlt.Angle = EndAngle;
            this.MinEndPoint = this.tlt.Transform(new Point((this.MinRadius + this.Radius), this.Radius));
           
            // The first radius places rec1 at 45 degrees on the outer circle, e.g. Radius 100
            // gives 200 × (0.5 + 0.3536) ≈ 170.71 on both axes; later radii rescale its previous
            // offset.
            if (!recInited)
            {
                this.recInited = true;
                this.rec1.X = this.Width * (0.5+Math.Sqrt(2) / 4);
                this.rec1.Y = this.Height * (0.5 + Math.Sqrt(2) / 4);
            }
            else
            {
                RelocationRec1(oldRadius);
            }
             // Both angle handles move with the outer edge. Before rotation, the end handle sits
             // half its height above the midline and the start handle half its height below.
             tlt.Angle = this.EndAngle;
            tlt.CenterX = this.Width / 2;
            tlt.CenterY = this.Height / 2;
            Point move = tlt.Transform(new Point(Width + endAngle.Width / 2 + md,
                this.Height * 0.5 - endAngle.Height / 2));
            this.endAngle.X =move.X;
            this.endAngle.Y = move.Y;
            this.endAngle.Angle = EndAngle;

            tlt.Angle = StartAngle;
            move = tlt.Transform(new Point(Width + startAngle.Width / 2 +md, this.Height * 0.5 + startAngle.Height / 2));


            this.startAngle.X = move.X;
            this.startAngle.Y = move.Y;
            this.startAngle.Angle = StartAngle;
            // The local center has moved to the new (Radius, Radius), so rec2 is projected again
            // onto the inner circle around it.
            RelocationRec2();

        }
        #endregion
        #endregion
        #endregion
        /// <summary>
        /// Collects the five handles so that Init, DeInit and the loop below can treat them alike;
        /// each handle gets this control as its Container.
        /// </summary>
        public DorderixCoverCircle()
        {
            InitializeComponent();
            childControlList.Add(Move);
            childControlList.Add(startAngle);
            childControlList.Add(endAngle);
            childControlList.Add(rec1);
            childControlList.Add(rec2);
            foreach (IArea item in childControlList)
            {
                item.Container = this;
            }
        }
        /// <summary>
        /// Unhooks the scale handlers and the grandparent's MouseMove handler, then closes
        /// PathFillColor's context menu if one is set.
        /// </summary>
        public void Dispose()
        {
            this.DeInit();
            if (parent != null)
            {
                parent.MouseMove -= this.zparent_MouseMove;
            }
            if (this.PathFillColor.ContextMenu != null)
            {
                this.PathFillColor.ContextMenu.IsOpen = false;
            }

        }
        /// <summary>
        /// The five handle controls, in the order Move, startAngle, endAngle, rec1, rec2.
        /// </summary>
        private List<Control> childControlList = new List<Control>();
        /// <summary>
        /// Name of the handle being dragged; zparent_MouseMove switches on it, so the handle names
        /// must match its case labels.
        /// </summary>
        private string curType = "";//移动类型
        private IArea curControl = null;//当前控件
        /// <summary>
        /// Last stroke thickness computed by OnScaleChange; it also scales the snap thresholds in
        /// zparent_MouseMove (5·Scale for the inner radius, 2·Scale degrees for the angles).
        /// </summary>
        private double Scale = 1;//缩放比例
        /// <summary>
        /// Cached value of the "cwidth" resource; 0 means it has not been read yet.
        /// </summary>
        private double _CWidth = 0;
        /// <summary>
        /// Extra gap added to the distance of the angle handles beyond the circle's right edge
        /// before rotation.
        /// </summary>
        private double md = 0;
        /// <summary>
        /// Shared by every geometry calculation; each use sets CenterX, CenterY and Angle just
        /// before Transform, so reordering those lines changes the results.
        /// </summary>
        private RotateTransform tlt = new RotateTransform();
        /// <summary>
        /// Set once the first radius has placed rec1; until then there is no old offset to rescale.
        /// </summary>
        private bool recInited = false;
        /// <summary>
        /// Set once the first inner radius has placed rec2; after that, inner-radius changes keep
        /// rec2's direction.
        /// </summary>
        private bool recInited2 = false;
        /// <summary>
        /// 矩形大小
        /// </summary>
        public double CWidth
        {
            get
            {
                // FindResource searches the element tree and application resources and throws if
                // the key is missing; if the resource value itself is 0, it is looked up again on
                // every read.
                if (this._CWidth == 0)
                {
                   this._CWidth=(double)this.FindResource("cwidth");
                }
                return this._CWidth;
            }
        }
        #region 初次的方法
        /// <summary>
        /// Subscribes each handle and this control to the owner's scale changes; calling it twice
        /// without DeInit in between subscribes twice.
        /// </summary>
        public void Init()
        {

            if (owner != null)
            {
                foreach (IArea item in childControlList)

                {
                    owner.OnScaleChange += new DorderixImageView.ScaleChanged(item.OnScaleChange);
                }
                owner.OnScaleChange += new DorderixImageView.ScaleChanged(OnScaleChange);
            }
        }
        public void DeInit()
        {
            if (owner != null)
            {

                foreach (IArea item in childControlList)
                {
                    // A new delegate with the same target and method compares equal, so this
                    // removes the one added by Init.
                    owner.OnScaleChange -= new DorderixImageView.ScaleChanged(item.OnScaleChange);
                }
                owner.OnScaleChange -= new DorderixImageView.ScaleChanged(OnScaleChange);
            }
        }
        /// <summary>
        /// Keeps the outline thickness constant on screen at any zoom: ScaleX 2 with a Tag of 1.5
        /// gives 1 / 2 / 1.5 ≈ 0.33. A Tag that is not a double counts as 1, and sender must be a
        /// ScaleTransform.
        /// </summary>
        public void OnScaleChange(object sender, Object Tag)
        {

            double tscale = 1;
            if (Tag is double)
            {
                tscale = (double)Tag;
            }
            double ScaleThickness = 1 / ((ScaleTransform)sender).ScaleX / tscale;
            Scale = ScaleThickness;

            this.PathFillColor.StrokeThickness = ScaleThickness;
            this.PathFillColor2.StrokeThickness = ScaleThickness;
            this.bd.BorderThickness = new Thickness(ScaleThickness);
            Border b = this.bd;
            // The negative margin extends the border outward by the same amount as its thickness.
            b.Margin = new Thickness(-ScaleThickness);
        }
        #endregion
        #region 外部绘制

        #region 属性
        /// <summary>
        /// Static drawing state shared by all instances, so one rubber-band circle exists at a
        /// time; Owner is null whenever no drawing is in progress.
        /// </summary>
        public static DorderixImageView Owner { get; set; }
        /// <summary>
        /// Circle center; it is compared with e.GetPosition(Owner.SourceImage), so both must be in
        /// the same coordinates.
        /// </summary>
        private static Point MouseDownPoint { get; set; }
        /// <summary>
        /// Set by the first mouse move; a release without any move adds no region.
        /// </summary>
        private static bool IsMoved { get; set; }
        public static Path substitute;
        private static EllipseGeometry ellipseGeometry;
        #endregion
        #region 初始化
        /// <summary>
        /// 完成替代
        /// </summary>
        public static void DoFinishSubstitute()
        {
            // Ends a drawing without adding a region: removes the temporary path, releases
            // capture, unhooks the three handlers and clears the static state.
            if (Owner == null) return;
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnScaleChange -= new DorderixImageView.ScaleChanged(OnScaleChangeSubstitute);
            Owner.OnDrawRoi_MouseMoveChange -= OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_MouseUpChange -= OnDrawROISubstitute_MouseUp;
            Owner = null;
            substitute = null;
            ellipseGeometry = null;

        }
        /// <summary>
        /// 初始化替代
        /// </summary>
        /// <param name="view"></param>
        /// <param name="mouseDownPoint"></param>
        public static void InitSubstitute(DorderixImageView view, Point mouseDownPoint)
        {
            // Starts a drawing: hooks the view's scale, mouse-move and mouse-up events, then adds
            // a temporary path whose stroke thickness already compensates for the view's current
            // zoom.
            Owner = view;
            Owner.OnScaleChange += new DorderixImageView.ScaleChanged(OnScaleChangeSubstitute);
            Owner.OnDrawRoi_MouseMoveChange += new DorderixImageView.DrawRoi_MouseMoveChange(OnDrawROISubstitute_MouseMove);
            Owner.OnDrawRoi_MouseUpChange += new DorderixImageView.DrawRoi_MouseUpChange(OnDrawROISubstitute_MouseUp);
            MouseDownPoint = mouseDownPoint;
            substitute = new Path();
            ellipseGeometry = new EllipseGeometry();
            substitute.Data = ellipseGeometry;
            substitute.Stroke = SubstituteBrush;
            substitute.StrokeThickness = 1 / (Owner.sfr.ScaleX * Owner.ViewScale);
            IsMoved = false;
            Owner.AddROIChild(substitute);

        }
        /// <summary>
        /// 缩放比例改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="Tag"></param>
        public static void OnScaleChangeSubstitute(object sender, Object Tag)
        {
            // Same thickness formula as OnScaleChange, applied to the temporary path.
            double tscale = 1;
            if (Tag is double)
            {
                tscale = (double)Tag;
            }
            double ScaleThickness = 1 / ((ScaleTransform)sender).ScaleX / tscale;
            substitute.StrokeThickness = ScaleThickness;
        }
        #endregion
        #region 鼠标事件
        /// <summary>
        /// 移动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnDrawROISubstitute_MouseMove(object sender, MouseEventArgs e)
        {
            // Grows the temporary circle so its edge follows the mouse; the radius is the distance
            // from the mouse-down point, e.g. down at (10,10) and mouse at (13,14) gives 5.
            if (Owner == null) return;
            if (Owner.SourceImage.Source == null) return;
            if (!IsMoved) IsMoved = true;
            Point mousemove = e.GetPosition(Owner.SourceImage);

            // Only the mouse point is clamped into the image; a circle around a center near the
            // border can still extend past it.
            if (mousemove.X < 0) mousemove.X = 0;
            if (mousemove.Y < 0) mousemove.Y = 0;
            if (mousemove.X > Owner.SourceImage.Width) mousemove.X = Owner.SourceImage.Width;
            if (mousemove.Y > Owner.SourceImage.ActualHeight) mousemove.Y = Owner.SourceImage.ActualHeight;

            ellipseGeometry.Center = MouseDownPoint;
            double r = Math.Sqrt(
              (mousemove.X - MouseDownPoint.X) * (mousemove.X - MouseDownPoint.X) +
              (mousemove.Y - MouseDownPoint.Y) * (mousemove.Y - MouseDownPoint.Y));
            ellipseGeometry.RadiusX = r;
            ellipseGeometry.RadiusY = r;
        }
        /// <summary>
        /// 鼠标弹起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnDrawROISubstitute_MouseUp(object sender, MouseEventArgs e)
        {
            // Finishes a drawing: unhooks the handlers and, if the mouse moved, converts the
            // circle to image pixels and adds it as a new region parameter.
            if (Owner == null) return;
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnScaleChange -= new DorderixImageView.ScaleChanged(OnScaleChangeSubstitute);
            Owner.OnDrawRoi_MouseUpChange -= OnDrawROISubstitute_MouseUp;
            Owner.OnDrawRoi_MouseMoveChange -= OnDrawROISubstitute_MouseMove;
            if (IsMoved)
            {
                #region 添加画椭圆
                // Reuses the parameter object the view supplies for this ROI type, or creates a
                // new one when it returns none.
                DorderixCoverCircleRoiParameter supcc = Owner.DoGetExtendROIParam(RoiUIType.DorderixCoverCircleRoi) as DorderixCoverCircleRoiParameter;
                if (supcc == null) supcc = new DorderixCoverCircleRoiParameter();
                Point tp = ellipseGeometry.Center;
                // Converts display to image pixels and shifts by half a pixel: center (201,101) at
                // Radio 2 becomes (100,50).
                tp.X=tp.X / Owner.Radio - 0.5;
                    tp.Y= tp.Y / Owner.Radio - 0.5;

                supcc.CenterPoint = tp;
                // A new region starts with no inner radius.
                supcc.Radius = ellipseGeometry.RadiusX / Owner.Radio;
                supcc.MinRadius = 0;
                supcc.Sign = true;
                Owner.RoiList.Add(supcc);
                #endregion
            }
            // Clearing the statics ends this drawing; InitSubstitute has to run again before the
            // next one.
            Owner = null;
            substitute = null;
            ellipseGeometry = null;
        }
        #endregion
        #region 六边形事件
        /// <summary>
        /// 时间捕获
        /// </summary>
        /// <param name="rectangleArea"></param>
        /// <param name="e"></param>
        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
            // Called by a handle when it is pressed. Mouse capture routes move and up events to
            // this control even outside it, and MouseMove then bubbles up to the grandparent's
            // handler.
            isDragging = true;
            curType = rectangleArea.Name;
            curControl = rectangleArea as IArea;
            this.CaptureMouse();

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The drag handler is attached once to the grandparent in the visual tree, so drag
            // positions are measured in that element's coordinates and compared directly with
            // CenterPoint.
            if (parent == null)
            {
                parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                parent.MouseMove += new MouseEventHandler(this.zparent_MouseMove);
            }
        }
        /// <summary>
        /// Applies the current drag to the geometry, chosen by the name of the pressed handle;
        /// nothing happens unless Doth has started a drag.
        /// </summary>
        private void zparent_MouseMove(object sender, MouseEventArgs e)
        {

            double radius = 0;
            double angle = 0;
            if (isDragging)
            {

                Point p2 = e.GetPosition(parent);
                switch (curType)
                {

                    case "Move":

                        // For Move, the new center is where the handle's middle would be: mouse
                        // (300,200) grabbed at CurPoint (4,6) on a 20×20 handle gives top 204 and
                        // left 306, which are then clamped to the parent's size.
                        double top;
                        double left;

                        top = p2.Y - Move.CurPoint.Y + Move.Height / 2;

                        left = p2.X - Move.CurPoint.X + Move.Width / 2;


                        if (top < 0) top = 0;
                        if (left < 0) left = 0;

                        if (top > parent.ActualHeight) top = parent.ActualHeight;

                        if (left > parent.ActualWidth) left = parent.ActualWidth;

                        this.CenterPoint = new Point(left, top);
                        break;
                    case "rec1":

                        top = p2.Y - rec1.CurPoint.Y + rec1.Height / 2;
                        left = p2.X - rec1.CurPoint.X + rec1.Width / 2;
                        if (top < 0) top = 0;
                        if (left < 0) left = 0;

                        if (top > parent.ActualHeight) top = parent.ActualHeight;
                        if (left > parent.ActualWidth) left = parent.ActualWidth;
                        // The outer radius is the distance from the center to the handle's middle;
                        // setting Radius runs OnChangRadius, which updates Canvas.Top and
                        // Canvas.Left before they are read below.
                        radius = Math.Sqrt((left - this.CenterPoint.X) * (left - this.CenterPoint.X) + (top - this.CenterPoint.Y) * (top - this.CenterPoint.Y));
                        this.Radius = radius;

                        // Converts canvas to local coordinates, so the handle sits under the
                        // pointer instead of at the spot RelocationRec1 computed.
                        top = top - (double)this.GetValue(Canvas.TopProperty);
                        left = left - (double)this.GetValue(Canvas.LeftProperty);


                        this.rec1.X = left;
                        this.rec1.Y = top;
                        // The inner radius is pulled in so that it stays no larger than the outer
                        // one.
                        if (this.Radius < this.MinRadius)
                        {
                            this.MinRadius = this.Radius;

                        }

                        break;
                    case "rec2":

                        top = p2.Y - rec2.CurPoint.Y + rec2.Height / 2;
                        left = p2.X - rec2.CurPoint.X + rec2.Width / 2;
                        radius = Math.Sqrt((left - this.CenterPoint.X) * (left - this.CenterPoint.X) + (top - this.CenterPoint.Y) * (top - this.CenterPoint.Y));



                        // Past the outer edge, the point is projected onto the outer circle along
                        // the direction from the center to the mouse, and the inner radius is
                        // capped at Radius.
                        if (radius > this.Radius)
                        {
                            top = this.CenterPoint.Y + Radius * (p2.Y - this.CenterPoint.Y) / radius - rec2.CurPoint.Y + rec2.Height / 2;
                            left = this.CenterPoint.X + Radius * (p2.X - this.CenterPoint.X) / radius - rec2.CurPoint.X + rec2.Width / 2;

                            radius = this.Radius;
                        }
                        // MinRadius is set before rec2's position, so the placement made by
                        // RelocationRec2 inside OnChangMinRadius is overwritten by the pointer
                        // position.
                        this.MinRadius = radius;
                        top = top - (double)this.GetValue(Canvas.TopProperty);
                        left = left - (double)this.GetValue(Canvas.LeftProperty);

                        this.rec2.X = left;
                        this.rec2.Y = top;
                        // Radii under 5·Scale snap to zero and park rec2 at the center; with Scale
                        // 0.5 the threshold is 2.5.
                        if (this.MinRadius < 5*Scale)
                        {
                            this.MinRadius = 0;
                            this.rec2.X = this.Width / 2;
                            this.rec2.Y = this.Height / 2;
                        }
                        break;
                    case "endAngle":

                        // Atan2 with y pointing down gives a clockwise angle in degrees, matching
                        // RotateTransform; eangle corrects for where inside the handle it was
                        // grabbed, because the handle is offset from the ray by half its height.
                        angle = Math.Atan2(p2.Y - this.CenterPoint.Y, p2.X - this.CenterPoint.X) * 180 / Math.PI;
                        double eangle = Math.Atan2(this.endAngle.Height - endAngle.CurPoint.Y, this.Width / 2 + endAngle.CurPoint.X) * 180 / Math.PI;
                       
                        this.EndAngle = angle + eangle;
                        // Within 2·Scale degrees of the start angle, the end angle snaps equal to
                        // it, which switches the fill to PathFillColor2.
                        if (Math.Abs(this.EndAngle - StartAngle) < 2 * Scale)
                        {
                            this.EndAngle = this.StartAngle;
                        }
                        break;
                    case "startAngle":

                        angle = Math.Atan2(p2.Y - this.CenterPoint.Y, p2.X - this.CenterPoint.X) * 180 / Math.PI;
                        // Works like the endAngle case, but the correction is subtracted because
                        // this handle sits below the ray rather than above it.
                        double sangle = Math.Atan2(this.startAngle.CurPoint.Y, this.Width/ 2 + this.startAngle.CurPoint.X) * 180 / Math.PI;
                       
                        this.StartAngle = angle -sangle;
                        if (Math.Abs(this.EndAngle - StartAngle) < 2 * Scale)
                        {
                            this.StartAngle = this.EndAngle;
                        }
                        break;

                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// 鼠标进入时显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Handles are shown only while the pointer is over the control.
            rec1.Opacity = 1;
            rec2.Opacity = 1;
            startAngle.Opacity = 1;
            endAngle.Opacity = 1;
            Move.Opacity = 1;
        }
        /// <summary>
        /// 鼠标离开时不显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            rec1.Opacity = 0;
            rec2.Opacity = 0;
            startAngle.Opacity = 0;
            endAngle.Opacity = 0;
            Move.Opacity = 0;

        }
        /// <summary>
        /// 回发大小改变（AOI内部使用）
        /// 在引起环发生改变后 进行回发
        /// </summary>
        public void DoCallBack()
        {
            // The subscriber receives the DataContext, not this control.
            if (OnTheSizeChange != null)
            {
                OnTheSizeChange(this.DataContext);
            }
        }
        /// <summary>
        /// 鼠标弹起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {

            // Ends a drag: clears the handle's pressed state, reports the new size and then
            // releases capture; a MouseUp without a drag does nothing.
            if (isDragging)
            {
                curControl.IsPressed = false;
                isDragging = false;
                DoCallBack();

                this.ReleaseMouseCapture();

            }
        }
        /// <summary>
        /// 鼠标左键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Selection goes through the ROIContainer's service when the control sits in one, and
            // otherwise through the owner view's.
            if (this.ownerCanvas != null && this.ownerCanvas is ROIContainer)
            {
                (this.ownerCanvas as ROIContainer).SelectionService.RoiSelected(this.DataContext);
            }
            else
            {
                owner.SelectionService.RoiSelected(this.DataContext);
            }

            this.Focus();
            // While no handle drag is active, the click is raised again on the owner's SourceImage
            // and reported through DoRoiClick.
            if (!this.isDragging)
            {
                owner.SourceImage.RaiseEvent(e);
                owner.DoRoiClick(this, e);
            }

        }

        #endregion
        #endregion
    }
}
