/*
 * A WPF cross marker that the user places by left-clicking on an owning DorderixImageView.
 * RegisterRoi must run first: it stores the owner, subscribes to its mouse and scale events and
 * adds the control. A click is clamped to the image, divided by the owner's Radio and stored in X
 * and Y. The change callbacks for X and Y multiply by Radio again to place the cross's center on
 * the Canvas. Scale changes shrink the stroke and size so the cross keeps a constant on-screen
 * size. Each click writes the point into a DorderixCrossParameter for the owner.
 */
using Apps.Interface;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// DorderixCross.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixCross : UserControl, IDisposable
    {
        /// <summary>
        /// Base stroke thickness and point size at a scale of 1; size is the base side length.
        /// </summary>
        private static double width = 2;
        /// <summary>
        /// Set by RegisterRoi; the X/Y callbacks and every handler dereference it.
        /// </summary>
        private DorderixImageView owner;
        private static double size = 30;

        /// <summary>
        /// Detaches only the scale handler; the mouse handlers are removed by UnRegisterRoi.
        /// </summary>
        public void Dispose()
        {
            if (owner != null)
            {
                owner.OnScaleChange -= owner_OnScaleChange;
            }
        }
        /// <summary>
        /// Ensures the control is added to the owner only once, whether by RegisterRoi or by the
        /// first click.
        /// </summary>
        private bool IsAdded = false;
        public DorderixCross()
        {
            InitializeComponent();
            Width = size;
            Height = size;
        }

        public static readonly DependencyProperty ThickProperty = DependencyProperty.Register("Thick", typeof(Thickness), typeof(DorderixCross), new PropertyMetadata(new Thickness(width)));
        public Thickness Thick
        {
            get { return (Thickness)GetValue(ThickProperty); }
            set { SetValue(ThickProperty, value); }
        }

        public static readonly DependencyProperty PointSizeProperty = DependencyProperty.Register("PointSize", typeof(double), typeof(DorderixCross), new PropertyMetadata(width));
        public double PointSize
        {
            get { return (double)GetValue(PointSizeProperty); }
            set { SetValue(PointSizeProperty, value); }
        }

        /// <summary>
        /// double.MinValue marks an unset position, so the callback runs only once a different
        /// value is assigned.
        /// </summary>
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(DorderixCross), new PropertyMetadata(double.MinValue, OnXChanged));
        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }
        private  static void OnXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCross).ChangeX();
        }
        void ChangeX()
        {
            // Example: X=100, Radio=0.5, Width=30 gives left=50-15=35, centering the cross on the
            // point. An infinite product, such as double.MinValue times a Radio above 1, leaves
            // Canvas.Left unchanged.
            double left = X * owner.Radio - Width / 2;
            if (!double.IsInfinity(left))
            {
                SetValue(Canvas.LeftProperty, left);
            }
        }

        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(DorderixCross), new PropertyMetadata(double.MinValue, OnYChanged));
        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }
        private  static void OnYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCross).ChangeY();
        }
        void ChangeY()
        {
            // Same as ChangeX, using Height for the centering offset.
            double top = Y * owner.Radio - Height / 2;
            if (!double.IsInfinity(top))
            {
                SetValue(Canvas.TopProperty, top);
            }
        }
        public void RegisterRoi(DorderixImageView imageView)
        {
            owner = imageView;
            if (owner != null)
            {
                owner.PrepareRawRoi(RoiUIType.DorderixTool);
                owner.MouseLeftButtonDown += owner_MouseLeftButtonDown;
                owner.OnDrawRoi_MouseUpChange += owner_OnDrawRoi_MouseUpChange;
                owner.OnScaleChange += owner_OnScaleChange;
            }
            if (IsAdded == false)
            {
                owner?.AddChild(this);
                IsAdded = true;
            }
        }

        /// <summary>
        /// A double Tag is an extra factor, otherwise 1. Example: ScaleX 2 and Tag 1.5 give a rate
        /// of 3, so thickness becomes 2/3 and size 10, which still shows as 2 and 30 on screen.
        /// </summary>
        void owner_OnScaleChange(object sender, object Tag)
        {
            double rawScale = 1;
            if (Tag is double)
            {
                rawScale = (double)Tag;
            }
            double _rate = ((sender as ScaleTransform).ScaleX) * rawScale;
            Thick = new Thickness(width / _rate);
            PointSize = width / _rate;
            this.Width = size / _rate;
            this.Height = size / _rate;
            // The half-size offset changed, so the position must be recomputed.
            ChangeX();
            ChangeY();
        }
        void owner_OnDrawRoi_MouseUpChange(object sender, MouseEventArgs e)
        {
            owner.SourceImage.ReleaseMouseCapture();
        }

        void owner_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsAdded == false)
            {
                owner.AddChild(this);
                IsAdded = true;
            }
            // The control is added even when no image is loaded, but no point is placed.
            if (owner.SourceImage.Source == null)
                return;

            Point p = e.GetPosition(owner.SourceImage);

            // Clicks left of or above the image give negative coordinates, which are raised to 0.
            if (p.X < 0)
                p.X = 0;
            if (p.Y < 0)
                p.Y = 0;
            //constant point to image edge
            if (p.X > owner.SourceImage.Width)
                p.X = owner.SourceImage.Width;
            if (p.Y > owner.SourceImage.ActualHeight)
                p.Y = owner.SourceImage.ActualHeight;
            // Dividing by Radio undoes the multiplication in ChangeX; each assignment triggers
            // repositioning.
            X = (p.X / owner.Radio);
            Y = (p.Y / owner.Radio);

            // Reuses the owner's existing parameter for this tool if there is one, otherwise
            // creates one.
            DorderixCrossParameter param = owner.DoGetExtendROIParam(RoiUIType.DorderixTool) as DorderixCrossParameter;
            if (param == null)
            {
                param = new DorderixCrossParameter();
            }
            param.PointX = this.X;
            param.PointY = this.Y;
            owner.ChangeRoiCount(param);
        }

        /// <summary>
        /// Undoes the preparation and mouse subscriptions; the scale handler stays until Dispose
        /// and the control remains added.
        /// </summary>
        public void UnRegisterRoi()
        {
            if (owner != null)
            {
                owner.UnPrepareRawRoi();
                owner.MouseLeftButtonDown -= owner_MouseLeftButtonDown;
                owner.OnDrawRoi_MouseUpChange -= owner_OnDrawRoi_MouseUpChange;
            }
        }
    }
}
