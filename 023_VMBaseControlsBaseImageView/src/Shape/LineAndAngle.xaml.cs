/*
 * Draws two lines and the angle between them around the lines' intersection, with two arc end
 * points, a sweep direction and a rotated label. Image-space coordinates come in through
 * dependency properties, and each one shares the PositionChanged callback. That callback raises
 * the matching "R" (Ratio-scaled) notification and then rebuilds the arm vectors, arc points,
 * label angle, label position and sweep direction in one pass. Derived values are plain properties
 * raised through INotifyPropertyChanged for the markup to bind. Ratio maps image units to control
 * units, while ScaleRatio only divides stroke thickness, font size and the label's vertical shift.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.Shape
{
    /// <summary>
    /// LineAndAngle.xaml 的交互逻辑
    /// </summary>
    public partial class LineAndAngle : Control , INotifyPropertyChanged
    {
        /// <summary>
        /// Added to every image coordinate before scaling, so a point lands on the centre of its
        /// pixel: X = 10 with Ratio 2 gives (10 + 0.5) * 2 = 21.
        /// </summary>
        private const Double offset = 0.5;
        /// <summary>
        /// Length of each arc arm and of the label vector before scaling; the drawn length is
        /// VectorLenth * Ratio, e.g. 50 at Ratio 2.
        /// </summary>
        private const Double VectorLenth=25;
        /// <summary>
        /// Unscaled label font size, used both to measure the label text and as the base of FSize.
        /// </summary>
        private const Double TextFontSize = 14;

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public Double Ratio
        {
            get { return (Double)this.GetValue(RatioProperty); }
            set { this.SetValue(RatioProperty, value); }
        }

        public static readonly DependencyProperty RatioProperty =
            DependencyProperty.Register("Ratio", typeof(Double), typeof(LineAndAngle),
            new PropertyMetadata((Double)1, new PropertyChangedCallback(RatioChanged)));

        /// <summary>
        /// Besides resizing the arc, every Ratio-dependent property must be re-raised here, because
        /// the R getters compute from Ratio and have no setters of their own to notify.
        /// </summary>
        private static void RatioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineAndAngle control = d as LineAndAngle;
            // The arc radius grows with Ratio in the same way as the arm vectors computed in
            // OnPositionChanged, so the arc meets the arm end points: Ratio 2 gives a 50 by 50
            // ArcSize.
            Double s = VectorLenth*(Double)e.NewValue;
            control.ArcSize = new Size(s, s);
            control.OnPropertyChanged("Line1Point1XR");
            control.OnPropertyChanged("Line1Point1YR");
            control.OnPropertyChanged("Line1Point2XR");
            control.OnPropertyChanged("Line1Point2YR");
            control.OnPropertyChanged("Line2Point1XR");
            control.OnPropertyChanged("Line2Point1YR");
            control.OnPropertyChanged("Line2Point2XR");
            control.OnPropertyChanged("Line2Point2YR");
            control.OnPropertyChanged("IntersectionXR");
            control.OnPropertyChanged("IntersectionYR");
            // Rebuilds the arm vectors and label at the new scale, since they are cached in fields
            // and do not recompute on read.
            control.OnPositionChanged();
        }

        public Double ScaleRatio
        {
            get { return (Double)this.GetValue(ScaleRatioProperty); }
            set { this.SetValue(ScaleRatioProperty, value); }
        }

        public static readonly DependencyProperty ScaleRatioProperty =
            DependencyProperty.Register("ScaleRatio", typeof(Double), typeof(LineAndAngle),
            new PropertyMetadata((Double)1, new PropertyChangedCallback(ScaleRatioChanged)));

        private static void ScaleRatioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineAndAngle control = d as LineAndAngle;
            control.OnScaleRatioChanged();

        }
        /// <summary>
        /// ScaleRatio leaves geometry alone and only changes stroke and font size and the label
        /// offset, so only those are refreshed.
        /// </summary>
        private void OnScaleRatioChanged()
        {
            OnPropertyChanged("StrokeThicknessR");
            OnPropertyChanged("FSize");
            ChangeTextPosition();
        }

        /// <summary>
        /// Places the label at the intersection plus the bisector vector, then moves it up by one
        /// and a half times the measured text height; the text measured is Angle followed by a
        /// degree sign, in the control's font at TextFontSize. Reads textVector, so it gives a
        /// current result only after OnPositionChanged has set that field.
        /// </summary>
        private void ChangeTextPosition()
        {
            Size s = DrawShapeHelper.GetTextDisplayWidth(Angle.ToString() + "°", FontFamily, FontStyle, FontWeight, FontStretch, TextFontSize);
            Point p = new Point(IntersectionXR, IntersectionYR);
            // The shift is (0, 3 * height) / 2 * Ratio / ScaleRatio; a text height of 20 with
            // Ratio 1 and ScaleRatio 2 moves the label up by 15.
            TextPoint = p + textVector - new Vector(0, s.Height * 3) / 2 * Ratio / ScaleRatio;
        }

        public Brush Stroke
        {
            get { return (Brush)this.GetValue(StrokeProperty); }
            set { this.SetValue(StrokeProperty, value); }
        }
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(LineAndAngle), new PropertyMetadata(null));
        
        public Double StrokeThickness
        {
            get { return (Double)this.GetValue(StrokeThicknessProperty); }
            set { this.SetValue(StrokeThicknessProperty, value); }
        }
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(Double), typeof(LineAndAngle), new PropertyMetadata((Double)1));
        
        public Double Angle
        {
            get { return (Double)this.GetValue(AngleProperty); }
            set { this.SetValue(AngleProperty, value); }
        }

        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(Double), typeof(LineAndAngle),
            new PropertyMetadata((Double)0, new PropertyChangedCallback(AngleChanged)));

        private static void AngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        private Size arcSize;

        /// <summary>
        /// Font size divided by ScaleRatio: ScaleRatio 2 gives 7.
        /// </summary>
        public Double FSize
        {
            get { return TextFontSize / ScaleRatio; }
        }
        public Size ArcSize
        {
           
            get
            {
                return this.arcSize;
            }
            set
            {
                if (this.arcSize != value)
                {
                    this.arcSize = value;
                    OnPropertyChanged("ArcSize");
                }
            }
        }

        /// <summary>
        /// Stroke thickness divided by ScaleRatio, the same way as FSize.
        /// </summary>
        public Double StrokeThicknessR
        {
            get { return StrokeThickness / ScaleRatio; }
        }

        /// <summary>
        /// Each R property is an image coordinate shifted by offset and multiplied by Ratio; they
        /// are read-only and are notified from RatioChanged or from the shared PositionChanged
        /// callback.
        /// </summary>
        public Double Line1Point1XR{get{return (Line1Point1X+offset)*Ratio;}}
        public Double Line1Point1YR { get { return (Line1Point1Y + offset) * Ratio; } }
        public Double Line1Point2XR { get { return (Line1Point2X + offset) * Ratio; } }
        public Double Line1Point2YR { get { return (Line1Point2Y + offset) * Ratio; } }

        public Double Line2Point1XR { get { return (Line2Point1X + offset) * Ratio; } }
        public Double Line2Point1YR { get { return (Line2Point1Y + offset) * Ratio; } }
        public Double Line2Point2XR { get { return (Line2Point2X + offset) * Ratio; } }
        public Double Line2Point2YR { get { return (Line2Point2Y + offset) * Ratio; } }

        public Double IntersectionXR { get { return (IntersectionX + offset) * Ratio; } }
        public Double IntersectionYR { get { return (IntersectionY + offset) * Ratio; } }

        private Point line1ArcPoint;
        public Point Line1ArcPoint
        {

            get
            {
                return this.line1ArcPoint;
            }
            set
            {
                if (this.line1ArcPoint != value)
                {
                    this.line1ArcPoint = value;
                    OnPropertyChanged("Line1ArcPoint");
                }
            }
        }

        private Point line2ArcPoint;
        public Point Line2ArcPoint
        {

            get
            {
                return this.line2ArcPoint;
            }
            set
            {
                if (this.line2ArcPoint != value)
                {
                    this.line2ArcPoint = value;
                    OnPropertyChanged("Line2ArcPoint");
                }
            }
        }

        private Point textPoint;
        public Point TextPoint
        {

            get
            {
                return this.textPoint;
            }
            // Raises TextPointX and TextPointY rather than TextPoint, so only bindings to those
            // two components update.
            set
            {
                if (this.textPoint != value)
                {
                    this.textPoint = value;
                    OnPropertyChanged("TextPointX");
                    OnPropertyChanged("TextPointY");
                    
                }
            }
        }

        public Double TextPointX
        {
            get{return TextPoint.X;}
        }
        public Double TextPointY
        {
            get { return TextPoint.Y; }
        }

        private Double textAngle;
        public Double TextAngle
        {
            get { return textAngle; }
            set
            {
                if (textAngle != value)
                {
                    textAngle = value;
                    OnPropertyChanged("TextAngle");
                }
            }
        }

        private SweepDirection sD;
        public SweepDirection SD
        {
            get { return sD; }
            set
            {
                if (sD != value)
                {
                    sD = value;
                    OnPropertyChanged("SD");
                }
            }
        }
        
        /// <summary>
        /// Arm vectors in control units, each VectorLenth * Ratio long, kept between
        /// recalculations; textVector is also read by ChangeTextPosition when only ScaleRatio
        /// changes.
        /// </summary>
        private Vector line1Vector = new Vector(0, 0);
        private Vector line2Vector = new Vector(0, 0);
        private Vector textVector = new Vector(0, 0);

        private static void PositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineAndAngle control = d as LineAndAngle;
            control.OnPositionChanged(e);
        }
        /// <summary>
        /// The order matters: both arm vectors must exist before the arc points and the bisector
        /// are built, and textVector must be stored before ChangeTextPosition reads it.
        /// </summary>
        private void OnPositionChanged()
        {
            // Leaves the previous arc and label in place while the intersection is not a number.
            if (Double.IsNaN(this.IntersectionXR) || Double.IsNaN(this.IntersectionYR)) return;

            // The direction uses raw image coordinates; offset cancels out in the difference and
            // Ratio is applied after normalising. If both end points coincide, Normalize divides
            // zero by zero, and the NaN check below stops the update.
            line1Vector = new Vector(Line1Point2X - Line1Point1X, Line1Point2Y - Line1Point1Y);
            line1Vector.Normalize();
            line1Vector *= Ratio * VectorLenth;
            if (Double.IsNaN(line1Vector.X) || Double.IsNaN(line1Vector.Y)) return;

            line2Vector = new Vector(Line2Point2X - Line2Point1X, Line2Point2Y - Line2Point1Y);
            line2Vector.Normalize();
            line2Vector *= Ratio * VectorLenth;
            if (Double.IsNaN(line2Vector.X) || Double.IsNaN(line2Vector.Y)) return;

            Point p = new Point(this.IntersectionXR, this.IntersectionYR);
            Line1ArcPoint = p + line1Vector;
            Line2ArcPoint = p + line2Vector;

            // The sum of two equal-length arm vectors points along the bisector of the angle
            // between them; it is rescaled to the same arm length so the label sits just as far
            // from the intersection.
            textVector = line1Vector + line2Vector;
            textVector.Normalize();
            textVector *= Ratio * VectorLenth;
            // Degrees from the +X axis to the bisector, in the range -180 to 180.
            TextAngle = Vector.AngleBetween(new Vector(1, 0), textVector);
            ChangeTextPosition();

            if (Vector.CrossProduct(line1Vector, line2Vector) < 0)
            {
                SD = SweepDirection.Counterclockwise;
            }
            else
            {
                SD=SweepDirection.Clockwise;
            }
        }

        private void OnPositionChanged(DependencyPropertyChangedEventArgs e)
        {
            // Depends on the naming pattern: a property named Line1Point1X makes this raise
            // Line1Point1XR, so a renamed coordinate property also needs its R property renamed.
            OnPropertyChanged(e.Property.Name + "R");
            OnPositionChanged();
        }


        public Double Line1Point1X
        {
            get { return (Double)this.GetValue(Line1Point1XProperty); }
            set { this.SetValue(Line1Point1XProperty, value); }
        }

        public static readonly DependencyProperty Line1Point1XProperty =
            DependencyProperty.Register("Line1Point1X", typeof(Double), typeof(LineAndAngle),
            new PropertyMetadata((Double)0, new PropertyChangedCallback(PositionChanged)));


        public Double Line1Point1Y
        {
            get { return (Double)this.GetValue(Line1Point1YProperty); }
            set { this.SetValue(Line1Point1YProperty, value); }
        }

        public static readonly DependencyProperty Line1Point1YProperty =
            DependencyProperty.Register("Line1Point1Y", typeof(Double), typeof(LineAndAngle),
            new PropertyMetadata((Double)0, new PropertyChangedCallback(PositionChanged)));

        public Double Line1Point2X
        {
            get { return (Double)this.GetValue(Line1Point2XProperty); }
            set { this.SetValue(Line1Point2XProperty, value); }
        }

        public static readonly DependencyProperty Line1Point2XProperty =
            DependencyProperty.Register("Line1Point2X", typeof(Double), typeof(LineAndAngle),
            new PropertyMetadata((Double)0, new PropertyChangedCallback(PositionChanged)));


        public Double Line1Point2Y
        {
            get { return (Double)this.GetValue(Line1Point2YProperty); }
            set { this.SetValue(Line1Point2YProperty, value); }
        }

        public static readonly DependencyProperty Line1Point2YProperty =
            DependencyProperty.Register("Line1Point2Y", typeof(Double), typeof(LineAndAngle),
            new PropertyMetadata((Double)0, new PropertyChangedCallback(PositionChanged)));

        public Double Line2Point1X
        {
            get { return (Double)this.GetValue(Line2Point1XProperty); }
            set { this.SetValue(Line2Point1XProperty, value); }
        }

        public static readonly DependencyProperty Line2Point1XProperty =
            DependencyProperty.Register("Line2Point1X", typeof(Double), typeof(LineAndAngle),
            new PropertyMetadata((Double)0, new PropertyChangedCallback(PositionChanged)));


        public Double Line2Point1Y
        {
            get { return (Double)this.GetValue(Line2Point1YProperty); }
            set { this.SetValue(Line2Point1YProperty, value); }
        }

        public static readonly DependencyProperty Line2Point1YProperty =
            DependencyProperty.Register("Line2Point1Y", typeof(Double), typeof(LineAndAngle),
            new PropertyMetadata((Double)0, new PropertyChangedCallback(PositionChanged)));

        public Double Line2Point2X
        {
            get { return (Double)this.GetValue(Line2Point2XProperty); }
            set { this.SetValue(Line2Point2XProperty, value); }
        }

        public static readonly DependencyProperty Line2Point2XProperty =
            DependencyProperty.Register("Line2Point2X", typeof(Double), typeof(LineAndAngle),
            new PropertyMetadata((Double)0, new PropertyChangedCallback(PositionChanged)));


        public Double Line2Point2Y
        {
            get { return (Double)this.GetValue(Line2Point2YProperty); }
            set { this.SetValue(Line2Point2YProperty, value); }
        }

        public static readonly DependencyProperty Line2Point2YProperty =
            DependencyProperty.Register("Line2Point2Y", typeof(Double), typeof(LineAndAngle),
            new PropertyMetadata((Double)0, new PropertyChangedCallback(PositionChanged)));

        public Double IntersectionX
        {
            get { return (Double)this.GetValue(IntersectionXProperty); }
            set { this.SetValue(IntersectionXProperty, value); }
        }

        public static readonly DependencyProperty IntersectionXProperty =
            DependencyProperty.Register("IntersectionX", typeof(Double), typeof(LineAndAngle),
            new PropertyMetadata((Double)0, new PropertyChangedCallback(PositionChanged)));


        public Double IntersectionY
        {
            get { return (Double)this.GetValue(IntersectionYProperty); }
            set { this.SetValue(IntersectionYProperty, value); }
        }

        public static readonly DependencyProperty IntersectionYProperty =
            DependencyProperty.Register("IntersectionY", typeof(Double), typeof(LineAndAngle),
            new PropertyMetadata((Double)0, new PropertyChangedCallback(PositionChanged)));


        public LineAndAngle()
        {
            InitializeComponent();
        }
    }
}
