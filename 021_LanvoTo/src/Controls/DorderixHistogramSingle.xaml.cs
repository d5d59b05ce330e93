/*
 * Draws a single line chart of DataPoints inside a user control, with a draggable vertical marker
 * that picks one point and shows a label beside it. Assigning DataPoints rescales every point to
 * the control's Width and InnerHeight, keeps the result in InnerData and hands it to the drawing
 * elements. A drag starts when a child area calls Doth, which captures the mouse; later mouse
 * moves turn the pointer position into an index into InnerData through SetPozision. The fields
 * maxX, curImageX, isLeft and leftPosition are shared by these handlers, so dragging does nothing
 * until DataPoints holds more than one point.
 */
using LanvoTo.ImageView;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

namespace LanvoTo.Controls
{
    /// <summary>
    /// DorderixHistogramSingle.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixHistogramSingle : UserControl,RectangleRoi, INotifyPropertyChanged
    {
        /// <summary>
        /// Reads the "Language" resource on every get and falls back to "DefaultCH" when it is
        /// null, empty or whitespace.
        /// </summary>
        public string LangType
        {
            get
            {
                langType = VM.Utility.ResourceHelper.FindResoure("Language");
                if (string.IsNullOrWhiteSpace(langType))
                {
                    return "DefaultCH";
                }
                else
                    return langType;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        private string langType;
        private double _OuterHeight;
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so markup bound to it is
        /// not refreshed needlessly; InnerHeight works the same way.
        /// </summary>
        public double OuterHeight
        {
            get { return _OuterHeight; }
            set
            {
                if (_OuterHeight != value)
                {
                    _OuterHeight = value;
                    NotifyPropertyChanged("OuterHeight");
                }
            }
        }
        private double _InnerHeight;
        public double InnerHeight
        {
            get { return _InnerHeight; }
            set
            {
                if (_InnerHeight != value)
                {
                    _InnerHeight = value;
                    NotifyPropertyChanged("InnerHeight");
                }
            }
        }

        /// <summary>
        /// Keeps the inner area 4 units shorter than the outer one, for example 82 gives 78,
        /// matching the defaults set in Init.
        /// </summary>
        public void SetOuterHeight(double dfHeight)
        {
            OuterHeight = dfHeight;
            InnerHeight = dfHeight - 4.0;
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }



        public PointCollection DataPoints
        {
            get { return (PointCollection)GetValue(DataPointsProperty); }
            set { SetValue(DataPointsProperty, value); }
        }



        #region 蒙板绘制
        /// <summary>
        /// /蒙板内显示绘制
        /// </summary>
        PointCollection InnerData = new PointCollection();

        #endregion

        /// <summary>
        /// Label font size at startup, used as the base that Viewbox_SizeChanged scales from.
        /// </summary>
        double oldSize = 5d;
        /// <summary>
        /// Largest X and Y in DataPoints; maxX stays 0 while there is no usable data, and that
        /// blocks dragging.
        /// </summary>
        double maxX;
        double maxY;
        public DorderixHistogramSingle()
        {
            InitializeComponent();
            Init();
        }
        private void Init()
        {
            move.Container = this;
            // Must run after InitializeComponent so the label's font size from markup is the one
            // captured.
            oldSize = PointLable.FontSize;
            OuterHeight = 82;
            InnerHeight = 78;
        }
        private void Viewbox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (viewbox.ActualWidth <= 0)
                return;
            // The ratio of the canvas width to the viewbox's rendered width undoes the viewbox
            // zoom. For a canvas 256 wide shown 512 wide the scale is 0.5, so a base size of 5
            // becomes 2.5 and the label keeps the same on-screen size.
            double scale = 1 / (viewbox.ActualWidth / view.Width);
            double newFontSize = oldSize * scale;
            PointLable.FontSize = newFontSize;
        }
        bool isDragging = false;
        IArea curControl = null;
        string curType = "";



        /// <summary>
        /// Called by a child area when a drag begins; its Name selects the drag behaviour in
        /// userControl_MouseMove. Capturing the mouse keeps move events arriving even when the
        /// pointer leaves the control.
        /// </summary>
        public void Doth(FrameworkElement rectangleArea, System.Windows.Input.MouseEventArgs e)
        {
            isDragging = true;
            curType = rectangleArea.Name;
            curControl = rectangleArea as IArea;
            this.CaptureMouse();
        }

        private void userControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                isDragging = false;
                this.ReleaseMouseCapture();
            }
        }
        int curImageX = -1;
        private void userControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Positions are taken relative to view, and the marker offset plus half its width is
            // added so the marker centres on the pointer; the result is clamped to 0..255.
            if (isDragging)
            {
                Point curPoint = e.GetPosition(view);
                double left = 0;
                switch (curType)
                {
                    case "move":
                        left = curPoint.X - move.CurPoint.X + move.Width / 2;

                        if (left < 0)
                            left = 0;
                        if (left > 255)
                            left = 255;
                        if (DataPoints!=null&& DataPoints.Count > 1)
                        {
                            // With maxX at 0, scale in SetPozision would be 0 and every index
                            // would collapse to 0, so the update is skipped.
                            if (maxX > 0)
                            {
                                SetPozision(left);
                            }
                        }
                        break;
                }
            }
        }

        private bool isLeft = false;
        double leftPosition = 0;
        void SetPozision(double left)
        {
            // Maps the 0..255 drag range onto 0..maxX. For maxX 255 the scale is about 0.996, so
            // left 127 gives floor(128 × 0.996) = 127, and move.X becomes 127 / 0.996, about
            // 127.5.
            double scale = maxX / 256d;

            double curX = Math.Floor((left + 1) * scale);
            // Work is done only when the chosen index changes, so small moves within one step
            // leave the marker, line and label alone.
            if (curImageX != curX && curX >= 0 && curX <= maxX)
            {
                curImageX = (int)curX;

                move.X = curImageX / scale;
                PathLine.StartPoint = new Point(curImageX / scale, 0);
                PathLine.EndPoint = new Point(curImageX / scale, 255);

                PathCirle.Center = InnerData[curImageX];
                // Raises the label above every other child of view so the chart lines never cover
                // it.
                int index = view.Children.OfType<UIElement>().Where(x => x != PointLable).Select(x => Panel.GetZIndex(x)).Max();
                Panel.SetZIndex(PointLable, index + 1);
                leftPosition = InnerData[curImageX].X;
                // The label moves to the left of, or above, the point when it would pass 250
                // units. isLeft and leftPosition record the choice so PointLable_SizeChanged can
                // keep the label on that side.
                if (InnerData[curImageX].X + PointLable.ActualWidth > 250)
                {
                    PointLable.SetValue(Canvas.LeftProperty, InnerData[curImageX].X - PointLable.ActualWidth - 5);
                    isLeft = true;
                }
                else
                {
                    PointLable.SetValue(Canvas.LeftProperty, InnerData[curImageX].X + 5);
                    isLeft = false;
                }
                if (InnerData[curImageX].Y + PointLable.ActualHeight > 250)
                {
                    PointLable.SetValue(Canvas.TopProperty, InnerData[curImageX].Y - PointLable.ActualHeight - 5);
                }
                else
                {
                    PointLable.SetValue(Canvas.TopProperty, InnerData[curImageX].Y + 5);
                }
            }
        }

        public static readonly DependencyProperty TitleTextProperty =
            DependencyProperty.Register("TitleText", typeof(string), typeof(DorderixHistogramSingle), new PropertyMetadata(""));

        public static readonly DependencyProperty DataPointsProperty =
            DependencyProperty.Register("DataPoints", typeof(PointCollection), typeof(DorderixHistogramSingle),
            new PropertyMetadata(OnDataPointsChanged));

        private static void OnDataPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixHistogramSingle).DoDataPointsChanged();
        }

        /// <summary>
        /// Needs more than one point. Each point is scaled by Width/maxX and InnerHeight/maxY, so
        /// the largest X lands at the control's width and the largest Y at InnerHeight.
        /// </summary>
        private void DoDataPointsChanged()
        {
            maxX = 0;
            maxY = 0;
            if (DataPoints != null && DataPoints.Count > 1)
            {
                maxX = DataPoints.Max(r => r.X);
                maxY = DataPoints.Max(r => r.Y);
                // InnerData is cleared and refilled in place, and the same collection is passed to
                // polyLine.
                InnerData.Clear();
                for (int i = 0; i < DataPoints.Count; i++)
                {
                    InnerData.Add(new Point(DataPoints[i].X * this.Width / maxX, DataPoints[i].Y * InnerHeight / maxY));
                }

                pathFigure.StartPoint = InnerData[0];

                PathCirle.Center = InnerData[0];
                PointLable.SetValue(Canvas.TopProperty, InnerData[0].Y + 5);
                PointLable.SetValue(Canvas.LeftProperty, InnerData[0].X + 5);
                polyLine.Points = InnerData;
            }
            else
            {
                // With no usable data, the path, circle, label, marker and vertical line all
                // return to the origin, and the polyline is cleared.
                Point p = new Point(0, 0);

                pathFigure.StartPoint = p;

                PathCirle.Center = p;
                PointLable.SetValue(Canvas.TopProperty, p.Y);
                PointLable.SetValue(Canvas.LeftProperty, p.X);
                polyLine.Points = null;

                move.X = 0;

                PathLine.StartPoint = p;
                PathLine.EndPoint = new Point(0, this.Width);
            }
        }
        #region 添加内部数据提示
        /// <summary>
        /// When the label text changes its width, the left edge is set again so a left-placed label
        /// stays clear of the point. A right-placed label is moved to the left if its new width
        /// would pass 250.
        /// </summary>
        private void PointLable_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (isLeft)
            {
                PointLable.SetValue(Canvas.LeftProperty, leftPosition - e.NewSize.Width - 5);
            }
            else
            {
                if (leftPosition + e.NewSize.Width > 250)
                {
                    PointLable.SetValue(Canvas.LeftProperty, leftPosition - e.NewSize.Width - 5);
                }

            }
        }

        #endregion


        public void DoCallBack()
        { }
    }
}
