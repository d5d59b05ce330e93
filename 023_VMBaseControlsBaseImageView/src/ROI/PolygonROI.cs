/*
 * Lets the user draw a polygon region of interest with the mouse, then move the whole polygon or
 * single vertices by dragging. Drawing runs through static handlers that Draw attaches to the
 * parent. Single left clicks fix vertices, mouse moves drag a trailing vertex, and right clicks
 * undo one. A double click sets a flag that the next button release reads to convert the points to
 * image units, create the ROI data object and detach the handlers. Once shown, the control keeps
 * PolygonPoints in image units, mirrors them into Points, and sizes and places its bounding
 * container from them times ControlToImageRadio.
 */
using Apps.Localization;
using Apps.UIHelper.Extern;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using VM.Controls;
using System.CodeDom.Compiler;
using System.Windows.Markup;
using System.Windows.Controls;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// Ties this control to ROI data of type IPolygonROI, the interface the finished drawing is
    /// cast to.
    /// </summary>
    [ROIDisplayForInterfaceType(typeof(IPolygonROI))]
    public class PolygonROI : ROIControlBase
    {
        /// <summary>
        /// Preview polygon shared by the static drawing handlers; it is null outside a drawing
        /// session, which makes the move and left-button handlers return at once.
        /// </summary>
        private static PolygonROISubstitute ROISubstitute;

        /// <summary>
        /// 多边形最大点个数
        /// </summary>
        public static int MaxPolygonPointNum { get; set; } = 32;

        /// <summary>
        /// Number of preview points, counting the trailing one that follows the mouse; it drops to
        /// 0 once right clicks have undone every vertex, and the next left click then starts a new
        /// point list.
        /// </summary>
        private static int PolygonPointCount = 0;

        /// <summary>
        /// Set by a finishing double click and read by the next left button release, which builds
        /// the ROI.
        /// </summary>
        private static bool isDrawFinished = false;

        /// <summary>
        /// True once a single left click has been taken since Draw; a double click only ends the
        /// drawing while it is set, and ending clears it.
        /// </summary>
        private static bool isDrawOnePoint = false;

        static PolygonROI()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PolygonROI), new FrameworkPropertyMetadata(typeof(PolygonROI)));
        }

        #region 鼠标画ROI过程


        /// <summary>
        /// 画ROI开始，按下鼠标创建ROI
        /// </summary>
        /// <param name="parent">创建之后加入ROI容器（用于管理一组ROI）</param>
        /// <param name="roiDataType">ROI输出数据类型（同时决定绘制图案形状）</param>
        public new static void Draw(FrameworkElement parent, Type roiDataType)
        {
            // Static state left from any earlier session is cleared before a new one starts.
            isDrawFinished = false;
            isDrawOnePoint = false;
            PolygonPointCount = 0;
            BaseBeforeDraw(parent, roiDataType);

            // The preview starts with two points at mouseOffset: the first is the fixed start
            // vertex and the second trails the mouse, so the count begins at 2.
            ROISubstitute = new PolygonROISubstitute();
            ROISubstitute.Points = new PointCollection();
            ROISubstitute.Points.Add(mouseOffset);
            ROISubstitute.Points.Add(mouseOffset);
            PolygonPointCount = 2;

            BaseAfterDraw(ROISubstitute, parent);

            // The four handlers stay attached to the parent until the drawing finishes in
            // Parent_MouseLeftButtonUp.
            parent.MouseMove += Parent_MouseMove;
            parent.MouseLeftButtonUp += Parent_MouseLeftButtonUp;
            parent.MouseLeftButtonDown += Parent_MouseLeftButtonDown;
            parent.MouseRightButtonUp += Parent_MouseRightButtonUp;
        }

        /// <summary>
        /// Removes the point just before the trailing one. Example: [A, B, T] with count 3 becomes
        /// [A, T] with count 2, and T stays at index count - 1 for the move handler. When the count
        /// falls to 0 nothing is removed, and moves stop updating the preview.
        /// </summary>
        private static void Parent_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PolygonPointCount > 0)
            {
                //右键松开撤消刚刚点击的一个点
                PolygonPointCount--;
                if (PolygonPointCount > 0)
                {
                    ROISubstitute.Points.RemoveAt(PolygonPointCount - 1);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Moves the trailing point, at index PolygonPointCount - 1, to the cursor so the preview's
        /// last edge follows the mouse.
        /// </summary>
        private static void Parent_MouseMove(object sender, MouseEventArgs e)
        {
            if (ROISubstitute == null)
            {
                return;//异常结束绘画
            }
            if (PolygonPointCount > 0)
            {
                //如果已经开始绘画，(PolygonPointCount <=0)意味着已经点击了右键，已经绘制完成

                var movePoint = e.GetPosition(sender as IInputElement);
                ROISubstitute.Points[PolygonPointCount - 1] = movePoint;
            }
        }

        private static void Parent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ROISubstitute == null)
            {
                return;//异常结束绘画
            }
            var roiItemsPage = sender as ROIItemsPage;
            if (e.ClickCount == 1)
            {
                //鼠标单击记录一个点
                var maxPoint = MaxPolygonPointNum;

                var iVBox = roiItemsPage.GetParent<ImageViewBox>();
                if (iVBox != null)
                {
                    // A positive CustomMaxPointNum attached to the ImageViewBox overrides
                    // MaxPolygonPointNum; 0 or less keeps the static limit.
                    int customMaxPoint = (int)iVBox.GetValue(PolygonROIAttach.CustomMaxPointNumProperty);
                    if (customMaxPoint > 0)
                    {
                        maxPoint = customMaxPoint;
                    }
                }
                // The limit is crossed by a click made when the count, including the trailing
                // point, already exceeds maxPoint. Example with 32: count 33 > 32, the warning
                // shows, the count goes to 32, and the point before the trailing one is removed.
                if (PolygonPointCount > maxPoint)
                {
                    // The handler is detached, the drawing flag cleared and mouse capture released
                    // while the warning is shown, and all three are restored after it returns.
                    roiItemsPage.MouseLeftButtonDown -= Parent_MouseLeftButtonDown;

                    var imageViewBox = roiItemsPage.GetParent<ImageViewBox>();
                    imageViewBox.IsDrawingOfROI = false;//临时允许交互
                    roiItemsPage.ReleaseMouseCapture();

                    DorderixMessageBox.Show(AppLocalizationService.GetLang("多边形点数不超过") + " " + maxPoint, MessageIcons.Warning, false);

                    imageViewBox.IsDrawingOfROI = true;//恢复禁止交互
                    roiItemsPage.CaptureMouse();

                    roiItemsPage.MouseLeftButtonDown += Parent_MouseLeftButtonDown;

                    PolygonPointCount--;
                    ROISubstitute.Points.RemoveAt(ROISubstitute.Points.Count - 2);
                    return;
                }

                isDrawOnePoint = true;//取消第二次画的特判
                // A count of 0 means right clicks undid every vertex: a fresh list is started at
                // the click, and the drawing flag and mouse capture are set again.
                if (PolygonPointCount == 0)
                {
                    //没有画之前记录初始点、启用交互范围，允许连续绘画
                    var clickPoint = e.GetPosition(sender as IInputElement);
                    ROISubstitute.Points = new PointCollection();
                    ROISubstitute.Points.Add(clickPoint);
                    PolygonPointCount++;

                    var imageViewBox = roiItemsPage.GetParent<ImageViewBox>();
                    imageViewBox.IsDrawingOfROI = true;//禁止交互
                    roiItemsPage.CaptureMouse();
                }
                // Duplicating the last point fixes it as a vertex and adds a new trailing point at
                // the same spot; from an empty start this gives 2 points.
                ROISubstitute.Points.Add(ROISubstitute.Points.Last());//当前点击同时视为后续一个点
                PolygonPointCount++;//初始为2个点
            }
            else if (isDrawOnePoint && PolygonPointCount > 3)
            {
                //(当前图形存在多边形的点) 鼠标左键连续点击两次结束
                isDrawOnePoint = false;
                // A double click first sends a single click that adds a duplicate point, and this
                // ClickCount 2 press removes it. Example: [A, B, C, T] at count 4 grows to 5 on
                // the first press and returns to 4 here; requiring more than 3 leaves at least
                // three vertices, the minimum OnPolygonPointsChanged accepts.
                isDrawFinished = true;

                //删除最后一点
                ROISubstitute.Points.RemoveAt(ROISubstitute.Points.Count - 1);
                PolygonPointCount--;
            }
        }

        private static void Parent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ROISubstitute == null)
            {
                return;//异常结束绘画
            }
            // Only the release after a finishing double click completes the drawing; other
            // releases do nothing.
            if (isDrawFinished)
            {
                //仍需处理一次坐标转换
                var points = ROISubstitute.Points;
                // Points go from control to image units by dividing by ControlToImageRadio and
                // subtracting 0.5, the inverse of ChangeContainerPosition. Example: ratio 2 and
                // control x 21 give 21 / 2 - 0.5 = 10.
                double radio = ROISubstitute.ControlToImageRadio;

                //接口类型,绘制形状
                var roi = Activator.CreateInstance(drawRoiType) as IPolygonROI;
                // When the created ROI has no collection, a new one gets the converted points.
                if (roi.PolygonPoints == null)
                {
                    ObservableCollection<Point> newPoints = new ObservableCollection<Point>();
                    foreach (var item in points)
                    {
                        newPoints.Add(new Point(item.X / radio - 0.5, item.Y / radio - 0.5));
                    }
                    roi.PolygonPoints = newPoints;

                }
                else
                {
                    // An existing collection is cleared and refilled in place, so holders of that
                    // collection see the new points.
                    roi.PolygonPoints.Clear();
                    var Points = points.Select(p => new Point(p.X / radio - 0.5, p.Y / radio - 0.5));
                    foreach (var item in Points)
                    {
                        roi.PolygonPoints.Add(new Point(item.X, item.Y));
                    }

                }

                // Handlers are detached before BaseFinishDraw and ROISubstitute is nulled after
                // it, so later events on the parent no longer drive this drawing.
                var parent = sender as FrameworkElement;
                parent.MouseMove -= Parent_MouseMove;
                parent.MouseLeftButtonUp -= Parent_MouseLeftButtonUp;
                parent.MouseLeftButtonDown -= Parent_MouseLeftButtonDown;
                parent.MouseRightButtonUp -= Parent_MouseRightButtonUp;

                BaseFinishDraw(ROISubstitute, parent, roi);
                ROISubstitute = null;
            }
        }

        #endregion
        #region 依赖属性


        /// <summary>
        /// Width of the vertices' bounding box in control units, set by ChangeContainerSize.
        /// </summary>
        public double ContainerWidth
        {
            get { return (double)GetValue(ContainerWidthProperty); }
            set { SetValue(ContainerWidthProperty, value); }
        }

        public static readonly DependencyProperty ContainerWidthProperty =
            DependencyProperty.Register("ContainerWidth", typeof(double), typeof(PolygonROI), new PropertyMetadata(0d));


        /// <summary>
        /// Height of the bounding box in control units, set together with ContainerWidth.
        /// </summary>
        public double ContainerHeight
        {
            get { return (double)GetValue(ContainerHeightProperty); }
            set { SetValue(ContainerHeightProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ContainerHeight.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ContainerHeightProperty =
            DependencyProperty.Register("ContainerHeight", typeof(double), typeof(PolygonROI), new PropertyMetadata(0d));






        /// <summary>
        /// Vertices in image units; a collection must hold at least three points when assigned.
        /// Changes drive the container size and position and the Points copy.
        /// </summary>
        public ObservableCollection<Point> PolygonPoints
        {
            get { return (ObservableCollection<Point>)GetValue(PolygonPointsProperty); }
            set { SetValue(PolygonPointsProperty, value); }
        }

        public static readonly DependencyProperty PolygonPointsProperty =
            DependencyProperty.Register("PolygonPoints", typeof(ObservableCollection<Point>), typeof(PolygonROI), new PropertyMetadata(null, new PropertyChangedCallback(OnPolygonPointsChanged)));

        /// <summary>
        /// Moves the weak collection-changed subscription from the old collection to the new one. A
        /// new collection with fewer than three points throws ArgumentException before anything is
        /// updated; a null new value only detaches.
        /// </summary>
        private static void OnPolygonPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var roi = d as PolygonROI;
            if (e.OldValue != null)
            {
                CollectionChangedEventManager.RemoveHandler(e.OldValue as INotifyCollectionChanged, roi.PolygonPoints_CollectionChanged);
            }
            if (e.NewValue is ObservableCollection<Point> newPointCollection)
            {
                if (newPointCollection.Count < 3)
                {
                    throw new ArgumentException("PolygonPoints Invalid");
                }
                roi.ChangeContainerSize();
                roi.ChangeContainerPosition();
                // Points gets its own copy of the vertices, kept in step afterwards by
                // PolygonPoints_CollectionChanged and the drag code.
                roi.Points = new PointCollection(newPointCollection);
                CollectionChangedEventManager.AddHandler(newPointCollection, roi.PolygonPoints_CollectionChanged);
            }
        }
        /// <summary>
        /// Every change to PolygonPoints recomputes the container; only a Replace, as raised by
        /// ChangePoint, is also written into Points.
        /// </summary>
        private void PolygonPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ChangeContainerSize();
            ChangeContainerPosition();
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        // The old value is found in Points by equality; with equal points only
                        // the first match is updated. Add, Remove and Move leave Points unchanged.
                        var index = Points.IndexOf((Point)e.OldItems[i]);
                        if (index >= 0)
                        {
                            Points[index] = (Point)e.NewItems[i];
                        }
                    }
                    // Rects is assigned in OnApplyTemplate, so it is null before the template is
                    // applied.
                    Rects?.CalculateSize();
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    break;
            }
        }

        public PointCollection Points
        {
            get { return (PointCollection)GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }

        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points", typeof(PointCollection), typeof(PolygonROI), new PropertyMetadata(null));


        #endregion
        #region 拖动交互

        /// <summary>
        /// Template parts found in OnApplyTemplate; all three share Move_MouseLeftButtonDown.
        /// </summary>
        private Grid move;
        private System.Windows.Shapes.Polygon mPolygon;
        /// <summary>
        /// Last cursor position relative to parent, advanced on every move so each offset is
        /// measured from the previous event.
        /// </summary>
        private Point clickPoint;
        private ImageViewItemsPage parent;
        private MoveAreaPage Rects;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing or differently typed part makes the cast null and the subscription after
            // it throws, so the template must contain move, Rects and mPolygon.
            move = this.Template.FindName("move", this) as Grid;
            move.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            Rects = this.Template.FindName("Rects", this) as MoveAreaPage;
            Rects.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            mPolygon = Template.FindName("mPolygon", this) as System.Windows.Shapes.Polygon;
            mPolygon.MouseLeftButtonDown += Move_MouseLeftButtonDown;
            parent = this.GetParent<ImageViewItemsPage>();
        }

        /// <summary>
        /// Starts a drag on the pressed part: the press position is recorded, the mouse captured,
        /// and the move and release handlers attached for this drag only; marking the event handled
        /// stops its routing here.
        /// </summary>
        private void Move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var frame = sender as FrameworkElement;
            clickPoint = e.GetPosition(parent);
            frame.CaptureMouse();
            frame.MouseMove += Move_MouseMove;
            frame.MouseLeftButtonUp += Move_MouseLeftButtonUp;
            e.Handled = true;
        }
        private void Move_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var frame = sender as FrameworkElement;
            var currentPoint = e.GetPosition(parent);
            // The offset is turned from control to image units. Example: ratio 2 and a 10 pixel
            // move give 5 image units.
            var offSet = (currentPoint - clickPoint) / ControlToImageRadio;

            // The element's Name picks the behaviour: mPolygon moves every vertex, Rects only the
            // selected one, and any other part, such as move, returns without updating clickPoint.
            switch (frame.Name)
            {
                case "mPolygon":
                    for (int i = 0; i < PolygonPoints.Count; i++)
                    {
                        ChangePoint(i, offSet);
                    }
                    ChangeContainerPosition();
                    mPolygon.InvalidateMeasure();
                    mPolygon.InvalidateVisual();
                    // Copying by index makes Points match PolygonPoints even where vertices are
                    // equal and the by-value update in PolygonPoints_CollectionChanged touched
                    // only the first.
                    for (int i = 0; i < PolygonPoints.Count; i++)
                    {
                        Points[i] = PolygonPoints[i];
                    }
                    Rects.InvalidateMeasure();
                    break;
                case "Rects":

                    int index = Rects.SelectedIndex;
                    ChangePoint(index, offSet);
                    break;
                default:
                    return;
            }
            clickPoint = currentPoint;
        }
        /// <summary>
        /// Shifts one vertex by replacing it, which raises a Replace notification and so updates
        /// the container and Points.
        /// </summary>
        private void ChangePoint(int index, Vector offSet)
        {
            var regModifyX = PolygonPoints[index].X + offSet.X;
            var regModifyY = PolygonPoints[index].Y + offSet.Y;
            PolygonPoints[index] = new Point(regModifyX, regModifyY);
        }
        private void ChangePosition(int index)
        {
            var reverseModifyX = PolygonPoints[index].X;
            var reverseModifyY = PolygonPoints[index].Y;
            mPolygon.Points[index] = new Point(reverseModifyX, reverseModifyY);

            ChangeContainerSize();
            ChangeContainerPosition();
            mPolygon.InvalidateMeasure();
            mPolygon.InvalidateVisual();
            Rects.InvalidateMeasure();
        }

        /// <summary>
        /// Ends the drag and reports the change once through DataChangedCommand, with DataContext
        /// as the parameter, if a command is set.
        /// </summary>
        private void Move_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var frame = sender as FrameworkElement;
            frame.MouseMove -= Move_MouseMove;
            frame.MouseLeftButtonUp -= Move_MouseLeftButtonUp;
            frame.ReleaseMouseCapture();
            DataChangedCommand?.Execute(DataContext);
        }
        #endregion 拖动交互

        /// <summary>
        /// The container depends on ControlToImageRadio, so a ratio change recomputes it; a
        /// StrokeThickness change raises notifications for the two computed thickness properties,
        /// which raise none of their own.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            switch (e.Property.Name)
            {
                case "ControlToImageRadio":
                    ChangeContainerSize();
                    ChangeContainerPosition();
                    break;
                case "StrokeThickness":
                    OnPropertyChanged("MoveRectMargin");
                    OnPropertyChanged("NegativeStrokeThickness");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Negative of HotStrokeThickness, used by MoveRectMargin.
        /// </summary>
        public double NegativeStrokeThickness
        {
            get { return -1 * HotStrokeThickness; }
        }

        /// <summary>
        /// The same margin on all four sides: dwidth times the negated thickness.
        /// </summary>
        public Thickness MoveRectMargin
        {
            get { return new Thickness(dwidth * NegativeStrokeThickness); }
        }

        /// <summary>
        /// Bounding box of the vertices scaled to control units. Example: (10,20), (30,20), (20,50)
        /// at ratio 2 give width 40 and height 60. Min and Max throw on an empty collection.
        /// </summary>
        private void ChangeContainerSize()
        {
            if (PolygonPoints == null)
            {
                ContainerWidth = 0;
                ContainerHeight = 0;
                return;
            }

            var minX = PolygonPoints.Min(p => p.X);
            var maxX = PolygonPoints.Max(p => p.X);
            var minY = PolygonPoints.Min(p => p.Y);
            var maxY = PolygonPoints.Max(p => p.Y);
            ContainerWidth = (maxX - minX) * ControlToImageRadio;
            ContainerHeight = (maxY - minY) * ControlToImageRadio;
        }

        /// <summary>
        /// Top-left of the bounding box in control units, adding 0.5 before scaling; the example
        /// above at ratio 2 gives (21, 41).
        /// </summary>
        private void ChangeContainerPosition()
        {
            if (PolygonPoints == null)
            {
                ContainerPosition = new Point();
                return;
            }
            var posX = (PolygonPoints.Min(p => p.X) + 0.5) * ControlToImageRadio;
            var posY = (PolygonPoints.Min(p => p.Y) + 0.5) * ControlToImageRadio;
            ContainerPosition = new Point(posX, posY);
        }
    }
}
