using Apps.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Apps.Localization;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// DorderixPath.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixPath : DorderixROIBase, IDisposable, RectangleRoi
    {
        /// <summary>
        /// Temporary polyline shown while a new path is drawn; it is static, so a new
        /// InitSubstitute clears and reuses it, and its last entry is the rubber-band point that
        /// follows the mouse.
        /// </summary>
        public static Polyline substitute = new Polyline();

        /// <summary> 左上角ROI的拖拽边长 </summary>
        public static double EdgeWidth = 30;
        /// <summary>
        /// 点的个数
        /// </summary>
        private static int PointNum = 0;
        /// <summary>
        /// 最多允许点的个数，按照这个减两就是实际点的上限
        /// </summary>
        public static int maxPathPointNum = 1000;

        /// <summary>
        /// 记录平台双击事件的时间（平台的Item定义的MouseDoubleClick事件只在双击快捷栏中间部分才触发）
        /// </summary>
        public static int doubleClickTime = 0;
        /// <summary>
        /// Set by the second click of a double click; the delayed single-click worker reads it on
        /// the UI thread and then skips its point-limit handling.
        /// </summary>
        private static bool IsDoubleClick = false;
        /// <summary>
        /// Token replaced on every single click; each delayed worker captures it when it starts and
        /// acts only if no newer click replaced it during the sleep, so at most the latest worker
        /// runs its check.
        /// </summary>
        private static object obj = new object();

        /// <summary>
        /// Cache for textThick; a Left value of 0 means it has not been loaded yet.
        /// </summary>
        private System.Windows.Thickness _textThick;
        /// <summary>
        /// theTemp1 and theTemp2 collect the rotated shift of the frame's top-left during one
        /// MouseMove; both are reset to zero at the start of each frame drag step, and the Init*
        /// helpers and the move cases add to them before the new Canvas.Left/Top is computed.
        /// </summary>
        private double theTemp1;
        private double theTemp2;
        private const double _Min = 0.0001;

        /// <summary>
        /// Callback type for OnTheSizeChange; DoCallBack passes the DataContext to it after each
        /// drag ends.
        /// </summary>
        public delegate void SizeChange(object Param);
        public SizeChange OnTheSizeChange = null;

        /// <summary>
        /// Win32 GetDoubleClickTime returns the system double-click interval in milliseconds; the
        /// single-click worker sleeps this long before deciding that no double click followed.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetDoubleClickTime")]
        public static extern int GetDoubleClickTime();

        /// <summary>
        /// Removes the owner scale subscriptions made by Init (through DeInit), the parent canvas
        /// MouseMove hook made in UserControl_Loaded, and the per-vertex handle subscriptions made
        /// in PointsDataDraw, so the owner and canvas no longer hold this control through their
        /// events.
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
                foreach (var item in squareAreas)
                {
                    owner.OnScaleChange -= item.OnScaleChange;
                }
            }
        }

        /// <summary>
        /// 获取所在的画布元素
        /// </summary>
        public static DorderixImageView Owner { get; set; }

        /// <summary>
        /// 一定提前设置Pathpoint
        /// </summary>
        /// <param name="view"></param>
        /// <param name="mouseDownPoint"></param>
        public static void InitSubstitute(DorderixImageView view, Point mouseDownPoint)
        {
            // Read at the start of each session, so a change of the system setting applies to the
            // next drawing.
            doubleClickTime = GetDoubleClickTime();//定义双击的时间范围

            // Owner is static and shared by all drawing handlers; DoFinishSubstitute sets it back
            // to null, which makes the handlers and any pending worker return early.
            Owner = view;
            // These four subscriptions make up the drawing session; each has a matching removal in
            // DoFinishSubstitute, so a session has to end there or the handlers stay attached.
            Owner.OnScaleChange += OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseMoveChange += OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_MouseDownChange += OnDrawROISubstitute_MouseDown;
            Owner.OnDrawRoi_RightMouseUpChange += OnDrawROISubstitute_RightMouseUp;
            MouseDownPoint = mouseDownPoint;
            substitute.Points.Clear();
            substitute.Stroke = SubstituteBrush;
            // Dividing by the combined zoom keeps the line about one screen pixel wide: at ScaleX
            // 2 and ViewScale 1.5 the thickness is 1/3 in image units.
            substitute.StrokeThickness = 1 / (Owner.sfr.ScaleX * Owner.ViewScale);
            substitute.Opacity = 1;
            if (Owner != null)
            {
                // The vertex limit is taken from the owner for each session and used by the click
                // checks below.
                maxPathPointNum = Owner.MaxPolygonPointNum;
            }
            // Two copies of the press point: index 0 is the first fixed vertex and index 1 is the
            // rubber-band end that MouseMove overwrites, which is why PointNum starts at 1.
            substitute.Points.Add(MouseDownPoint);
            substitute.Points.Add(MouseDownPoint);
            PointNum = 1;
            // IsMoved stays false until the first MouseMove; a double click with no movement ends
            // the session without creating a ROI.
            IsMoved = false;
            Owner.AddROIChild(substitute);
        }

        /// <summary>
        /// Start point of the current drawing session, used to seed the temporary polyline.
        /// </summary>
        private static System.Windows.Point MouseDownPoint
        {
            get;
            set;
        }

        private static bool IsMoved
        {
            get;
            set;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Subscribes the fixed handles from childControlList and this control to owner scale
            // changes; DeInit removes the same set, so the two should be called in pairs to avoid
            // duplicate subscriptions.
            if (owner != null)
            {
                foreach (IArea value in childControlList)
                {
                    owner.OnScaleChange += value.OnScaleChange;
                }
                owner.OnScaleChange += OnScaleChange;
            }
        }
        /// <summary>
        /// 清除订阅
        /// </summary>
        public void DeInit()
        {
            if (owner != null)
            {
                foreach (IArea value in childControlList)
                {
                    owner.OnScaleChange -= value.OnScaleChange;
                }
                owner.OnScaleChange -= OnScaleChange;
            }
        }
        /// <summary>
        /// 左上角矩形的固定宽度
        /// </summary>
        public double recWidth
        {
            get
            {
                // Zero means not yet loaded; the value is then read once from the resource key
                // dwidth and cached. This width is the margin kept on each side of the frame,
                // which is why sizes and the origin are offset by recWidth or twice it throughout
                // the file.
                if (_recWidth == 0)
                    _recWidth = (double)this.FindResource("dwidth");
                return _recWidth;
            }
        }
        /// <summary>
        /// 旋转矩形的固定宽度
        /// </summary>
        public double angleWidth
        {
            get
            {
                // Same lazy load-and-cache pattern as recWidth, from resource key angleWidth.
                if (_angleWidth == 0)
                    _angleWidth = (double)this.FindResource("angleWidth");
                return _angleWidth;
            }
        }
        /// <summary>
        /// 旋转矩形的固定高度
        /// </summary>
        public double angleHeight
        {
            get
            {
                // Same lazy load-and-cache pattern, from resource key angleHeight.
                if (_angleHeight == 0)
                    _angleHeight = (double)this.FindResource("angleHeight");
                return _angleHeight;
            }
        }
        /// <summary>
        /// 字体的大小
        /// </summary>
        public double textSize
        {
            get
            {
                // Same lazy load-and-cache pattern, from resource key TextForeSize.
                if (_textSize == 0)
                    _textSize = (double)this.FindResource("TextForeSize");
                return _textSize;
            }
        }

        public System.Windows.Thickness textThick
        {
            get
            {
                // Left == 0 is the not-loaded marker, so a resource thickness whose left edge is 0
                // is read again on every access.
                if (_textThick.Left == 0)
                    _textThick = (System.Windows.Thickness)this.FindResource("TextThick");
                return _textThick;
            }
        }

        /// <summary>
        /// 比例放大/缩小监听器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="Tag"></param>
        public void OnScaleChange(object sender, object Tag)
        {
            // Tag may carry an extra view scale as a double; without it only the ScaleTransform's
            // ScaleX is used.
            double temp = 1;
            if (Tag is double)
            {
                temp = (double)Tag;
            }

            // scalex is the inverse of the total zoom, so strokes and text keep a constant
            // on-screen size: at ScaleX 4 and Tag 0.5 the factor is 1/(4*0.5) = 0.5 image units
            // per screen pixel.
            double scalex = 1 / ((sender as ScaleTransform).ScaleX * temp);
            bottomText.FontSize = textSize * scalex;
            bd.BorderThickness = new Thickness(scalex);
            bd.Margin = new Thickness(-scalex);
            Path.StrokeThickness = scalex;
            // The Pathf stroke is kept at six times the visible Path stroke.
            Pathf.StrokeThickness = 6 * scalex;
            // From here temp is at least 1, so a view scale below 1 thickens the strokes above but
            // does not enlarge the handles sized below.
            if (temp < 1) temp = 1;

            // Handle thickness in image units; if recWidth is 10 and ScaleX is 2, each edge and
            // corner handle becomes 5 units, which is still 10 screen pixels.
            var increaseWidth = recWidth / ((sender as ScaleTransform).ScaleX * temp);//以bd的虚线框的边框width为基准定义四个角落

            this.angle.view.Width = angleWidth / ((sender as ScaleTransform).ScaleX * temp);
            this.angle.view.Height = angleHeight / ((sender as ScaleTransform).ScaleX * temp);

            this.left.view.Width = increaseWidth;
            this.top.view.Height = increaseWidth;
            this.right.view.Width = increaseWidth;
            this.bottom.view.Height = increaseWidth;

            this.top_left.view.Width = increaseWidth;
            this.top_left.view.Height = increaseWidth;
            this.top_right.view.Width = increaseWidth;
            this.top_right.view.Height = increaseWidth;
            this.bottom_left.view.Width = increaseWidth;
            this.bottom_left.view.Height = increaseWidth;
            this.bottom_right.view.Width = increaseWidth;
            this.bottom_right.view.Height = increaseWidth;

            // The arrow receives only the raw ScaleX, without the Tag factor.
            if (IsShowArrow)
            {
                pathArrow.SetScaleUI(owner.sfr.ScaleX);
            }
        }

        /// <summary>
        ///  修改绘制模型中间态的监听module中的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnDrawROISubstitute_MouseMove(object sender, MouseEventArgs e)
        {
            // Returns when no drawing session is active or no image is shown.
            if (Owner == null)
                return;
            if (Owner.SourceImage.Source == null) return;

            if (!IsMoved) IsMoved = true;

            //因为这里是鼠标移动，所以还不需要维护顶点集合
            Point curPoint = e.GetPosition(Owner.SourceImage);
            // Clamps the cursor into the image so the rubber-band point cannot leave it, e.g. (-5,
            // 20) becomes (0, 20).
            if (curPoint.X < 0)
                curPoint.X = 0;
            if (curPoint.Y < 0)
                curPoint.Y = 0;
            if (curPoint.X > Owner.SourceImage.Width)
                curPoint.X = Owner.SourceImage.Width;
            if (curPoint.Y > Owner.SourceImage.ActualHeight)
                curPoint.Y = Owner.SourceImage.ActualHeight;

            // Only the rubber-band point at index PointNum is moved; fixed vertices stay put. The
            // range check covers PointNum values left out of range after points were removed.
            if (PointNum < substitute.Points.Count && PointNum >= 0)
            {
                substitute.Points[PointNum] = curPoint;
            }

        }

        /// <summary>
        /// 绘制模型时的按键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnDrawROISubstitute_MouseDown(object sender, MouseEventArgs e)
        {
            if (Owner == null)
                return;

            // Only button events carry ClickCount; other mouse events are ignored.
            if (e is MouseButtonEventArgs)
            {
                //跟平台Item的MouseDoubleClick事件不同，只要进行双击就触发新增一个点的操作
                if ((e as MouseButtonEventArgs).ClickCount < 2)
                {
                    // Single click: a fresh token makes any earlier pending worker see that it is
                    // stale.
                    obj = new object();
                    // The worker waits one double-click interval and then, on the UI thread and
                    // only if no double click arrived, checks the limit. If it is reached it
                    // raises the owner's alert and removes the second-to-last point, which is the
                    // vertex this click fixed, keeping the rubber-band end.
                    new Thread(delegate ()
                    {
                        object current = obj;
                        IsDoubleClick = false;
                        // The sleep runs on a background thread so the UI thread stays free to
                        // handle a second click.
                        Thread.Sleep(doubleClickTime);
                        if (current == obj)
                        {
                            if (Owner == null)
                            {
                                return;
                            }
                            // The polyline belongs to the UI thread, so the check and any removal
                            // are run there through the owner's Dispatcher.
                            Owner.Dispatcher.Invoke(new Action(() =>
                            {
                                if (IsDoubleClick) return;
                                // The list holds the fixed vertices plus the rubber-band end; with
                                // a limit of 1000 the check fires once it reaches 1002 entries.
                                if (substitute.Points.Count >= (maxPathPointNum + 2))
                                {
                                    if (Owner.OnControlAlert != null)
                                    {
                                        Owner.OnControlAlert(Owner, AppLocalizationService.GetLang("多边形点数不超过") + " " + maxPathPointNum);
                                        Owner.SourceImage?.CaptureMouse();
                                    }
                                    if (substitute.Points.Count > 1)
                                    {
                                        PointNum--;
                                        substitute.Points.RemoveAt(substitute.Points.Count - 2);
                                    }
                                }
                            }));
                        }
                    }).Start();


                    // Hard stop: once the list holds maxPathPointNum + 3 entries, further clicks
                    // add nothing, even before a delayed worker has trimmed it.
                    if (substitute.Points.Count >= (maxPathPointNum + 3))
                    {
                        return;
                    }

                    // Ignores clicks too close to the previous vertex: if the rubber-band end is
                    // less than Owner.Radio from the last fixed point (e.g. 1.5 apart with Radio
                    // 2), no point is added.
                    var si = substitute.Points.Count - 2;
                    if (si >= 0)
                    {
                        var temp1 = substitute.Points.Last();
                        var temp2 = substitute.Points[si];

                        Vector v = new Vector(temp1.X - temp2.X, temp1.Y - temp2.Y);

                        if (v.Length < 1.0 * Owner.Radio) return;
                    }

                    // The new last entry starts at the rubber-band position, so the old end
                    // becomes a fixed vertex and the new end follows the mouse from the same spot.
                    Point cur = new Point();
                    if (PointNum >= 0 && PointNum < substitute.Points.Count)
                    {
                        cur = substitute.Points[PointNum];
                    }
                    PointNum++;
                    substitute.Points.Add(cur);
                }
                else
                {
                    // Double click: flagged so the pending single-click worker skips its limit
                    // handling.
                    IsDoubleClick = true;
                    // PointNum 1 means only the start point was fixed, so all points are cleared
                    // and the session ends without a ROI.
                    if (PointNum == 1)
                    {
                        while (substitute.Points.Count > 0)
                        {
                            substitute.Points.RemoveAt(substitute.Points.Count - 1);
                            PointNum--;
                        }
                        DoFinishSubstitute();
                    }
                    else
                    {
                        // Trims the list to at most maxPathPointNum + 1 entries (vertices plus the
                        // rubber-band end) when earlier clicks went past the limit.
                        while (substitute.Points.Count > (maxPathPointNum + 1))
                        {
                            substitute.Points.RemoveAt(substitute.Points.Count - 1);
                            PointNum--;
                        }
                        // A ROI is created only if the mouse moved during the session and at least
                        // two points were fixed.
                        if (IsMoved && PointNum > 1)
                        {
                            // The owner may supply a prepared parameter object; otherwise a new
                            // one is created.
                            DorderixPolylineRoiParameter roiPara = Owner.DoGetExtendROIParam(RoiUIType.DorderixPath) as DorderixPolylineRoiParameter;
                            if (roiPara == null)
                            {
                                roiPara = new DorderixPolylineRoiParameter();
                            }
                            #region 绘制ROI多边形顶点
                            // Drops the rubber-band end so only clicked vertices are stored.
                            substitute.Points.RemoveAt(substitute.Points.Count - 1);
                            foreach (Point point in substitute.Points)
                            {
                                PolygonPoint pPoint = new PolygonPoint();
                                // Display to pixel conversion: divide by Radio, then subtract 0.5;
                                // with Radio 2 a display X of 21 becomes pixel 10. Drawing uses
                                // the inverse (x + 0.5) * Radio.
                                pPoint.x = (Single)(point.X / Owner.Radio - 0.5);
                                pPoint.y = (Single)(point.Y / Owner.Radio - 0.5);
                                roiPara.PathPoints.Add(pPoint);
                            }
                            #endregion
                            // Every newly drawn path gets this fixed default name.
                            roiPara.Name = "轨迹";
                            // Adding to RoiList hands the finished path to the owner; the session
                            // itself only held the temporary polyline.
                            Owner.RoiList.Add(roiPara);
                        }
                        DoFinishSubstitute();
                    }
                }
            }
        }

        /// <summary>
        /// 右键结束多边形的绘制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnDrawROISubstitute_RightMouseUp(object sender, MouseEventArgs e)
        {
            // Right-button release removes the newest fixed point: with [p0, v1, end] and PointNum
            // 2, PointNum becomes 1 and v1 at index 1 is removed, so the rubber-band end moves to
            // index 1.
            if (PointNum > 0)
            {
                PointNum--;
                substitute.Points.RemoveAt(PointNum);
            }
            // Once no tracked point is left, for example after releasing with only the start
            // point, the session ends.
            if (PointNum == 0)
            {
                DoFinishSubstitute();
            }
        }

        /// <summary>
        /// 结束绘制
        /// </summary>
        public static void DoFinishSubstitute()
        {
            // Ends the session: leaves drawing mode on the owner, removes the temporary polyline,
            // releases mouse capture and undoes all four subscriptions from InitSubstitute. Owner
            // is cleared last so later calls to the static handlers or a pending worker return
            // early.
            if (Owner == null)
                return;
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnScaleChange -= OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseMoveChange -= OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_MouseDownChange -= OnDrawROISubstitute_MouseDown;
            Owner.OnDrawRoi_RightMouseUpChange -= OnDrawROISubstitute_RightMouseUp;
            Owner = null;
        }

        /// <summary>
        /// 中间态的缩放监听器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnScaleChangeSubstitute(object sender, object e)
        {
            // Keeps the temporary line about one screen pixel wide as the zoom changes; only
            // ScaleX is used here, without the owner's ViewScale.
            substitute.StrokeThickness = 1 / (sender as ScaleTransform).ScaleX;
        }
        /// <summary>
        /// Vertex list in pixel coordinates. Assigning a different collection rebuilds the path and
        /// all vertex handles; DeletePoint and InsertPoint replace the whole parameter object in
        /// RoiList rather than editing this collection in place.
        /// </summary>
        public ObservableCollection<PolygonPoint> PathPoints
        {
            get { return (ObservableCollection<PolygonPoint>)GetValue(PathPointsProperty); }
            set { SetValue(PathPointsProperty, value); }
        }

        /// <summary>
        /// WPF raises the change callback when a different value is assigned, so setting the same
        /// collection instance again does not redraw.
        /// </summary>
        public static readonly DependencyProperty PathPointsProperty =
            DependencyProperty.Register("PathPoints", typeof(ObservableCollection<PolygonPoint>), typeof(DorderixPath), new PropertyMetadata(null, OnPathPointsChanged));

        /// <summary>
        /// 内部点集发生了改变
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPathPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixPath).PointsDataDrawT((d as DorderixPath).PathPoints);
            (d as DorderixPath).OnChangeOnPathPoints();
        }

        /// <summary>
        /// 重新计算点
        /// </summary>
        private void PointsDataDrawE(System.Collections.IList list, bool IsChangeStructure)
        {
            // Re-lays out existing handles without recreating them. Rotation is reset because the
            // points are placed axis-aligned; the caller must reset min_x/max_x/min_y/max_y first,
            // since the loop below only widens them.
            this.tlt.Angle = 0;
            //扩大画线区域 添加边框
            foreach (PolygonPoint point in list)
            {
                // Bounds in display units: pixel x 9.5 with Radio 2 gives 20.
                if (min_x > (point.x + 0.5) * owner.Radio)
                    min_x = (point.x + 0.5) * owner.Radio;
                if (max_x < (point.x + 0.5) * owner.Radio)
                    max_x = (point.x + 0.5) * owner.Radio;

                if (min_y > (point.y + 0.5) * owner.Radio)
                    min_y = (point.y + 0.5) * owner.Radio;
                if (max_y < (point.y + 0.5) * owner.Radio)
                    max_y = (point.y + 0.5) * owner.Radio;
            }
            // Moves the control so its inner area starts at (min_x, min_y).
            OriginPoint = new System.Windows.Point(min_x, min_y);

            // Handle t corresponds to list entry t, so the list needs at least as many entries as
            // there are handles.
            for (int t = 0; t < squareAreas.Count; t++)
            {
                PolygonPoint cur = (PolygonPoint)list[t];
                var squa = squareAreas[t];
                squa.X = (cur.X + 0.5) * owner.Radio - OriginPoint.X;
                squa.Y = (cur.Y + 0.5) * owner.Radio - OriginPoint.Y;

                var temp = new System.Windows.Point();
                temp.X = (cur.x + 0.5) * owner.Radio - min_x;
                temp.Y = (cur.y + 0.5) * owner.Radio - min_y;
                Path.Points[t] = temp;
                if (IsChangeStructure)
                {
                    // Position of each point as a fraction of the box: 30 units right of min_x in
                    // a box 120 wide gives OldRateX 0.25, which later resizes multiply by the new
                    // width. A box of zero width or height makes this division give NaN or
                    // infinity.
                    squareAreas[t].OldRateX = temp.X / (max_x - min_x);
                    squareAreas[t].OldRateY = temp.Y / (max_y - min_y);
                }

            }
            // Updates the arrow and sets ZWidth/ZHeight, and through them the control size, from
            // the new bounds.
            DrawArrowPoint();
            ZWidth = max_x - min_x;
            ZHeight = max_y - min_y;
        }

        /// <summary>
        /// 重新绘制ROI
        /// </summary>
        private void PointsDataDrawT(System.Collections.IList list)
        {
            // Full rebuild: clears the drawn points and removes every vertex handle from WokeView
            // before PointsDataDraw recreates them from the list.
            this.tlt.Angle = 0;
            Path.Points.Clear();
            foreach (var item in squareAreas)
            {
                WokeView.Children.Remove(item);
            }
            squareAreas.Clear();
            PointsDataDraw(list);
        }

        /// <summary>
        /// 重新绘制ROI
        /// </summary>
        private void PointsDataDraw(System.Collections.IList list)
        {
            // Without an owner there is no Radio to scale by, so nothing is drawn.
            if (owner == null)
                return;
            //扩大画线区域 添加边框
            foreach (PolygonPoint point in list)
            {
                if (min_x > (point.x + 0.5) * owner.Radio)
                    min_x = (point.x + 0.5) * owner.Radio;
                if (max_x < (point.x + 0.5) * owner.Radio)
                    max_x = (point.x + 0.5) * owner.Radio;

                if (min_y > (point.y + 0.5) * owner.Radio)
                    min_y = (point.y + 0.5) * owner.Radio;
                if (max_y < (point.y + 0.5) * owner.Radio)
                    max_y = (point.y + 0.5) * owner.Radio;
            }

            // Second pass: each point becomes a path vertex relative to the box origin and gets a
            // SquareArea whose TX/TY are bound two-way to the point's X/Y, so handle updates are
            // written back into the PolygonPoint.
            foreach (PolygonPoint point in list)
            {
                Point temp = new System.Windows.Point();
                temp.X = (point.x + 0.5) * owner.Radio - min_x;
                temp.Y = (point.y + 0.5) * owner.Radio - min_y;
                Path.Points.Add(temp);
                SquareArea square = new SquareArea();
                square.HorizontalAlignment = HorizontalAlignment.Center;
                square.VerticalAlignment = VerticalAlignment.Center;
                square.Width = recWidth;
                square.Height = recWidth;
                // Handles start hidden; UserControl_MouseEnter shows them.
                square.Opacity = 0;
                square.view.SetResourceReference(ContextMenuProperty, "OperateMenuDorderixPathSquare");
                square.SetBinding(SquareArea.TXProperty, new System.Windows.Data.Binding("X") { Mode = BindingMode.TwoWay });
                square.SetBinding(SquareArea.TYProperty, new System.Windows.Data.Binding("Y") { Mode = BindingMode.TwoWay });
                // Binds the handle's selection to the DataContext's SelectItem, which
                // GetSelectIndex and UserControl_MouseLeave compare with each handle's point.
                square.SetBinding(SquareArea.SelectedItemProperty, new System.Windows.Data.Binding("SelectItem") { Mode = BindingMode.TwoWay, Source = this.DataContext });
                square.SelectedEnable = true;
                square.Container = this;
                square.DataContext = point;
                // Index is the handle's position in Path.Points, which a vertex drag uses to move
                // the matching path point.
                square.Index = Path.Points.Count - 1;
                square.OldRateX = temp.X / (max_x - min_x);
                square.OldRateY = temp.Y / (max_y - min_y);
                // Each handle follows owner scale changes so it keeps its on-screen size.
                owner.OnScaleChange += square.OnScaleChange;
                if (owner != null)
                {
                    square.SetScaleUI(owner.sfr.ScaleX * owner.viewScal);
                }
                else
                {
                    square.SetScaleUI(owner.sfr.ScaleX);
                }
                
                WokeView.Children.Add(square);
                squareAreas.Add(square);
            }

            // Same origin placement as in PointsDataDrawE, done after all handles exist.
            OriginPoint = new System.Windows.Point(min_x, min_y);
            DrawArrowPoint();
            ZWidth = max_x - min_x;
            ZHeight = max_y - min_y;
        }

        /// <summary>
        /// 监听点集的变化
        /// </summary>
        private void OnChangeOnPathPoints()
        {
            // CollectionChangedEventManager uses weak event handling, so the collection does not
            // keep this control alive through this subscription.
            CollectionChangedEventManager.AddHandler(PathPoints, PathPoints_CollectionChanged);

        }
        private void PathPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
            }
        }

        /// <summary>
        /// 角度
        /// </summary>
        public double TAngle
        {
            get { return (double)GetValue(TAngleProperty); }
            set { SetValue(TAngleProperty, value); }
        }

        /// <summary>
        /// Rotation value for binding; changes are applied directly to the tlt transform's Angle.
        /// </summary>
        public static readonly DependencyProperty TAngleProperty =
            DependencyProperty.Register("TAngle", typeof(double), typeof(DorderixPath), new PropertyMetadata(0.0, OnTAngleChanged));

        private static void OnTAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixPath).OnChangeAngle();
        }

        private void OnChangeAngle()
        {
            this.tlt.Angle = TAngle;
        }

        /// <summary>
        /// 宽度
        /// </summary>
        public double TWidth
        {
            get { return (double)GetValue(TWidthProperty); }
            set { SetValue(TWidthProperty, value); }
        }

        public static readonly DependencyProperty TWidthProperty =
            DependencyProperty.Register("TWidth", typeof(double), typeof(DorderixPath), new PropertyMetadata(0.0, OnTWidthChanged));

        private static void OnTWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixPath).OnChangeWidth();
        }

        private void OnChangeWidth()
        {
            // TWidth is the inner path width; the control adds recWidth on each side, e.g. TWidth
            // 100 with recWidth 10 gives Width 120 and rotation centre X 60. Negative values are
            // ignored.
            if (TWidth >= 0)
            {
                this.Width = TWidth + recWidth * 2;
                this.tlt.CenterX = this.Width / 2;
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

        public static readonly DependencyProperty THeightProperty =
            DependencyProperty.Register("THeight", typeof(double), typeof(DorderixPath), new PropertyMetadata(0.0, OnTHeightChanged));

        private static void OnTHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixPath).OnChangHeight();
        }

        private void OnChangHeight()
        {
            // Same as OnChangeWidth for the vertical axis.
            if (THeight >= 0)
            {
                this.Height = THeight + recWidth * 2;
                this.tlt.CenterY = this.Height / 2;
            }
        }

        /// <summary>
        /// 轨迹左上角的绝对点
        /// </summary>
        public System.Windows.Point TOriginPoint
        {
            get { return (System.Windows.Point)GetValue(TOriginPointProperty); }
            set { SetValue(TOriginPointProperty, value); }
        }

        public static readonly DependencyProperty TOriginPointProperty =
            DependencyProperty.Register("TOriginPoint", typeof(System.Windows.Point), typeof(DorderixPath), new PropertyMetadata(new System.Windows.Point(0, 0), OnTOriginPointChanged));

        private static void OnTOriginPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixPath).OnChangOriginPoint();
        }

        private void OnChangOriginPoint()
        {
            // TOriginPoint is the inner top-left, so the control is placed recWidth left and up of
            // it. Infinite coordinates are skipped and Canvas.Left/Top keep their previous values.
            double x = TOriginPoint.X - recWidth;
            if (!double.IsInfinity(x))//非无穷值，才设置
            {
                this.SetValue(Canvas.LeftProperty, x);
            }
            x = TOriginPoint.Y - recWidth;
            if (!double.IsInfinity(x))
            {
                this.SetValue(Canvas.TopProperty, x);
            }            
        }


        /// <summary>
        /// 是否显示箭头
        /// </summary>
        public static bool IsShowArrow
        {
            // Static and shared by every instance; it is read in the constructor and in
            // OnScaleChange, so changing it only affects controls created or rescaled afterwards.
            get;
            set;
        } = false;

        /// <summary>
        /// 箭头中心
        /// </summary>
        public Point ArrowPoint
        {
            get { return (Point)GetValue(ArrowPointProperty); }
            set { SetValue(ArrowPointProperty, value); }
        }

        public static readonly DependencyProperty ArrowPointProperty =
            DependencyProperty.Register("ArrowPoint", typeof(Point), typeof(DorderixPath), new PropertyMetadata(new Point(0, 0), null));

        /// <summary>
        /// 箭头角度
        /// </summary>
        public double ArrowAngle
        {
            get { return (double)GetValue(ArrowAngleProperty); }
            set { SetValue(ArrowAngleProperty, value); }
        }

        public static readonly DependencyProperty ArrowAngleProperty =
            DependencyProperty.Register("ArrowAngle", typeof(double), typeof(DorderixPath), new PropertyMetadata(0.0, null));

        private void DrawArrowPoint()
        {
            // Needs at least one segment; with fewer than two points ArrowPoint and ArrowAngle
            // keep their old values.
            if (Path.Points.Count < 2)
                return;
            int lastIndex = Path.Points.Count;
            // Uses the last segment, so the arrow marks the end of the path: from (0,0) to (10,10)
            // gives ArrowPoint (5,5) and ArrowAngle 45 degrees.
            Point start = Path.Points[lastIndex - 2];
            Point end = Path.Points[lastIndex - 1];
            ArrowPoint = new System.Windows.Point((start.X + end.X) / 2, (start.Y + end.Y) / 2);
            double radian = Math.Atan2((end.Y - start.Y), (end.X - start.X));
            ArrowAngle = radian * (180 / Math.PI);
        }

        #region 鼠标拖动
        /// <summary>
        /// The fixed handles from XAML, filled in the constructor; Init and DeInit subscribe and
        /// unsubscribe them.
        /// </summary>
        private System.Collections.Generic.List<System.Windows.Controls.Control> childControlList = new List<Control>();
        /// <summary>
        /// One handle per path vertex, kept in the same order as Path.Points and PathPoints.
        /// </summary>
        private System.Collections.Generic.List<SquareArea> squareAreas = new List<SquareArea>();
        /// <summary>
        /// Name of the element that started the drag; zparent_MouseMove switches on it.
        /// </summary>
        private string curType = "";
        private IArea curControl = null;
        private double oldHeight = 0;//鼠标按下时的旋转正矩形的高度
        private double oldWeight = 0;//鼠标按下时的旋转正矩形的宽度
        /// <summary> 左上角矩形的固定宽度 </summary>
        private double _recWidth = 0;
        /// <summary> 旋转矩形的固定宽度 </summary>
        private double _angleWidth = 0;
        /// <summary> 旋转矩形的固定高度 </summary>
        private double _angleHeight = 0;
        /// <summary> 字体大小 </summary>
        private double _textSize = 0;
        /// <summary> ROI范围内的x最小值 </summary>
        private double min_x = double.MaxValue;
        /// <summary> ROI范围内的x最大值 </summary>
        private double max_x = 0;
        /// <summary> ROI范围内的y最小值 </summary>
        private double min_y = double.MaxValue;
        /// <summary> ROI范围内的y最大值 </summary>
        private double max_y = 0;
        /// <summary>
        /// Shared scratch point: the Init* helpers and the move cases store a rotated offset here,
        /// while the angle case stores the frame centre, which JudgeBorderAngle then reads.
        /// </summary>
        private Point CPoint = new Point(0, 0);//中心点
        /// <summary>
        /// Rotation about the frame centre at the current angle; its inverse maps canvas points
        /// into the unrotated frame.
        /// </summary>
        private RotateTransform hu = new RotateTransform();
        /// <summary>
        /// Rotation about the origin at the current angle, used to turn unrotated offsets into
        /// canvas offsets.
        /// </summary>
        private RotateTransform hu2 = new RotateTransform();

        public DorderixPath()
        {
            InitializeComponent();
            childControlList.Add(move);
            childControlList.Add(top_left);
            childControlList.Add(top);
            childControlList.Add(top_right);
            childControlList.Add(left);
            childControlList.Add(right);
            childControlList.Add(bottom_left);
            childControlList.Add(bottom);
            childControlList.Add(bottom_right);
            childControlList.Add(angle);
            foreach (IArea value in childControlList)
            {
                value.Container = this;
            }
            // Default canvas position until an origin is set.
            this.SetValue(Canvas.LeftProperty, (double)10);
            this.SetValue(Canvas.TopProperty, (double)10);

            // The arrow starts visible only if IsShowArrow was set before construction.
            if (IsShowArrow)
            {
                pathArrow.Opacity = 1;
            }
        }

        /// <summary>
        /// 角度属性
        /// </summary>
        public double Angle
        {
            get
            {
                return tlt.Angle;
            }
            set
            {
                // Values outside -180..180 are ignored; the rotation centre is moved to the middle
                // of the control before the angle is applied.
                if (value >= -180 && value <= 180)
                {
                    tlt.CenterX = this.Width / 2;
                    tlt.CenterY = this.Height / 2;
                    tlt.Angle = value;
                }
            }
        }

        /// <summary>
        /// 画布右上角作为一个虚拟的点，便于后续的计算
        /// </summary>
        public Point VirtualPoint
        {
            get;
            set;
        }



        /// <summary>
        /// 轨迹左上角的绝对点
        /// </summary>
        public Point OriginPoint
        {
            get
            {
                // Inner top-left equals the canvas position plus the recWidth margin; the setter
                // does the reverse, so OriginPoint (50, 40) with recWidth 10 places the control at
                // Left 40, Top 30.
                return new System.Windows.Point((double)this.GetValue(Canvas.LeftProperty) + this.recWidth, (double)this.GetValue(Canvas.TopProperty) + recWidth);
            }
            set
            {
                this.SetValue(Canvas.LeftProperty, (double)(value.X - this.recWidth));
                this.SetValue(Canvas.TopProperty, (double)(value.Y - this.recWidth));
            }
        }

        /// <summary>
        /// 自身的宽度（内含轨迹的宽度），计算x方向所占长度，用于碰撞检测
        /// </summary>
        public double ZWidth
        {
            get
            {
                // Inner width without both margins; the setter ignores values that would make
                // Width negative.
                return this.Width - this.recWidth * 2;
            }
            set
            {
                if (value + this.recWidth * 2 >= 0) this.Width = value + this.recWidth * 2;
            }
        }

        /// <summary>
        /// 自身的高度（内含轨迹的高度），计算y方向所占长度，用于碰撞检测
        /// </summary>
        public double ZHeight
        {
            get
            {
                return this.Height - this.recWidth * 2;
            }
            set
            {
                if (value + this.recWidth * 2 >= 0) this.Height = value + this.recWidth * 2;
            }
        }

        /// <summary>
        /// 鼠标进入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Shows the move handle and all vertex handles while the pointer is over the control.
            this.move.Opacity = 1;
            foreach (var item in squareAreas)
            {
                item.Opacity = 1;
            }
        }

        /// <summary>
        /// 鼠标离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hides them again, except the handle whose point is the selected item, so a selected
            // vertex stays visible.
            this.move.Opacity = 0;
            foreach (var item in squareAreas)
            {
                if (item.DataContext != (this.DataContext as DorderixPolylineRoiParameter)?.SelectItem)
                {
                    item.Opacity = 0;
                }
            }
        }

        /// <summary>
        /// 鼠标被按下
        /// </summary>
        /// <param name="rectangleArea"></param>
        /// <param name="e"></param>
        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
            // Starts a drag: records the pressed element's Name, which zparent_MouseMove switches
            // on, keeps the size at press time for the angle case, and captures the mouse so moves
            // keep arriving while the pointer is outside the control.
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

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Walks up the visual tree to the nearest Canvas and hooks its MouseMove once; the
            // control therefore has to sit under a Canvas.
            if (parent == null)
            {
                DependencyObject tp;
                DependencyObject node = this;
                while (true)
                {
                    tp = VisualTreeHelper.GetParent(node);
                    if (tp is Canvas)
                        break;
                    node = tp;//向上查找
                }

                parent = tp as Canvas;
                parent.MouseMove += this.zparent_MouseMove;
            }
        }

        /// <summary>
        /// 鼠标拖动
        /// </summary> 
        private void zparent_MouseMove(object sender, MouseEventArgs e)
        {
            //以下两个是frame偏移量
            double gapX = 0;
            double gapY = 0;

            double tempHeight = 0;//用来记录不旋转时该拉伸控件高度变化，往上加表示增加高度
            double tempWidth = 0;//用来记录不旋转时该拉伸控件宽度变化，往右加表示增加宽度
            double tempAlfa = 0;//用来记录该拉伸控件角度跳转变化量
            double tempX = 0;//用来记录不旋转时该拉伸控件左上点相对于画布的水平位置
            double tempY = 0;//用来记录不旋转时该拉伸控件左上点相对于画布的垂直位置
            // Runs for every mouse move over the parent canvas but acts only during a drag. A
            // vertex drag moves one handle; any other drag computes a new width, height, angle and
            // top-left for the frame, applies them, and then rescales the vertices by their stored
            // ratios.
            if (isDragging)
            {
                // Vertex drag: the handle's new position inside WokeView is the cursor minus the
                // press offset within the handle plus half the handle size. The matching path
                // point follows, and the bounds are recomputed on button release.
                if (curControl is SquareArea)
                {
                    Point senderPoint = e.GetPosition(WokeView);
                    var curpoint = new Point(senderPoint.X + min_x - curControl.CurPoint.X + recWidth / 2, senderPoint.Y + min_y - curControl.CurPoint.Y + recWidth / 2);

                    SquareArea square = curControl as SquareArea;
                    square.X = senderPoint.X - curControl.CurPoint.X + recWidth / 2;
                    square.Y = senderPoint.Y - curControl.CurPoint.Y + recWidth / 2;

                    Point tempPoint = new Point(square.X, square.Y);
                    Path.Points[square.Index] = tempPoint;
                }
                else
                {
                    // Maps the cursor into the unrotated frame by undoing the rotation about the
                    // frame centre, so the cases below can work with axis-aligned offsets.
                    var t = e.GetPosition(parent);
                    var temp = new System.Windows.Point((double)this.GetValue(Canvas.LeftProperty), (double)this.GetValue(Canvas.TopProperty));
                    double sin = Math.Sin(tlt.Angle * Math.PI / 180);//计算符合的正弦值
                    double cos = Math.Cos(tlt.Angle * Math.PI / 180);//计算符合的余弦值
                    hu.Angle = tlt.Angle;
                    hu.CenterX = temp.X + this.Width / 2;
                    hu.CenterY = temp.Y + this.Height / 2;
                    t = hu.Inverse.Transform(t);
                    tempWidth = this.Width;//不旋转情况下的宽
                    tempHeight = this.Height;//不旋转情况下的高
                    tempAlfa = tlt.Angle;//先记录下锚点的坐标,再改变图框
                    hu2.Angle = tlt.Angle;
                    hu2.CenterX = 0;
                    hu2.CenterY = 0;
                    // Cleared here so only the case handled in this move contributes to the shift.
                    theTemp1 = 0;//临时参数
                    theTemp2 = 0;//临时参数

                    Point newframePoint;//用来记录新的图框基准坐标

                    switch (curType)
                    {
                        // The body of the control was pressed: the cursor's offset from the press
                        // point becomes a shift of the frame.
                        case "userControl":
                            gapX = t.X - temp.X - this.CurPoint.X;
                            gapY = t.Y - temp.Y - this.CurPoint.Y;

                            CPoint = hu2.Transform(new Point(gapX, gapY));
                            theTemp1 += CPoint.X;
                            theTemp2 += CPoint.Y;
                            break;

                        // Move handle: shift is the cursor's offset from the press point inside
                        // the handle, corrected for the handle being centred in the control.
                        case "move":
                            gapX = t.X - temp.X - curControl.CurPoint.X + (move.Width - this.Width) / 2;
                            gapY = t.Y - temp.Y - curControl.CurPoint.Y + (move.Height - this.Height) / 2;

                            CPoint = hu2.Transform(new Point(gapX, gapY));

                            //求出新的图框中心坐标（控件鼠标按下的点）
                            var framePointCenter = new System.Windows.Point(0, 0);
                            // New centre is the old top-left plus half the shift plus half the
                            // size; if it leaves the canvas, the shift is corrected by twice the
                            // overshoot, e.g. a centre at x = -10 raises CPoint.X by 20, which
                            // moves the centre to 0.
                            framePointCenter.X = temp.X + CPoint.X / 2 + this.Width / 2;
                            framePointCenter.Y = temp.Y + CPoint.Y / 2 + this.Height / 2;
                            double CPositionX = 0;
                            if (framePointCenter.X < 0)
                            {
                                CPositionX = 0 - framePointCenter.X;
                                CPoint.X = CPoint.X + CPositionX * 2;
                            }
                            if (framePointCenter.X > parent.ActualWidth)
                            {
                                CPositionX = parent.ActualWidth - framePointCenter.X;
                                CPoint.X = CPoint.X + CPositionX * 2;
                            }
                            if (framePointCenter.Y < 0)
                            {
                                CPositionX = 0 - framePointCenter.Y;
                                CPoint.Y = CPoint.Y + CPositionX * 2;
                            }
                            if (framePointCenter.Y > parent.ActualHeight)
                            {
                                CPositionX = parent.ActualHeight - framePointCenter.Y;
                                CPoint.Y = CPoint.Y + CPositionX * 2;
                            }

                            hu.CenterX = temp.X + CPoint.X / 2 + this.Width / 2;
                            hu.CenterY = temp.Y + CPoint.Y / 2 + this.Height / 2;

                            //求出新的框左上点坐标
                            double panduN_x = temp.X + CPoint.X / 2;
                            double panduN_y = temp.Y + CPoint.Y / 2;
                            //判断＆优化板子不被拉出屏幕之外；
                            double defHMax = 0;
                            double defWMax = 0;
                            newframePoint = new System.Windows.Point(panduN_x + recWidth, panduN_y + recWidth);
                            newframePoint = hu.Transform(newframePoint);
                            if (!JudgeBorderByPoint(newframePoint))
                            {
                                JudgeBorderM(newframePoint, ref defHMax, ref defWMax);
                            }
                            newframePoint = new System.Windows.Point(panduN_x + this.Width - recWidth, panduN_y + recWidth);
                            newframePoint = hu.Transform(newframePoint);
                            if (!JudgeBorderByPoint(newframePoint))
                            {
                                JudgeBorderM(newframePoint, ref defHMax, ref defWMax);
                            }
                            newframePoint = new System.Windows.Point(panduN_x + recWidth, panduN_y + this.Height - recWidth);
                            newframePoint = hu.Transform(newframePoint);
                            if (!JudgeBorderByPoint(newframePoint))
                            {
                                JudgeBorderM(newframePoint, ref defHMax, ref defWMax);
                            }
                            newframePoint = new System.Windows.Point(panduN_x + this.Width - recWidth, panduN_y + this.Height - recWidth);
                            newframePoint = hu.Transform(newframePoint);
                            if (!JudgeBorderByPoint(newframePoint))
                            {
                                JudgeBorderM(newframePoint, ref defHMax, ref defWMax);
                            }
                            // Each axis shrinks by twice its overshoot but never below 2 *
                            // recWidth, the size of the margins alone.
                            tempHeight = (this.Height - defHMax * 2 < recWidth * 2) ? recWidth * 2 : this.Height - defHMax * 2;
                            tempWidth = (this.Width - defWMax * 2 < recWidth * 2) ? recWidth * 2 : this.Width - defWMax * 2;
                            theTemp1 += CPoint.X;
                            theTemp2 += CPoint.Y;
                            break;

                        // Corners combine one edge helper per axis; the last argument is 0.5 for
                        // corners and 1 for single edges.
                        case "top_left":
                            InitTop(t, temp, ref gapY, ref tempHeight, 0.5);
                            InitLeft(t, temp, ref gapX, ref tempWidth, 0.5);
                            break;
                        case "top":
                            InitTop(t, temp, ref gapY, ref tempHeight, 1);
                            break;
                        case "top_right":
                            InitTop(t, temp, ref gapY, ref tempHeight, 0.5);
                            InitRight(t, temp, ref gapX, ref tempWidth, 0.5);
                            break;
                        case "left":
                            InitLeft(t, temp, ref gapX, ref tempWidth, 1);
                            break;
                        case "right":
                            InitRight(t, temp, ref gapX, ref tempWidth, 1);
                            break;
                        case "bottom_left":
                            InitBottom(t, temp, ref gapY, ref tempHeight, 0.5);
                            InitLeft(t, temp, ref gapX, ref tempWidth, 0.5);
                            break;
                        case "bottom":
                            InitBottom(t, temp, ref gapY, ref tempHeight, 1);
                            break;
                        case "bottom_right":
                            InitBottom(t, temp, ref gapY, ref tempHeight, 0.5);
                            InitRight(t, temp, ref gapX, ref tempWidth, 0.5);
                            break;
                        case "angle":
                            // Angle handle: CPoint is set to the frame centre on the canvas and
                            // the handle centre is rotated back to canvas coordinates with hu. The
                            // angle is the direction from centre to handle plus 90 degrees, so a
                            // handle straight above the centre gives 0.
                            CPoint = new System.Windows.Point(temp.X + this.Width / 2, temp.Y + this.Height / 2);//原始中心点
                            Point gap = new System.Windows.Point(t.X - curControl.CurPoint.X + this.angleWidth / 2, t.Y - curControl.CurPoint.Y + this.angleHeight / 2);
                            gap = hu.Transform(gap);
                            double alpha = Math.Atan2(gap.Y - CPoint.Y, gap.X - CPoint.X);
                            tempAlfa = alpha * (180 / Math.PI) + 90;
                            double defHMax2 = 0;
                            double defWMax2 = 0;

                            // hu3 applies the proposed angle so the four inner corners at
                            // press-time size can be tested against the canvas; any overshoot
                            // shrinks the frame as in the move case.
                            RotateTransform hu3 = new RotateTransform()
                            {
                                CenterX = hu.CenterX,
                                CenterY = hu.CenterY,
                                Angle = tempAlfa
                            };
                            Point curTopleft = new Point(CPoint.X - this.oldWeight / 2 + recWidth, CPoint.Y - this.oldHeight / 2 + recWidth);
                            curTopleft = hu3.Transform(curTopleft);
                            if (!JudgeBorderByPoint(curTopleft))
                            {
                                JudgeBorderAngle(curTopleft, ref defHMax2, ref defWMax2);
                            }
                            curTopleft = new Point(CPoint.X + this.oldWeight / 2 - recWidth, CPoint.Y - this.oldHeight / 2 + recWidth);
                            curTopleft = hu3.Transform(curTopleft);
                            if (!JudgeBorderByPoint(curTopleft))
                            {
                                JudgeBorderAngle(curTopleft, ref defHMax2, ref defWMax2);
                            }
                            curTopleft = new Point(CPoint.X - this.oldWeight / 2 + recWidth, CPoint.Y + this.oldHeight / 2 - recWidth);
                            curTopleft = hu3.Transform(curTopleft);
                            if (!JudgeBorderByPoint(curTopleft))
                            {
                                JudgeBorderAngle(curTopleft, ref defHMax2, ref defWMax2);
                            }
                            curTopleft = new Point(CPoint.X + this.oldWeight / 2 - recWidth, CPoint.Y + this.oldHeight / 2 - recWidth);
                            curTopleft = hu3.Transform(curTopleft);
                            if (!JudgeBorderByPoint(curTopleft))
                            {
                                JudgeBorderAngle(curTopleft, ref defHMax2, ref defWMax2);
                            }
                            tempHeight = (oldHeight - defHMax2 * 2 < recWidth * 2) ? recWidth * 2 : oldHeight - defHMax2 * 2;
                            tempWidth = (oldWeight - defWMax2 * 2 < recWidth * 2) ? recWidth * 2 : oldWeight - defWMax2 * 2;
                            break;
                    }
                    //改变高度时应偏移的量修正
                    double newCenterX = temp.X + (this.Width + theTemp1 - tempWidth) / 2;
                    double newCenterY = temp.Y + (this.Height + theTemp2 - tempHeight) / 2;
                    // Set whenever width or height changed; it triggers the vertex rescale below.
                    bool IsAngleChange = false;
                    if (tempWidth != this.Width)
                    {
                        this.Width = tempWidth;
                        IsAngleChange = true;
                    }
                    if (tempHeight != this.Height)
                    {
                        this.Height = tempHeight;
                        IsAngleChange = true;
                    }
                    if (tempAlfa != tlt.Angle) tlt.Angle = tempAlfa;
                    if (newCenterX != (double)this.GetValue(Canvas.LeftProperty)) this.SetValue(Canvas.LeftProperty, newCenterX);//矩形框左上角坐标赋值
                    if (newCenterY != (double)this.GetValue(Canvas.TopProperty)) this.SetValue(Canvas.TopProperty, newCenterY);
                    // The rotation centre follows the new size.
                    tlt.CenterX = this.Width / 2;
                    tlt.CenterY = this.Height / 2;

                    //更新顶点坐标
                    for (var pi = 0; pi < squareAreas.Count; pi++)
                    {   
                        // Writes each handle's pixel coordinate back through TX/TY, which are
                        // bound to the point's X/Y: display position plus origin, divided by
                        // Radio, minus 0.5. This runs before the rescale below, so it uses the
                        // positions from before this move's resize.
                        squareAreas[pi].TX = (float)((squareAreas[pi].X + OriginPoint.X) / owner.Radio - 0.5);
                        squareAreas[pi].TY = (float)((squareAreas[pi].Y + OriginPoint.Y) / owner.Radio - 0.5);
                    }
                    

                    if (IsAngleChange)
                    {
                        // Rescale: each handle is put at its stored fraction of the new inner
                        // size, e.g. OldRateX 0.25 in a box 200 wide gives X 50, and the matching
                        // path point follows.
                        double width = this.Width - this.recWidth * 2;
                        double height = this.Height - this.recWidth * 2;
                        {
                            for (var pi = 0; pi < squareAreas.Count; pi++)
                            {
                                squareAreas[pi].X = squareAreas[pi].OldRateX * width;
                                squareAreas[pi].Y = squareAreas[pi].OldRateY * height;
                                Point point1 = new Point(squareAreas[pi].X, squareAreas[pi].Y);
                                Path.Points[pi] = point1;
                            }

                            // Bounds are taken from the new frame rather than from the points.
                            min_x = newCenterX + recWidth;
                            min_y = newCenterY + recWidth;
                            max_x = width + min_x;
                            max_y = height + min_y;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Notifies the subscriber, if any, with the DataContext once a drag has ended.
        /// </summary>
        public void DoCallBack()
        {
            if (OnTheSizeChange != null)
            {
                OnTheSizeChange(this.DataContext);
            }
        }

        /// <summary>
        /// 判断是否出界
        /// </summary>
        /// <param name="newframePoint">待判断的点</param>
        /// <returns>未出界返回true</returns>
        private bool JudgeBorderByPoint(Point newframePoint)
        {
            // The far edges count as outside: x equal to ActualWidth already fails.
            if (newframePoint.X < 0 || newframePoint.X >= parent.ActualWidth || newframePoint.Y < 0 || newframePoint.Y >= parent.ActualHeight)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 拉伸控件朝右拉伸变量
        /// </summary>
        /// <param name="point">当前鼠标点</param>
        /// <param name="framePoint">父容器控件坐标</param>
        /// <param name="temp">拉伸值</param>
        /// <param name="tempWidth">拉伸后的新宽度（最小不能小于recWidth）</param>
        private void InitRight(Point point, Point framePoint, ref double temp, ref double tempWidth, double component)
        {
            // point：当前鼠标点（父容器相对坐标，父容器左上角点为原点） this.DataContext.CurPoint：控件鼠标按下的点，this.DataContext.Width：控件原始值宽

            temp = point.X - framePoint.X - curControl.CurPoint.X + recWidth - this.Width; //拉伸控件的宽度变化值=(当前鼠标点相对坐标)-(控件鼠标按下的点)-(原始值宽)
            // Right edge: the width change is the cursor X in the unrotated frame minus the press
            // offset, plus recWidth, minus the current width, and the new width is at least 2 *
            // recWidth. With no rotation, width 120 and change 20, the width becomes 140 and the
            // centring step leaves Left unchanged: (120 + 20 - 140) / 2 = 0.
            tempWidth = (temp + this.Width) < this.recWidth * 2 ? recWidth * 2 : temp + this.Width;//判断控件是否拉伸的太小了
            CPoint = hu2.Transform(new Point((temp), 0));
            theTemp1 += CPoint.X;
            theTemp2 += CPoint.Y;
        }

        /// <summary>
        /// 拉伸控件朝下拉伸变量
        /// </summary>
        /// <param name="point"></param>
        /// <param name="framePoint"></param>
        /// <param name="temp"></param>
        /// <param name="tempHeight"></param>
        private void InitBottom(Point point, Point framePoint, ref double temp, ref double tempHeight, double component)
        {
            // Same as InitRight on the vertical axis, for the bottom edge.
            temp = point.Y - framePoint.Y - curControl.CurPoint.Y + recWidth - this.Height;
            tempHeight = (temp + this.Height) < this.recWidth * 2 ? recWidth * 2 : temp + this.Height;
            CPoint = hu2.Transform(new Point(0, temp));
            theTemp1 += CPoint.X;
            theTemp2 += CPoint.Y;
        }

        /// <summary>
        /// 拉伸控件朝左拉伸变量
        /// </summary>
        /// <param name="point"></param>
        /// <param name="framePoint"></param>
        /// <param name="temp"></param>
        /// <param name="tempWidth"></param>
        private void InitLeft(Point point, Point framePoint, ref double temp, ref double tempWidth, double component)
        {
            // Left edge: the cursor's offset from the press point is both the shift of the left
            // edge and the width loss; dragging right by 20 turns width 120 into 100 and, without
            // rotation, moves Left by (120 + 20 - 100) / 2 = 20.
            temp = point.X - framePoint.X - curControl.CurPoint.X; //拉伸控件的水平偏移值 = (当前鼠标点相对坐标)-(控件鼠标按下的点)
            tempWidth = this.Width - temp < this.recWidth * 2 ? recWidth * 2 : this.Width - temp;
            CPoint = hu2.Transform(new Point(temp, 0));
            theTemp1 += CPoint.X;
            theTemp2 += CPoint.Y;
        }

        /// <summary>
        /// 拉伸控件朝上拉伸变量
        /// </summary>
        /// <param name="point"></param>
        /// <param name="framePoint"></param>
        /// <param name="temp"></param>
        /// <param name="tempHeight"></param>
        private void InitTop(Point point, Point framePoint, ref double temp, ref double tempHeight, double component)
        {
            // Same as InitLeft on the vertical axis, for the top edge.
            temp = point.Y - framePoint.Y - curControl.CurPoint.Y;
            tempHeight = this.Height - temp < this.recWidth * 2 ? recWidth * 2 : this.Height - temp;
            CPoint = hu2.Transform(new Point(0, temp));
            theTemp1 += CPoint.X;
            theTemp2 += CPoint.Y;
        }

        /// <summary>
        /// 正矩形左上角控件和移动控件出界判断
        /// </summary>
        /// <param name="newframePoint">待判断的点</param>
        private void JudgeBorderM(Point newframePoint, ref double defHMax, ref double defWMax)
        {
            // Projects how far a corner lies outside the canvas onto the frame's axes using the
            // current rotation; at 30 degrees a corner 10 left of the canvas gives 5 for height
            // and about 8.66 for width. Only the largest values across calls are kept.
            double sin = Math.Sin(tlt.Angle * Math.PI / 180);//计算符合的正弦值
            double cos = Math.Cos(tlt.Angle * Math.PI / 180);//计算符合的余弦值
            double differ = 0;//极值差
            double differ2 = 0;//极值差
            if (newframePoint.X < 0)
            {
                differ = Math.Abs(-newframePoint.X * sin);
                if (differ > defHMax) defHMax = differ;
                differ2 = Math.Abs(-newframePoint.X * cos);
                if (differ2 > defWMax) defWMax = differ2;
            }
            if (newframePoint.X > parent.ActualWidth)
            {
                differ = Math.Abs((parent.ActualWidth - newframePoint.X) * sin);
                if (differ > defHMax) defHMax = differ;
                differ2 = Math.Abs((parent.ActualWidth - newframePoint.X) * cos);
                if (differ2 > defWMax) defWMax = differ2;
            }
            if (newframePoint.Y < 0)
            {
                differ = Math.Abs(-newframePoint.Y * cos);
                if (differ > defHMax) defHMax = differ;
                differ2 = Math.Abs(-newframePoint.Y * sin);
                if (differ2 > defWMax) defWMax = differ2;
            }
            if (newframePoint.Y > parent.ActualHeight)
            {
                differ = Math.Abs((parent.ActualHeight - newframePoint.Y) * cos);
                if (differ > defHMax) defHMax = differ;
                differ2 = Math.Abs((parent.ActualHeight - newframePoint.Y) * sin);
                if (differ2 > defWMax) defWMax = differ2;
            }
        }

        /// <summary>
        /// 绕正矩形中心旋转 左上角控件出界判断
        /// </summary>
        /// <param name="newframePoint">待判断的点</param>
        private void JudgeBorderAngle(Point newframePoint, ref double defHMax, ref double defWMax)
        {
            // Turns a corner's overshoot into a proportional shrink: overshoot times half the
            // inner size, divided by the distance from the crossed canvas edge to the centre
            // CPoint. A corner 10 left of the canvas, centre x 90, inner height 100 gives 10 * 100
            // / (2 * 100) = 5. CPoint has to hold the centre set by the angle case.
            double sin = Math.Sin(tlt.Angle * Math.PI / 180);//计算符合的正弦值
            double cos = Math.Cos(tlt.Angle * Math.PI / 180);//计算符合的余弦值
            double differ = 0;//极值差
            double differ2 = 0;//极值差
            if (newframePoint.X < 0)
            {
                differ = Math.Abs((0.0 - newframePoint.X) * (oldHeight - recWidth * 2) / (2 * (0.0 - newframePoint.X + CPoint.X)));
                if (differ > defHMax) defHMax = differ;
                differ2 = Math.Abs((0.0 - newframePoint.X) * (oldWeight - recWidth * 2) / (2 * (0.0 - newframePoint.X + CPoint.X)));
                if (differ2 > defWMax) defWMax = differ2;
            }
            if (newframePoint.X > parent.ActualWidth)
            {
                differ = Math.Abs((newframePoint.X - parent.ActualWidth) * (oldHeight - recWidth * 2) / (2 * (newframePoint.X - parent.ActualWidth + (parent.ActualWidth - CPoint.X))));
                if (differ > defHMax) defHMax = differ;
                differ2 = Math.Abs((newframePoint.X - parent.ActualWidth) * (oldWeight - recWidth * 2) / (2 * (newframePoint.X - parent.ActualWidth + (parent.ActualWidth - CPoint.X))));
                if (differ2 > defWMax) defWMax = differ2;
            }
            if (newframePoint.Y < 0)
            {
                differ = Math.Abs((0.0 - newframePoint.Y) * (oldHeight - recWidth * 2) / (2 * (0.0 - newframePoint.Y + CPoint.Y)));
                if (differ > defHMax) defHMax = differ;
                differ2 = Math.Abs((0.0 - newframePoint.Y) * (oldWeight - recWidth * 2) / (2 * (0.0 - newframePoint.Y + CPoint.Y)));
                if (differ2 > defWMax) defWMax = differ2;
            }
            if (newframePoint.Y > parent.ActualHeight)
            {
                differ = Math.Abs((newframePoint.Y - parent.ActualHeight) * (oldHeight - recWidth * 2) / (2 * (newframePoint.Y - parent.ActualHeight + (parent.ActualHeight - CPoint.Y))));
                if (differ > defHMax) defHMax = differ;
                differ2 = Math.Abs((newframePoint.Y - parent.ActualHeight) * (oldWeight - recWidth * 2) / (2 * (newframePoint.Y - parent.ActualHeight + (parent.ActualHeight - CPoint.Y))));
                if (differ2 > defWMax) defWMax = differ2;
            }
        }

        /// <summary>
        /// 旋转矩形边界处左上角控件判断
        /// </summary>
        /// <param name="newframePoint">待判断的点</param>
        private void JudgeBorder(Point newframePoint, ref double defMax, ref double defMin, string dir)
        {
            double sin = Math.Sin(tlt.Angle * Math.PI / 180);//计算符合的正弦值
            double cos = Math.Cos(tlt.Angle * Math.PI / 180);//计算符合的余弦值

            int flagx = 1;//根据方向不同标记拉伸方向
            int flagy = 1;//根据方向不同标记拉伸方向
            double sinx = 1;
            double siny = 1;
            switch (dir)
            {
                case "Right":
                case "Left":
                    flagx = -1;
                    flagy = -1;
                    sinx = cos;
                    siny = sin;
                    break;
                case "Bottom":
                case "Top":
                    flagx = 1;
                    flagy = -1;
                    sinx = sin;
                    siny = cos;
                    break;
            }

            newframePoint = hu.Transform(newframePoint);
            if (newframePoint.X < 0 || newframePoint.X >= parent.ActualWidth || newframePoint.Y < 0 || newframePoint.Y >= parent.ActualHeight)
            {
                double temp = 0;
                if (newframePoint.X < 0)
                {
                    temp = flagx * (newframePoint.X - 0) / (sinx);
                    if (Math.Abs(sinx) > 0.0001)
                    {
                        if (temp > defMax)
                            defMax = temp;
                        if (temp < defMin)
                            defMin = temp;
                    }
                }
                if (newframePoint.X >= parent.ActualWidth)
                {
                    temp = flagx * (newframePoint.X - parent.ActualWidth) / (sinx);
                    if (Math.Abs(sinx) > 0.0001)
                    {
                        if (temp > defMax)
                            defMax = temp;
                        if (temp < defMin)
                            defMin = temp;
                    }
                }
                if (newframePoint.Y < 0)
                {
                    temp = flagy * (newframePoint.Y - 0) / (siny);
                    if (Math.Abs(siny) > 0.0001)
                    {
                        if (temp > defMax)
                            defMax = temp;
                        if (temp < defMin)
                            defMin = temp;
                    }
                }
                if (newframePoint.Y >= parent.ActualHeight)
                {
                    temp = flagy * (newframePoint.Y - parent.ActualHeight) / (siny);
                    if (Math.Abs(siny) > 0.0001)
                    {
                        if (temp > defMax)
                            defMax = temp;
                        if (temp < defMin)
                            defMin = temp;
                    }
                }
            }
        }


        /// <summary>
        /// 鼠标按下时的点
        /// </summary>
        public Point CurPoint
        {
            // Press point inside mainGrid, recorded on left-button down; the userControl drag case
            // subtracts it.
            get;
            set;
        }

        /// <summary>
        /// 鼠标按下事件 标记鼠标拖动状态值为true
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Selection goes through the containing ROIContainer when there is one, otherwise
            // through the owner.
            if (ownerCanvas != null && ownerCanvas is ROIContainer)
            {
                (ownerCanvas as ROIContainer).SelectionService.RoiSelected(this.DataContext);
            }
            else
            {
                owner.SelectionService.RoiSelected(this.DataContext);
            }

            // Clearing the vertex selection happens only when a vertex is selected and its handle
            // is not pressed, so clicking the body deselects a vertex while a handle press keeps
            // it.
            var roi = this.DataContext as DorderixPolylineRoiParameter;
            if (roi != null)
            {
                var res = squareAreas.FirstOrDefault(p => p.DataContext == roi.SelectItem);
                if (res?.IsPressed == false)
                {
                    (this.DataContext as DorderixPolylineRoiParameter).SelectItem = null;
                }
            }

            // Keyboard focus lets OnPreviewKeyDown receive Delete and Backspace.
            this.Focus();
            // Starts a body drag only when no drag is already in progress.
            if (!isDragging)
            {
                CurPoint = e.GetPosition(mainGrid);
                Doth(this, e);
                owner.DoRoiClick(this, e);
            }
        }

        /// <summary>
        /// 鼠标释放事件，reset鼠标拖动状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends a drag: publishes size and angle through the dependency properties, then
            // recomputes the bounds from PathPoints.
            if (isDragging)
            {
                double backupR = 1;
                if (owner != null)
                {
                    backupR = owner.Radio;
                }
                isDragging = false;
                // Setting TWidth/THeight runs OnChangeWidth/OnChangHeight, which give Width/Height
                // the same values back with margins and move the rotation centre.
                TWidth = this.Width - this.recWidth * 2;
                THeight = this.Height - this.recWidth * 2;

                double oldleft = (double)this.GetValue(Canvas.LeftProperty);
                double oldtop = (double)this.GetValue(Canvas.TopProperty);

                TAngle = tlt.Angle;

                if (curControl != null)
                {
                    curControl.IsPressed = false;
                    // After a vertex drag the handle fractions are refreshed because the shape
                    // changed; after a frame move or resize they are kept, so later resizes scale
                    // from the same proportions.
                    if (curControl is SquareArea)
                    {
                        // Bounds are reset because PointsDataDrawE only widens them.
                        min_x = double.MaxValue;
                        max_x = 0;
                        min_y = double.MaxValue;
                        max_y = 0;


                        PointsDataDrawE(PathPoints, true);
                    }
                    else
                    {
                        var ctr = curControl as System.Windows.FrameworkElement;
                        String cname = ctr.Name;

                        min_x = double.MaxValue;
                        max_x = 0;
                        min_y = double.MaxValue;
                        max_y = 0;
                        
                        PointsDataDrawE(PathPoints, false);
                    }
                }

                // Clearing curControl and releasing capture end the drag; DoCallBack reports the
                // new geometry.
                curControl = null;
                DoCallBack();
                this.ReleaseMouseCapture();
            }
        }

        private void Path_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records where a right click on the path happened, in pixels (clamped to the image,
            // divided by Radio, minus 0.5), for a later InsertPoint, and keeps the current
            // parameter object.
            Point curPoint = e.GetPosition(owner.SourceImage);
            if (curPoint.X < 0)
                curPoint.X = 0;
            if (curPoint.Y < 0)
                curPoint.Y = 0;
            if (curPoint.X > owner.SourceImage.Width)
                curPoint.X = owner.SourceImage.Width;
            if (curPoint.Y > owner.SourceImage.ActualHeight)
                curPoint.Y = owner.SourceImage.ActualHeight;
            RightMouseUpPoint = new PolygonPoint
            {
                x = (Single)(curPoint.X / owner.Radio - 0.5),
                y = (Single)(curPoint.Y / owner.Radio - 0.5),
            };
            roiParamer = this.DataContext as DorderixPolylineRoiParameter;
        }

        private PolygonPoint RightMouseUpPoint;
        private DorderixPolylineRoiParameter roiParamer;


        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Delete or Backspace removes the selected vertex and marks the key handled; with no
            // selected vertex the key goes on as usual.
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                if (GetSelectIndex() >= 0)
                {
                    DeletePoint();
                    e.Handled = true;
                    return;
                }
            }
            base.OnPreviewKeyDown(e);
        }

        public void DeletePoint()
        {
            // Works on a clone: the vertex is removed from the copy, the copy replaces the
            // original at the same RoiList index and is selected. A path with two points or fewer
            // is left as it is and an error box is shown, so a path keeps at least two points.
            int index = GetSelectIndex();
            if (index >= 0)
            {
                if (roiParamer.PathPoints.Count > 2)
                {
                    var dup = roiParamer.Clone() as DorderixPolylineRoiParameter;
                    dup.PathPoints.RemoveAt(index);
                    var oldIndex = owner.RoiList.IndexOf(roiParamer);
                    owner.RoiList[oldIndex] = dup;
                    if (roiParamer.PathPoints.Count > 0)
                    {
                        owner.ChangeSelectedBaseROI(dup);
                    }
                }
                else
                {
                    VM.Controls.DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_PolyLineMinPointLimit"), VM.Controls.MessageIcons.Error,false);
                }                
            }
        }

        public void CloseTraj()
        {
            // Appends a copy of the first point with Index equal to the old count, then removes
            // and re-adds the same parameter in RoiList and selects it. This edits roiParamer in
            // place, so it has to be set beforehand by a right click, GetSelectIndex or GetIndex.
            roiParamer.PathPoints.Insert(roiParamer.PathPoints.Count, new PolygonPoint() {X = roiParamer.PathPoints[0].X, Y =roiParamer.PathPoints[0].Y,Index= Convert.ToUInt32(roiParamer.PathPoints.Count) });
            owner.RoiList.Remove(roiParamer);
            owner.RoiList.Add(roiParamer);
            owner.ChangeSelectedBaseROI(roiParamer);
        }

        private int GetSelectIndex()
        {
            // Returns the index of the handle whose point is the selected item, or -1 when nothing
            // is selected or the DataContext is not a polyline parameter; it also refreshes
            // roiParamer.
            roiParamer = this.DataContext as DorderixPolylineRoiParameter;
            if (roiParamer != null)
            {
                if (roiParamer.SelectItem != null)
                {
                    for (int i = 0; i < squareAreas.Count; i++)
                    {
                        var rect = squareAreas[i];
                        if (rect.DataContext == roiParamer.SelectItem)
                        {
                            return i;
                        }
                    }
                }
                
            }
            return -1;
        }

        public void InsertPoint()
        {
            // Inserts the stored right-click point before the second end of the nearest segment;
            // for the segment between points 0 and 1 the index is 1, so the new point lands
            // between them.
            int index = GetIndex();
            if (index > 0)
            {
                var dup = roiParamer.Clone() as DorderixPolylineRoiParameter;
                dup.PathPoints.Insert(index, RightMouseUpPoint);
                var oldIndex = owner.RoiList.IndexOf(roiParamer);
                owner.RoiList[oldIndex] = dup;
                owner.ChangeSelectedBaseROI(dup);
            }
        }

        private int GetIndex()
        {
            roiParamer = this.DataContext as DorderixPolylineRoiParameter;
            // Key i + 1 stands for the segment from point i to point i + 1, so a returned key is
            // directly the insert position. With fewer than two points no segment exists and Min
            // throws InvalidOperationException on the empty sequence.
            Dictionary<int, Tuple<PolygonPoint, PolygonPoint>> dic = new Dictionary<int, Tuple<PolygonPoint, PolygonPoint>>();
            Dictionary<int, double> disDic = new Dictionary<int, double>();
            for (int i = 0; i < roiParamer.PathPoints.Count - 1; i++)
            {
                dic.Add(i + 1, new Tuple<PolygonPoint, PolygonPoint>(roiParamer.PathPoints[i], roiParamer.PathPoints[i + 1]));
            }
            foreach (var kv in dic)
            {
                double dis = PointToSegDist(kv.Value.Item1, kv.Value.Item2);
                disDic.Add(kv.Key, dis);
            }

            double mindis = disDic.Values.Min();
            foreach (var kv in disDic)
            {
                if (kv.Value == mindis)
                {
                    return kv.Key;
                }
            }
            return -1;
        }

        public double PointToSegDist(PolygonPoint Point1, PolygonPoint Point2)
        {
            // Distance from the stored right-click point to a segment. cosAngle is |vp1| cos θ /
            // |v21|, the position of the perpendicular foot along the segment: at or below 0 the
            // distance to Point1 is returned, at or above 1 the distance to Point2, otherwise the
            // distance to the line. For (0,0)-(10,0) and click (15,3) the factor is 1.5, giving
            // about 5.83 to (10,0).
            double x = RightMouseUpPoint.X;
            double y = RightMouseUpPoint.Y;
            double x1 = Point1.X;
            double y1 = Point1.Y;
            double x2 = Point2.X;
            double y2 = Point2.Y;

            Vector v1 = new Vector(x1, y1);
            Vector v2 = new Vector(x2, y2);
            Vector v = new Vector(x, y);
            Vector v21 = v2 - v1;
            Vector vp1 = v - v1;
            Vector vp2 = v - v2;

            double angle = Math.Abs(Vector.AngleBetween(v21, vp1)) * Math.PI / 180;
            double cosAngle = (v21.Length) * (vp1.Length) * Math.Cos(angle) / (v21.Length * v21.Length);


            if (cosAngle <= 0) return vp1.Length;
            else if (cosAngle >= 1) return vp2.Length;
            else return GetMinDistance(Point1, Point2, RightMouseUpPoint);
        }

        public static double GetMinDistance(PolygonPoint pt1, PolygonPoint pt2, PolygonPoint pt3)
        {
            // Perpendicular distance to the line through pt1 and pt2 in slope form |k·x − y + b| /
            // sqrt(k² + 1); vertical lines use the X difference instead. For the line
            // (0,0)-(10,10) and point (10,0), k = 1 and b = 0, so the distance is 10 / √2 ≈ 7.07.
            double dis = 0;
            if (pt1.X == pt2.X)
            {
                dis = Math.Abs(pt3.X - pt1.X);
                return dis;
            }
            double slope = (pt2.Y - pt1.Y) / (pt2.X - pt1.X);
            double offset = (pt2.X * pt1.Y - pt1.X * pt2.Y) / (pt2.X - pt1.X);
            dis = Math.Abs(slope * pt3.X - pt3.Y + offset) / Math.Sqrt(slope * slope + 1);
            return dis;
        }

        #endregion
    }
}
