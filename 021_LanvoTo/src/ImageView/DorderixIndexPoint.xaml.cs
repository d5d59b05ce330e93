/*
 * A WPF marker control for a single point ROI (region of interest) drawn on a DorderixImageView. A
 * static path adds new points: InitSubstitute hooks the view's mouse-up. On release,
 * OnDrawROISubstitute_MouseUp converts the cursor position to image coordinates and adds a
 * DorderixIndexPointRoiParameter to the view's RoiList. Each instance keeps two center properties
 * in sync: CenterPoint in zoomed display coordinates and TCenterPoint in unzoomed image
 * coordinates. CenterPoint drives Canvas.Left/Top. Dragging runs from left-button down (select,
 * capture), through the grandparent's MouseMove (move the center), to mouse up (release,
 * callback). Scale changes resize the marker so its on-screen size stays fixed.
 */
using Apps.Interface;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.ComponentModel;

namespace LanvoTo.ImageView
{
    public partial class DorderixIndexPoint : DorderixROIBase, RectangleRoi, IDisposable, INotifyPropertyChanged
    { 

        /// <summary>
        /// 大小变化
        /// </summary>
        /// <param name="Param"></param>
        public delegate void SizeChange(object Param);

        /// <summary>
        /// Invoked by DoCallBack with the DataContext when a drag ends, so listeners receive the
        /// ROI data rather than the control.
        /// </summary>
        public SizeChange OnTheSizeChange;

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Shared by every instance. It is non-null only between InitSubstitute and the mouse-up or
        /// DoFinishSubstitute that ends one substitute draw, so one such draw runs at a time.
        /// </summary>
        public static DorderixImageView Owner { get; set; }

        private static Point MouseDownPoint { get; set; }

        private static bool IsMoved { get; set; }

        private string curType = "";
        private IArea curControl = null;

       
        /// <summary>
        /// 边长
        /// </summary>
        private double InitWidth; 
         
        public DorderixIndexPoint()
        { 
            InitializeComponent();
        }

        /// <summary>
        /// 单次绘制完 要删除
        /// </summary>
        public static void DoFinishSubstitute()
        {
            // Undoes InitSubstitute without adding any ROI.
            if (Owner == null)
                return;
            Owner.IsDrawRoi = false;
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnDrawRoi_MouseUpChange -= OnDrawROISubstitute_MouseUp;
            Owner = null;
        }

        public static void InitSubstitute(DorderixImageView view, Point mouseDownPoint)
        {
            Owner = view;
            Owner.OnDrawRoi_MouseUpChange += OnDrawROISubstitute_MouseUp;
            MouseDownPoint = mouseDownPoint;
            IsMoved = false;
        }

        public static void OnDrawROISubstitute_MouseUp(object sender, MouseEventArgs e)
        {
            if (Owner == null)
                return;
            Owner.IsDrawRoi = false;
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnDrawRoi_MouseUpChange -= OnDrawROISubstitute_MouseUp;
             
            var roiParam= new DorderixIndexPointRoiParameter();
            // The position is divided by Radio and 0.5 is subtracted, the inverse of
            // OnTCenterPointChanged: with Radio 2, a release at (21,41) stores (10,20).
            Point originPoint = e.GetPosition(Owner.SourceImage);
            originPoint.X = originPoint.X / Owner.Radio - 0.5;
            originPoint.Y = originPoint.Y / Owner.Radio - 0.5;
            roiParam.CenterPoint = originPoint;
            Owner.RoiList.Add(roiParam);
            // Clearing Owner makes any further call return at the null check above.
            Owner = null;
        }

        public FrameworkElement parent { get; set; }
        private void pointControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (parent == null)
            {
                // Takes the grandparent in the visual tree as the surface that tracks drag
                // movement. The null check means it subscribes once, and Dispose unsubscribes.
                parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                parent.MouseMove += zparent_MouseMove;
            }

            // Recorded here so OnScaleChange can divide the unzoomed size by the current scale.
            InitWidth = this.Width;

            // Width is set only while still zero, but Height is always reset. When the division
            // yields infinity, the unscaled size is used.
            if (view.Width == 0)
            {
                if (System.Double.IsInfinity (this.Width/Scale))
                    view.Width = this.Width;
                else
                view.Width = this.Width / Scale;
            }

            if (System.Double.IsInfinity(this.Height / Scale))
                view.Height = this.Height;
            else
            view.Height = this.Height / Scale;
        }

        private void zparent_MouseMove(object sender, MouseEventArgs e)
        {
            double ctop = 0, cleft = 0;
            if (isDragging)
            {
                Point curPoint = e.GetPosition(parent);
                switch (curType)
                {
                    case "userControl":
                        // CurPoint is the grab offset inside the control, so the grab point stays
                        // under the cursor. With a 10x10 marker grabbed at (2,3) and the cursor at
                        // (100,50), the center is (103,52) and Canvas.Left becomes 98.
                        ctop = curPoint.Y - CurPoint.Y + Height / 2;
                        cleft = curPoint.X - CurPoint.X + Width / 2;
                        if (ctop < 0)
                            ctop = 0;
                        if (cleft < 0)
                            cleft = 0;
                        // The center is clamped to the parent's bounds, so up to half of the
                        // marker can lie outside them.
                        if (ctop > parent.ActualHeight)
                            ctop = parent.ActualHeight;
                        if (cleft > parent.ActualWidth)
                            cleft = parent.ActualWidth;

                        CenterPoint = new Point(cleft, ctop);
                        break;
                }
            }
        }
         

        #region TPoint

        /// <summary>
        /// 未放大状态的值
        /// </summary>
        public Point TCenterPoint
        {
            get { return (Point)GetValue(TCenterPointProperty); }
            set { SetValue(TCenterPointProperty, value); }
        }
        public static readonly DependencyProperty TCenterPointProperty =
            DependencyProperty.Register("TCenterPoint",
            typeof(Point), typeof(DorderixIndexPoint), new PropertyMetadata(new Point(0.0, 0.0), OnTCenterPointChanged));


        private static void OnTCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Point position = (Point)e.NewValue;
            // Maps image coordinates to display coordinates: with Radio 2, (10,20) becomes
            // (21,41). owner must be set before this property changes.
            var scale = (d as DorderixIndexPoint).owner.Radio;

            position.X = (position.X + 0.5) * scale;
            position.Y = (position.Y + 0.5) * scale;

            (d as DorderixIndexPoint).CenterPoint = position;
        }
         
        #endregion

        #region Point

        /// <summary>
        /// x,y的值 表示放大状态下的 坐标
        /// </summary>
        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }
        public static readonly DependencyProperty CenterPointProperty =
            DependencyProperty.Register("CenterPoint",
            typeof(Point), typeof(DorderixIndexPoint), new PropertyMetadata(new Point(0.0, 0.0), OnCenterPointChanged));


        private static void OnCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixIndexPoint).OnChangCenterPoint();
        }

        private void OnChangCenterPoint()
        {
            var scale = owner.Radio;
            // Setting TCenterPoint triggers OnTCenterPointChanged, which maps it back to
            // CenterPoint. WPF runs a change callback only when the value differs, so the exchange
            // ends once the mapped value matches.
            TCenterPoint = new Point(CenterPoint.X / scale - 0.5, CenterPoint.Y / scale - 0.5);
            // The center is converted to the top-left corner for Canvas layout. Infinite results
            // are skipped and the previous position is kept.
            var x = CenterPoint.X - Width / 2;
            if (!System.Double.IsInfinity(x))
            {
                SetValue(Canvas.LeftProperty, x);
            }

            x = CenterPoint.Y - Height / 2;
            if (!System.Double.IsInfinity(x))
            {
                SetValue(Canvas.TopProperty, x);
            }
        }

        #endregion

        /// <summary>
        /// 与ROI Point属性绑定
        /// </summary>
        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }
        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register("Index",
            typeof(int), typeof(DorderixIndexPoint), new PropertyMetadata(0, null));
         

        public void DoCallBack()
        {
            if (OnTheSizeChange != null)
            {
                OnTheSizeChange(DataContext);
            }
        }




        /// <summary>
        /// Acts only if a drag began in Doth. It ends the drag, notifies listeners, then releases
        /// the capture taken in Doth.
        /// </summary>
        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                isDragging = false;
                DoCallBack();

                this.ReleaseMouseCapture();
            }
        }

        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
            // Capturing the mouse keeps mouse-up on this control even when the cursor leaves it.
            // curType must be "userControl" for zparent_MouseMove to move the center.
            isDragging = true;
            curType = rectangleArea.Name;
            curControl = rectangleArea as IArea;
            this.CaptureMouse();
        }




        /// <summary>
        /// Must run after owner is set; otherwise the marker never follows zoom changes.
        /// </summary>
        public void Init()
        {
            if (owner != null)
            { 
                owner.OnScaleChange += OnScaleChange;
            }
        }

        public void OnScaleChange(object sender, object Tag)
        {
            double curScale = 1;
            if (Tag is double)
            {
                curScale = (double)Tag;
            }

            // The total scale is the transform's ScaleX times a numeric Tag, or times 1 if Tag is
            // not a double. With ScaleX 2, Tag 1.5 and InitWidth 30, Scale is 3, the stroke is 2/3
            // and the view is 10 wide, so it still looks 30 wide and 2 thick on screen.
            var scale = (sender as ScaleTransform).ScaleX * curScale;
            Scale = scale;

            // Stops before dividing by zero; the stored Scale is still 0 after this.
            if (Scale == 0)
            {
                return;
            }
            cview.StrokeThickness = 2 / Scale;

            view.Width = InitWidth / Scale;
            view.Height = view.Width;
        }



        public Point CurPoint
        {
            get;
            set;
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // When DoDragROI handles the press, no selection or drag starts here.
            if (this.DoDragROI(e))
                return;


            ROIContainer roictnr = null;

            // Selection goes through the enclosing ROIContainer when ownerCanvas is one, and
            // through the image view otherwise.
            if (ownerCanvas != null && (roictnr = ownerCanvas as ROIContainer) != null)
            {
                roictnr.SelectionService.RoiSelected(DataContext);
            }
            else
            {
                owner.SelectionService.RoiSelected(DataContext);
            }

            this.Focus();


            if (!isDragging)
            {
                // Stored relative to this control so zparent_MouseMove can keep the grab offset.
                CurPoint = e.GetPosition(this);
                Doth(this, e);

            }
        }

 

        /// <summary>
        /// Starts at 1 so sizing works before the first scale change.
        /// </summary>
        private double Scale { set; get; } = 1;

        public void Dispose()
        {
            // Clears the shared static Owner as well, so a pending substitute mouse-up on any
            // instance returns without adding a point.
            Owner = null;
            if (owner != null)
            {
                owner.OnScaleChange -= OnScaleChange;
            }

            if (parent != null)
            {
                parent.MouseMove -= zparent_MouseMove;
            }
        }
    }
}
