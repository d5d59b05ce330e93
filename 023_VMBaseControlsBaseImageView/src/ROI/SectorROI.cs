using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Apps.UIHelper.Extern;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// 扇形的感兴趣区域. Drawn in page coordinates; angles are in degrees from the +X axis and run
    /// clockwise on screen, as in AnnularSectorShape.
    /// </summary>
    [ROIDisplayForInterfaceType(typeof(ISectorROI))]
    public class SectorROI : ROIControlBase
    {
        /// <summary>
        /// Shared by every instance, so only one sector can be drawn at a time.
        /// </summary>
        static SectorROISubstitute ROISubstitute;

        static SectorROI()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SectorROI), new FrameworkPropertyMetadata(typeof(SectorROI)));
        }

        /// <summary>
        /// Starts an interactive draw: the press point becomes the centre and the radius follows
        /// the cursor until release. The preview is the quarter from 0 to 90 degrees, and so is
        /// the drawn sector.
        /// </summary>
        public static void Draw(FrameworkElement parent, Type roiDataType)
        {
            BaseBeforeDraw(parent, roiDataType);

            ROISubstitute = new SectorROISubstitute();
            ROISubstitute.CenterPoint = mouseOffset;

            BaseAfterDraw(ROISubstitute, parent);

            parent.MouseMove += Parent_MouseMove;
            parent.MouseLeftButtonUp += Parent_MouseLeftButtonUp;
        }

        static void Parent_MouseMove(object sender, MouseEventArgs e)
        {
            if (ROISubstitute is null)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                IsMoved = true;
            }

            Point cur = e.GetPosition(sender as IInputElement);
            ROISubstitute.Radius = (cur - mouseOffset).Length;
        }

        static void Parent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ROISubstitute is null)
            {
                return;
            }

            // As for the circle, a click without a drag ends the draw only once the radius is
            // positive.
            if (!IsMoved && ROISubstitute.Radius > 0)
            {
                IsMoved = true;
            }

            if (IsMoved)
            {
                Point center = ROISubstitute.CenterPoint;
                double ControlToImageRadio = ROISubstitute.ControlToImageRadio;

                ISectorROI newroi = Activator.CreateInstance(drawRoiType) as ISectorROI;
                newroi.CenterPoint = new Point(center.X / ControlToImageRadio - 0.5, center.Y / ControlToImageRadio - 0.5);
                newroi.Radius = ROISubstitute.Radius / ControlToImageRadio;
                newroi.StartAngle = 0;
                newroi.EndAngle = 90;
                CompleteDraw(newroi);

                var element = sender as FrameworkElement;
                element.MouseMove -= Parent_MouseMove;
                element.MouseLeftButtonUp -= Parent_MouseLeftButtonUp;

                BaseFinishDraw(ROISubstitute, element, null);
            }
        }

        public Point SectorCenterPoint
        {
            get { return (Point)GetValue(SectorCenterPointProperty); }
            set { SetValue(SectorCenterPointProperty, value); }
        }
        public static readonly DependencyProperty SectorCenterPointProperty =
            DependencyProperty.Register("SectorCenterPoint", typeof(Point), typeof(SectorROI), new PropertyMetadata(new Point(), OnSectorChanged));

        public double SectorRadius
        {
            get { return (double)GetValue(SectorRadiusProperty); }
            set { SetValue(SectorRadiusProperty, value); }
        }
        public static readonly DependencyProperty SectorRadiusProperty =
            DependencyProperty.Register("SectorRadius", typeof(double), typeof(SectorROI), new PropertyMetadata((double)0, OnSectorChanged));

        public double MinRadius
        {
            get { return (double)GetValue(MinRadiusProperty); }
            set { SetValue(MinRadiusProperty, value); }
        }
        public static readonly DependencyProperty MinRadiusProperty =
            DependencyProperty.Register("MinRadius", typeof(double), typeof(SectorROI), new PropertyMetadata((double)0, OnSectorChanged));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }
        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(SectorROI), new PropertyMetadata((double)0, OnSectorChanged));

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }
        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register("EndAngle", typeof(double), typeof(SectorROI), new PropertyMetadata((double)0, OnSectorChanged));

        private static void OnSectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SectorROI).Refresh();
        }

        /// <summary>
        /// The template's geometry and handle positions are computed, so bindings on them learn
        /// of a change through these notifications.
        /// </summary>
        private void Refresh()
        {
            OnPropertyChanged("Center");
            OnPropertyChanged("SectorGeometry");
            OnPropertyChanged("StartHandle");
            OnPropertyChanged("EndHandle");
            OnPropertyChanged("SizeHandle");
            OnPropertyChanged("InnerHandle");
        }

        public Point Center
        {
            get { return GetControlPoint(SectorCenterPoint); }
        }

        /// <summary>
        /// Outline of the ring sector from StartAngle to EndAngle; with MinRadius 0 it is a pie.
        /// Like AnnularSectorShape, a full turn stops 0.01 degrees short, since an arc between
        /// equal points draws nothing.
        /// </summary>
        public Geometry SectorGeometry
        {
            get
            {
                double range = EndAngle - StartAngle;
                if (Math.Abs(range) >= 360)
                {
                    range = Math.Sign(range) * 359.99;
                }
                double end = StartAngle + range;
                bool isLargeArc = Math.Abs(range) > 180;
                SweepDirection wise = range < 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
                SweepDirection back = range < 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                double outer = SectorRadius * ControlToImageRadio;
                double inner = MinRadius * ControlToImageRadio;

                PathFigure figure = new PathFigure() { StartPoint = GetArcPoint(StartAngle, MinRadius), IsClosed = true };
                figure.Segments.Add(new LineSegment(GetArcPoint(StartAngle, SectorRadius), true));
                figure.Segments.Add(new ArcSegment(GetArcPoint(end, SectorRadius), new Size(outer, outer), 0, isLargeArc, wise, true));
                figure.Segments.Add(new LineSegment(GetArcPoint(end, MinRadius), true));
                figure.Segments.Add(new ArcSegment(GetArcPoint(StartAngle, MinRadius), new Size(inner, inner), 0, isLargeArc, back, true));
                return new PathGeometry(new[] { figure });
            }
        }

        public Point StartHandle
        {
            get { return GetArcPoint(StartAngle, SectorRadius); }
        }

        public Point EndHandle
        {
            get { return GetArcPoint(EndAngle, SectorRadius); }
        }

        /// <summary>
        /// The radius handles sit halfway along the outer and the inner arc.
        /// </summary>
        public Point SizeHandle
        {
            get { return GetArcPoint((StartAngle + EndAngle) / 2, SectorRadius); }
        }

        public Point InnerHandle
        {
            get { return GetArcPoint((StartAngle + EndAngle) / 2, MinRadius); }
        }

        /// <summary>
        /// Page point at the given angle and image radius from the centre.
        /// </summary>
        private Point GetArcPoint(double angle, double radius)
        {
            double a = angle * Math.PI / 180;
            return Center + new Vector(Math.Cos(a), Math.Sin(a)) * radius * ControlToImageRadio;
        }

        ImageViewItemsPage parent;
        private Point clickPoint;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Every part shares one press handler, which dispatches on the element Name during the
            // move; a press on the sector itself bubbles to "move".
            foreach (string name in new[] { "move", "SizeRect", "InnerRect", "startPoint", "endPoint" })
            {
                (Template.FindName(name, this) as FrameworkElement).MouseLeftButtonDown += Move_MouseLeftButtonDown;
            }

            parent = this.GetParent<ImageViewItemsPage>();
        }

        private void Move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var child = sender as FrameworkElement;
            clickPoint = e.GetPosition(parent);

            child.CaptureMouse();
            child.MouseMove += Move_MouseMove;
            child.MouseLeftButtonUp += Move_MouseLeftButtonUp;
            e.Handled = true;
        }

        private void Move_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var child = sender as FrameworkElement;
            Point cur = e.GetPosition(parent);
            // From the centre to the cursor, in image units; its angle is measured like the
            // sector's, clockwise from +X.
            Vector v = GetImagePoint(cur) - SectorCenterPoint;
            double angle = Math.Atan2(v.Y, v.X) * 180 / Math.PI;

            switch (child.Name)
            {
                case "move":
                    SectorCenterPoint += (cur - clickPoint) / ControlToImageRadio;
                    clickPoint = cur;
                    break;
                case "SizeRect":
                    // The outer radius is never allowed below the inner one, nor the inner above
                    // the outer.
                    SectorRadius = Math.Max(v.Length, MinRadius);
                    break;
                case "InnerRect":
                    MinRadius = Math.Min(v.Length, SectorRadius);
                    break;
                case "startPoint":
                    // Each angle handle keeps the other angle and sweeps clockwise to it, so the
                    // range stays within 0 to 360 degrees.
                    StartAngle = EndAngle - ((EndAngle - angle) % 360 + 360) % 360;
                    break;
                case "endPoint":
                    EndAngle = StartAngle + ((angle - StartAngle) % 360 + 360) % 360;
                    break;
                default:
                    break;
            }
        }

        private void Move_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var child = sender as FrameworkElement;
            child.MouseMove -= Move_MouseMove;
            child.MouseLeftButtonUp -= Move_MouseLeftButtonUp;
            child.ReleaseMouseCapture();

            // The command fires once per drag, on release.
            DataChangedCommand?.Execute(DataContext);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // A zoom change moves every page point of the sector.
            if (e.Property.Name == "ControlToImageRadio")
            {
                Refresh();
            }
        }
    }
}
