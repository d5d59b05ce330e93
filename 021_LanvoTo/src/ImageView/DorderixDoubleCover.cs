/*
 * A WPF canvas that acts as one region of interest made of two DorderixCover boxes, box1 and box2.
 * It keeps a width, height, origin point and angle for each box as dependency properties, so both
 * sets can take part in two-way binding, and it adds the Sign, TIsVisible and IsSelected flags.
 * The constructor routes the size-change notices from both boxes into this control's single
 * OnTheSizeChange callback, which always passes DataContext. Init, SetROITypeUI, owner and Dispose
 * each forward the same call to both boxes, box1 first.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Input;
namespace LanvoTo.ImageView
{
    /// <summary>
    /// DorderixDoubleCover.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixDoubleCover : Canvas, IDisposable, RectangleRoi
    {
        //创建属性的目的是为了达到双向绑定的目的
        public static readonly DependencyProperty WidthFirstProperty =
               DependencyProperty.Register("WidthFirst",
               typeof(double), typeof(DorderixDoubleCover),
               new PropertyMetadata(0d));

        /// <summary>
        /// The first set of properties defaults to 0 for sizes and angle and to (0,0) for the
        /// origin. A new control therefore describes an empty rectangle at the origin until values
        /// are set or bound.
        /// </summary>
        public static readonly DependencyProperty HeightFirstProperty =
         DependencyProperty.Register("HeightFirst",
         typeof(double), typeof(DorderixDoubleCover),
         new PropertyMetadata(0d));


        public static readonly DependencyProperty OriginPointFirstProperty =
            DependencyProperty.Register("OriginPointFirst",
            typeof(Point), typeof(DorderixDoubleCover), new
            PropertyMetadata(new Point(0f, 0f)));


        public static readonly DependencyProperty AngleFirstProperty =
            DependencyProperty.Register("AngleFirst",
            typeof(double), typeof(DorderixDoubleCover), new
            PropertyMetadata(0d));


        /// <summary>
        /// The second set mirrors the first but has its own storage, so writing a First property
        /// never changes the matching Second one.
        /// </summary>
        public static readonly DependencyProperty WidthSecondProperty =
              DependencyProperty.Register("WidthSecond",
              typeof(double), typeof(DorderixDoubleCover),
              new PropertyMetadata(0d));

        public static readonly DependencyProperty HeightSecondProperty =
         DependencyProperty.Register("HeightSecond",
         typeof(double), typeof(DorderixDoubleCover),
         new PropertyMetadata(0d));


        public static readonly DependencyProperty OriginPointSecondProperty =
            DependencyProperty.Register("OriginPointSecond",
            typeof(Point), typeof(DorderixDoubleCover), new
            PropertyMetadata(new Point(0f, 0f)));


        public static readonly DependencyProperty AngleSecondProperty =
            DependencyProperty.Register("AngleSecond",
            typeof(double), typeof(DorderixDoubleCover), new
            PropertyMetadata(0d));

        /// <summary>
        /// 正负环
        /// </summary>
        public static readonly DependencyProperty SignProperty =
           DependencyProperty.Register("Sign",
           typeof(bool?), typeof(DorderixDoubleCover), new
           PropertyMetadata(true));


        /// <summary>
        /// This defaults to true and has no change callback. Setting it only stores the value, and
        /// any visible effect comes from whatever binds to it.
        /// </summary>
        public static readonly DependencyProperty TIsVisibleProperty =
            DependencyProperty.Register("TIsVisible", typeof(bool), typeof(DorderixDoubleCover),
           new PropertyMetadata(true) { PropertyChangedCallback = null });


        /// <summary>
        /// This defaults to false and also has no change callback.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
         DependencyProperty.Register("IsSelected", typeof(bool), typeof(DorderixDoubleCover),
        new PropertyMetadata(false) { PropertyChangedCallback = null });

    

        public delegate void SizeChange(object Param);
        /// <summary>
        /// This is a plain delegate field, not an event. Assigning to it with "=" replaces every
        /// earlier listener, while "+=" adds one more. OnBoxSizeChange and DoCallBack both read it.
        /// </summary>
        public SizeChange OnTheSizeChange;

        public delegate void FremeMouseLeftButtonDown(MouseButtonEventArgs e);
        public FremeMouseLeftButtonDown OnFremeMouseLeftButtonDown;
        /// <summary>
        /// Disposes box1 and then box2. If box1.Dispose throws, box2 is not disposed.
        /// </summary>
        public void Dispose()
        {
            box1.Dispose();
            box2.Dispose();
        }

        public double WidthFirst
        {
            get { return (double)GetValue(WidthFirstProperty); }
            set { SetValue(WidthFirstProperty, value); }
        }
        public double HeightFirst
        {
            get { return (double)GetValue(HeightFirstProperty); }
            set { SetValue(HeightFirstProperty, value); }
        }
        public Point OriginPointFirst
        {
            get { return (Point)GetValue(OriginPointFirstProperty); }
            set { SetValue(OriginPointFirstProperty, value); }
        }

        public double AngleFirst
        {
            get { return (double)GetValue(AngleFirstProperty); }
            set { SetValue(AngleFirstProperty, value); }
        }


        public double WidthSecond
        {
            get { return (double)GetValue(WidthSecondProperty); }
            set { SetValue(WidthSecondProperty, value); }
        }
        public double HeightSecond
        {
            get { return (double)GetValue(HeightSecondProperty); }
            set { SetValue(HeightSecondProperty, value); }
        }
        public Point OriginPointSecond
        {
            get { return (Point)GetValue(OriginPointSecondProperty); }
            set { SetValue(OriginPointSecondProperty, value); }
        }

        public double AngleSecond
        {
            get { return (double)GetValue(AngleSecondProperty); }
            set { SetValue(AngleSecondProperty, value); }
        }
        /// <summary>
        /// Sign is nullable, so it can hold true, false or null. Its registered default is true.
        /// </summary>
        public bool? Sign
        {
            get { return (bool?)GetValue(SignProperty); }
            set { SetValue(SignProperty, value); }
        }
        public bool TIsVisible
        {
            get { return (bool)GetValue(TIsVisibleProperty); }
            set { SetValue(TIsVisibleProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// The getter reads only box1. The setter writes to both boxes, so they match only while
        /// owner is changed through this property.
        /// </summary>
        public DorderixImageView owner
        {
            get
            {
                return box1.owner;
            }
            set
            {
                box1.owner = value;
                box2.owner = value;
            }
        }
        public DorderixDoubleCover()
        {
            // InitializeComponent builds box1 and box2 from the markup. The subscriptions below
            // must run after it, because before that call the fields are still null.
            InitializeComponent();
            // Both boxes share one handler. A change in either box raises the same
            // OnTheSizeChange, and the listener cannot tell which box changed.
            box1.OnTheSizeChange += new DorderixCover.SizeChange(OnBoxSizeChange);
            box2.OnTheSizeChange += new DorderixCover.SizeChange(OnBoxSizeChange);
        }

        void OnBoxSizeChange(object Param)
        {
            // This sends DataContext instead of the box's Param. Like DoCallBack it does nothing
            // when no listener is set.
            if (this.OnTheSizeChange != null)
            {
                this.OnTheSizeChange(DataContext);
            }
        }

        /// <summary>
        /// Raises the same notification as a box change, with DataContext as the argument, and does
        /// nothing when no listener is assigned.
        /// </summary>
        public void DoCallBack()
        {
            if (OnTheSizeChange != null)
            {
                OnTheSizeChange(DataContext);
            }
        }
        /// <summary>
        /// Calls Init on box1 and then on box2, with no state of its own.
        /// </summary>
        public void Init()
        {
            box1.Init();
            box2.Init();
        }

        /// <summary>
        /// Gives both boxes the same ROI type so the pair always shows the same style.
        /// </summary>
        internal void SetROITypeUI(ROITypeUIEnum ROITypeUI)
        {
            box1.SetROITypeUI(ROITypeUI);
            box2.SetROITypeUI(ROITypeUI);
        }

        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
   
        }
    }
}
