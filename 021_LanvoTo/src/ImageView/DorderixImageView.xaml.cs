/*
 * A WPF user control that shows an image and layers ROI visuals, extra shapes, edge points and an
 * optional red crosshair over it. Three list dependency properties, RoiList, ShapeList and
 * PointsData, each work the same way when replaced: the handler is detached from the old
 * collection, the matching visuals are rebuilt, and a weak collection-changed handler is attached
 * to the new one, so later Add, Remove, Replace and Reset notifications update the display in
 * steps. The roiList dictionary maps each ROI item to its visual so that removals can find it.
 * Setting DrawRoiUIType moves the control into or out of drawing mode through PrepareRawRoi and
 * UnPrepareRawRoi, and the many delegate properties let the host supply callbacks for drawing,
 * copying, pasting and scaling.
 */
namespace LanvoTo.ImageView
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using Apps.Data;
    using Apps.Interface;
    using VMControls.RenderInterface;
    using System.Drawing;

    /// <summary>
    /// DorderixImageView.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixImageView : UserControl, INotifyPropertyChanged, IRoiOwner
    {
        #region
        private bool _IsMulRolModule = false;

        public const float PixOffset = 0.5f;

        public RoiCountChanged OnRoiCountChanged;

        public System.Windows.Forms.PictureBox px;

        private const double step = 0.5;

        private const uint GeoThickness = 1u;

        /// <summary>
        /// 辅助十字线
        /// </summary>
        private Line myHorizontalLine;

        /// <summary>
        /// Together with myHorizontalLine this exists only while IsShowAssistCross is true;
        /// OnIsShowAssistCrossChanged creates both lines and later removes them and sets both back
        /// to null.
        /// </summary>
        private Line myVerticalLine;

        private System.Windows.Window topwindow;

        public float[] PointX_Buffer;

        public float[] PointY_Buffer;

        public int[] PointColor_Buffer;

        public List<byte[]> ExternPoint_Buffer;

        public string _pixelInfoLabel;

        public string _pixelInfo;

        private int _ImageSourceWidth;

        private int _ImageSourceHeight;

        private System.Windows.Size _imageSize;

        private const double MinScale = 0.3;

        private System.Windows.Point mouseOffset;

        private double theTop;

        private double theLeft;

        public string _imageName;

        private SelectionService selectionService;

        /// <summary>
        /// 处理单模块显示多个ROI的情况
        /// </summary>
        public bool IsMulRolModule
        {
            get { return _IsMulRolModule; }
            set
            {
                // PropertyChanged is raised only when the value really changes, which avoids
                // redundant binding updates; FindOrient, ROITypeUI and ContextMenuVisible use the
                // same pattern.
                if (_IsMulRolModule != value)
                {
                    _IsMulRolModule = value;
                    NotifyPropertyChanged("IsMulRolModule");
                }

            }
        }

        /// <summary>
        /// ROI参数改变时进行响应
        /// </summary>
        public event EventHandler<RoiEventArgs> RoiParamChangeEvent;

        /// <summary>
        /// ROI添加
        /// </summary>
        public event EventHandler<RoiEventArgs> RoiAddEvent;

        /// <summary>
        /// ROI删除通知
        /// </summary>
        public event EventHandler<RoiEventArgs> RoiDeleteEvent;

        /// <summary>
        /// ROI被选中消息通知
        /// </summary>
        public event EventHandler<RoiEventArgs> RoiSelectedEvent;


        /// <summary>
        /// 发现更新了Image的事件，用于更新显示图片roi
        /// </summary>
        public event Action<string> UpdateImageEvent;

        /// <summary>
        /// 图像资源发生修改
        /// </summary>
        public event Action<ImageData, ImageData> ImageSourceChangeEvent;

        /// <summary>
        /// 通知roi范围参数的更新
        /// </summary>
        public event Action UpdateRoiEvent;


        /// <summary>
        /// 鼠标点击roi Size时的响应
        /// </summary>
        public RoiSizeChange OnRoiSizeChange { get; set; }

        /// <summary>
        /// 根据传入的Roi用户界面的标记类型，获取其对应的Roi参数
        /// </summary>
        /// <param name="ROIType"></param>
        /// <returns></returns>
        public RoiParameter DoGetExtendROIParam(RoiUIType ROIType)
        {
            // The ROI parameters come entirely from the host callback; with no callback attached
            // the caller gets null and must handle that.
            if (this.OnGetExtendROIParam != null)
            {
                return this.OnGetExtendROIParam(this, ROIType);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 通知形状参数的改变
        /// </summary>
        public RoiParamChange OnRoiParamChange { get; set; }

        /// <summary>
        /// 更新鼠标所在位置的像素值
        /// </summary>
        public PixelChange OnPixelChange { get; set; }

        /// <summary>
        /// 绘制ROI时，mousemove的操作
        /// </summary>
        public DrawRoi_MouseMoveChange OnDrawRoi_MouseMoveChange { get; set; }

        /// <summary>
        /// 更新等待参数的ROI确认为用户选中
        /// </summary>
        public SelectedBaseROIChange OnSelectedBaseROIChange { get; set; }

        /// <summary>
        /// 粘贴ROI时的操作
        /// </summary>
        public SelectedBaseROIChange OnPast { get; set; }

        /// <summary>
        /// Uses the same delegate type as OnPast, so a single handler signature serves both copy
        /// and paste.
        /// </summary>
        public SelectedBaseROIChange OnCopy { get; set; }

        /// <summary>
        /// 绘制ROI时，mouseup的操作
        /// </summary>
        public DrawRoi_MouseUpChange OnDrawRoi_MouseUpChange { get; set; }

        /// <summary>
        /// 绘制ROI时，mousedown的操作
        /// </summary>
        public DrawRoi_MouseDownChange OnDrawRoi_MouseDownChange { get; set; }

        /// <summary>
        /// 绘制ROI时，右键点击mouseup的操作
        /// </summary>
        public DrawRoi_RightMouseUpChange OnDrawRoi_RightMouseUpChange { get; set; }

        /// <summary>
        /// 缩放比例改变时的通知
        /// </summary>
        public ScaleChanged OnScaleChange { get; set; }

        /// <summary>
        /// RoiDeCount時　ROiから文字を削る
        /// </summary>
        public RoiDeCountChanged OnRoiDeCountChanged { get; set; }

        /// <summary>
        /// 点击ROI的事件
        /// </summary>
        public Roi_Click OnRoi_Click { get; set; }

        /// <summary>
        /// 获取非Roi类检测工具的参数
        /// </summary>
        public GetExtendROIParam OnGetExtendROIParam { get; set; }

        /// <summary>
        /// 刷新额外的UI内容，用于图示Polygon的第一个顶点
        /// </summary>
        public FreshExtendContent OnFreshExtendContent { get; set; }

        /// <summary>
        /// 鼠标点击提示
        /// </summary>
        public ControlAlert OnControlAlert { get; set; }

        public SetImageEnd OnSetImageEnd { get; set; }

        /// <summary>
        /// 用于更新ROI的按钮操作
        /// </summary>
        /// <param name="imageName"></param>
        public void UpdateImage(string imageName)
        {
            // With no subscriber attached the call does nothing.
            if (UpdateImageEvent != null)
                UpdateImageEvent(imageName);
        }


        public int FindOrient
        {
            get { return _FindOrient; }
            set
            {
                if (_FindOrient != value)
                {
                    _FindOrient = value;
                    NotifyPropertyChanged("FindOrient");
                }

            }
        }


        /// <summary>
        /// ROI组合类型
        /// </summary>
        public ROITypeUIEnum ROITypeUI
        {
            get { return _ROITypeUI; }
            set
            {
                if (_ROITypeUI != value)
                {
                    _ROITypeUI = value;
                    NotifyPropertyChanged("ROITypeUI");
                }

            }
        }



        /// <summary>
        /// 图像设计宽度
        /// </summary>
        public static double ImageDesignWidth
        {
            // A fixed 500 that GetRatio and GetRatioBySourceWidth divide by the real image width.
            get { return 500; }
        }

        /// <summary>
        /// 右键菜单是否能显示
        /// </summary>
        public bool ContextMenuVisible
        {
            get { return _ContextMenuVisible; }
            set
            {
                if (_ContextMenuVisible != value)
                {
                    _ContextMenuVisible = value;
                    NotifyPropertyChanged("ContextMenuVisible");
                }

            }
        }


        /// <summary>
        /// 保存到文件，是否可用
        /// </summary>
        public bool SaveAs_Enable
        {
            // Computed from Source on each read, so it follows whether an image is currently
            // loaded.
            get { return Source != null; }
        }
        /// <summary>
        /// 只有在非空的情况下才可用.
        /// </summary>
        public bool ExternPast_Enable { get; set; }

        public bool Past_Enable
        {
            // Paste is enabled when the internal paste list has entries or when the host has set
            // ExternPast_Enable; for example, an empty Past_List with ExternPast_Enable true still
            // enables paste.
            get { return Past_List.Count > 0 || ExternPast_Enable; }
        }

        /// <summary>
        /// Size矩形框的高度
        /// </summary>
        public double SizePanelHeight
        {
            get { return (double)GetValue(SizePanelHeightProperty); }
            set { SetValue(SizePanelHeightProperty, value); }
        }

        /// <summary>
        /// SizePanel 字体大小
        /// </summary>
        public double SizePanelFontSize
        {
            get { return (double)GetValue(SizePanelFontSizeProperty); }
            set { SetValue(SizePanelFontSizeProperty, value); }
        }

        /// <summary>
        /// 顶部放置控件
        /// </summary>
        public object TopContent
        {
            get { return GetValue(TopContentProperty); }
            set { SetValue(TopContentProperty, value); }
        }

        public bool IsShowAssistCross
        {
            get { return (bool)this.GetValue(IsShowAssistCrossProperty); }
            set { this.SetValue(IsShowAssistCrossProperty, value); }
        }

        /// <summary>
        /// Dependency-property callback that forwards to the instance; the as-cast with the null
        /// check ignores any object that is not a DorderixImageView.
        /// </summary>
        static void IsShowAssistCrossChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DorderixImageView ui = d as DorderixImageView;
            if (ui != null)
                ui.OnIsShowAssistCrossChanged();
        }
        void OnIsShowAssistCrossChanged()
        {
            // Each switch to true builds two new lines and adds them to the grid; a switch to
            // false removes those same instances and drops the references.
            if (IsShowAssistCross)
            {
                myHorizontalLine = new Line();
                myHorizontalLine.X1 = 0;
                // X1=0 and X2=1 combined with Stretch.Fill make the line stretch across the whole
                // layout slot it gets, so it spans the view at any image size; the vertical line
                // does the same with Y1 and Y2.
                myHorizontalLine.X2 = 1;
                myHorizontalLine.Stretch = System.Windows.Media.Stretch.Fill;
                myHorizontalLine.StrokeThickness = 1;
                myHorizontalLine.Stroke = new System.Windows.Media.BrushConverter().ConvertFromString("#FFFF3C00") as System.Windows.Media.SolidColorBrush;
                // Hit testing is off so that mouse clicks and moves pass through the crosshair to
                // the image and ROIs beneath it.
                myHorizontalLine.IsHitTestVisible = false;
                myHorizontalLine.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

                myVerticalLine = new Line();
                myVerticalLine.Y1 = 0;
                myVerticalLine.Y2 = 1;
                myVerticalLine.Stretch = System.Windows.Media.Stretch.Fill;
                myVerticalLine.StrokeThickness = 1;
                myVerticalLine.Stroke = new System.Windows.Media.BrushConverter().ConvertFromString("#FFFF3C00") as System.Windows.Media.SolidColorBrush;
                myVerticalLine.IsHitTestVisible = false;
                myVerticalLine.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

                AddGridChild(myHorizontalLine);
                AddGridChild(myVerticalLine);

            }
            else
            {
                // Removes the instances stored when the crosshair was turned on.
                RemoveGridChild(myHorizontalLine);
                RemoveGridChild(myVerticalLine);

                myHorizontalLine = null;
                myVerticalLine = null;
            }
        }

        /// <summary>
        /// 挂钩ROI改变时的事件
        /// </summary>
        public System.Windows.Input.ICommand ROIChangedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(ROIChangedCommandProperty); }
            set { SetValue(ROIChangedCommandProperty, value); }
        }

        /// <summary>
        /// 绘制的ROI类型
        /// </summary>
        public RoiUIType DrawRoiUIType
        {
            get { return (RoiUIType)GetValue(DrawRoiUITypeProperty); }
            set { SetValue(DrawRoiUITypeProperty, value); }
        }

        /// <summary>
        /// Changing the ROI type to draw either leaves or enters drawing mode.
        /// </summary>
        private static void OnDrawRoiUITypeCahnged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DorderixImageView ui = d as DorderixImageView;
            RoiUIType oldType = (RoiUIType)e.OldValue;
            RoiUIType newType = (RoiUIType)e.NewValue;
            // Default ends drawing mode. Any other type enters it through the single-argument
            // PrepareRawRoi, which leaves IsDrawOne and IsSignShow as they were.
            if (newType == RoiUIType.Default)
            {
                ui.UnPrepareRawRoi();
            }
            else
            {
                ui.PrepareRawRoi(newType);
            }
        }

        /// <summary>
        /// 绘制的ROI是否可用
        /// </summary>
        public bool ROIVisible
        {
            get { return (bool)GetValue(ROIVisibleProperty); }
            set { SetValue(ROIVisibleProperty, value); }
        }

        /// <summary>
        /// Roi响应鼠标事件的机制
        /// </summary>
        public bool ROIHitTestVisible
        {
            get { return (bool)GetValue(ROIHitTestVisibleProperty); }
            set { SetValue(ROIHitTestVisibleProperty, value); }
        }

        static void ROIHitTestVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DorderixImageView ui = d as DorderixImageView;
            if (ui != null)
                ui.DoROIHitTestVisibleChanged();
        }

        void DoROIHitTestVisibleChanged()
        {
            // PrepareRawRoi sets this property to false and UnPrepareRawRoi sets it to true, so
            // existing ROI visuals ignore the mouse while a new ROI is being drawn.
            mROIView.IsHitTestVisible = this.ROIHitTestVisible;
        }

        /// <summary>
        /// 复制粘贴是否可用
        /// </summary>
        public bool PastCopyEnable
        {
            get { return (bool)GetValue(PastCopyEnableProperty); }
            set { SetValue(PastCopyEnableProperty, value); }
        }


        /// <summary>
        /// 拖拽复制是否可用
        /// </summary>
        public bool DragCopyEanble
        {
            get { return (bool)GetValue(DragCopyEanbleProperty); }
            set { SetValue(DragCopyEanbleProperty, value); }
        }
        /// <summary>
        /// 显示的边缘点数据
        /// </summary>
        public ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT> PointsData
        {
            get { return (ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT>)GetValue(PointsDataProperty); }
            set { SetValue(PointsDataProperty, value); }
        }

        /// <summary>
        /// 边缘点数据改变时刷新显示
        /// </summary>
        public static void OnPointsDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The handler is detached from the old collection before a new one is attached, so the
            // control stops reacting to a list it no longer shows; CollectionChangedEventManager
            // holds weak references, so a list does not keep the control alive.
            if (e.OldValue != null)
            {
                CollectionChangedEventManager.RemoveHandler((e.OldValue as INotifyCollectionChanged), (d as DorderixImageView).PointsData_CollectionChanged);
            }
            (d as DorderixImageView).PointsDataRegister();


            //刷新需要展示的边缘点
            DorderixImageView view = d as DorderixImageView;
            ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT> newList = e.NewValue as ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT>;
            ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT> oldList = e.OldValue as ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT>;
            // A whole new list always triggers a full rebuild of the point layer, not a diff.
            RefreshLargePointList(view, newList, oldList);
        }

        /// <summary>
        /// Rebuilds the point layer from scratch. With an old list and no new one, it clears the
        /// layer and commits it empty. In every other case it clears the layer, adds each point of
        /// newList and commits once with CreatPointK. When both lists are null, the layer is
        /// cleared and committed empty.
        /// </summary>
        private static void RefreshLargePointList(DorderixImageView view, ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT> newList, ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT> oldList)
        {
            // 差异组
            IEnumerable<MVBPATMATCH_EDGEPOINT_OUT> addList = null;
            IEnumerable<MVBPATMATCH_EDGEPOINT_OUT> delList = null;
            // 比较那列表
            if (oldList != null && newList != null)
            {
                addList = newList.Except(oldList);
                delList = oldList.Except(newList);
            }
            else
            {
                // 有旧数据，没新数据，要清空
                if (oldList != null)
                {
                    // An old list with no new list means the points go away; the empty layer is
                    // committed and the method returns early.
                    view.ClearLargePointSet();
                    view.CreatPointK();
                    return;
                }

                // 有新数据，没旧数据，全部增加
                addList = newList;
            }

            if (view != null)
            {
                view.ClearLargePointSet();
                AddPointSet(view, newList);
                view.CreatPointK();
            }
        }
        private static void AddPointSet(DorderixImageView view, ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT> newList)
        {
            // add
            if (newList != null)
            {
                foreach (var item in newList)
                {
                    uint itemp = 0;
                    // score_flag selects the color: 0, 1 and any other value each map to a fixed
                    // ARGB constant. The explicit cast to int keeps the same 32 bits, so in an
                    // unchecked context a value whose top byte is 0xff becomes a negative int.
                    if (item.score_flag == 0)//dark
                    {
                        itemp = 0xff00ff00;
                    }
                    else if (item.score_flag == 1)//brignt
                    {
                        itemp = 0xffffff00;
                    }
                    else// 2
                    {
                        itemp = 0xffff0000;
                    }
                    // Points are only staged here; the caller commits them with CreatPointK after
                    // the loop.
                    view.AddNewPointK(item.x, item.y, (int)itemp);
                }
            }
        }

        /// <summary>
        /// Applies an incremental change: it adds the new points first, then deletes the old ones
        /// by their x and y coordinates, and commits once at the end.
        /// </summary>
        private static void ChangePointSet(DorderixImageView view, IEnumerable<MVBPATMATCH_EDGEPOINT_OUT> addList, IEnumerable<MVBPATMATCH_EDGEPOINT_OUT> delList)
        {
            // add
            if (addList != null)
            {
                foreach (var item in addList)
                {
                    uint itemp = 0;
                    if (item.score_flag == 0)//dark
                    {
                        itemp = 0xff00ff00;
                    }
                    else if (item.score_flag == 1)//brignt
                    {
                        itemp = 0xffffff00;
                    }
                    else// 2
                    {
                        itemp = 0xffff0000;
                    }
                    view.AddNewPointK(item.x, item.y, (int)itemp);
                }
            }

            // del 
            if (delList != null)
            {
                foreach (var item in delList)
                {
                    view.DeletePointK(item.x, item.y);
                }
            }

            view.CreatPointK();
        }
        /// <summary>
        /// Used by PointsData_CollectionChanged with NewItems and OldItems. Add supplies no
        /// OldItems and Remove supplies no NewItems, and the null checks cover both cases; Replace
        /// supplies both.
        /// </summary>
        private static void ChangePointSet(DorderixImageView view, IList addList, IList delList)
        {
            // add
            if (addList != null)
            {
                // The typed foreach casts each element, so an item that is not an
                // MVBPATMATCH_EDGEPOINT_OUT throws InvalidCastException.
                foreach (MVBPATMATCH_EDGEPOINT_OUT item in addList)
                {
                    uint itemp = 0;
                    if (item.score_flag == 0)//dark
                    {
                        itemp = 0xff00ff00;
                    }
                    else if (item.score_flag == 1)//brignt
                    {
                        itemp = 0xffffff00;
                    }
                    else// 2
                    {
                        itemp = 0xffff0000;
                    }
                    view.AddNewPointK(item.x, item.y, (int)itemp);
                }
            }

            // del
            if (delList != null)
            {
                foreach (MVBPATMATCH_EDGEPOINT_OUT item in delList)
                {
                    view.DeletePointK(item.x, item.y);
                }
            }

            // One commit covers the whole batch of adds and deletes.
            view.CreatPointK();
        }
        void PointsDataRegister()
        {
            // A null PointsData gets no handler, so no point updates arrive until a new collection
            // is assigned.
            if (this.PointsData == null) return;
            CollectionChangedEventManager.AddHandler(this.PointsData, PointsData_CollectionChanged);
        }
        void PointsData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //数据清空时，需要进行相应处理
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset carries no OldItems, so the whole point set is dropped instead of deleting
                // points one at a time, and the layer is committed again.
                this.ClearLargePointSet();
                this.CreatPointK();
            }
            else
            {
                // Add, Remove and Replace notifications supply the changed items, which go to the
                // IList overload of ChangePointSet.
                var newList = e.NewItems;
                var oldList = e.OldItems;
                ChangePointSet(this, newList, oldList);
            }
        }
        /// <summary>
        /// 隐藏点击的方框
        /// </summary>
        public void HideSizePanel()
        {
            // Hidden, not Collapsed, keeps the panel's layout slot, so the surrounding layout does
            // not shift.
            this.SizePanel.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// 获取图像控件的宽度，避免反复运算
        /// </summary>
        public double ImageControlWidth
        {
            // This returns the element's Width property, not ActualWidth, so it is NaN until a
            // width has been set.
            get { return this.sImage.Width; }
        }

        /// <summary>
        /// 标记正准备绘制什么类型的ROI
        /// </summary>
        public RoiUIType PrepareRoiType
        {
            get { return _PrepareRoiType; }
            set { _PrepareRoiType = value; }
        }

        /// <summary>
        /// All three overloads turn off hit testing on the ROI layer and mView, record the ROI type
        /// and hide the context menu; they differ only in whether IsDrawOne and IsSignShow are set
        /// as well.
        /// </summary>
        public void PrepareRawRoi(RoiUIType roiType, bool isDrawOne)
        {
            this.ROIHitTestVisible = false;
            mView.IsHitTestVisible = false;
            this.PrepareRoiType = roiType;

            this.IsDrawOne = isDrawOne;
            this.ContextMenuVisible = false;
        }

        public void PrepareRawRoi(RoiUIType roiType, bool isDrawOne, bool isSignShow)
        {
            this.ROIHitTestVisible = false;
            mView.IsHitTestVisible = false;
            this.PrepareRoiType = roiType;

            this.IsDrawOne = isDrawOne;
            this.ContextMenuVisible = false;
            this.IsSignShow = isSignShow;
        }

        public void PrepareRawRoi(RoiUIType roiType)
        {
            this.ROIHitTestVisible = false;
            mView.IsHitTestVisible = false;
            this.PrepareRoiType = roiType;

            this.ContextMenuVisible = false;
        }

        /// <summary>
        /// 取消ROI绘制前的UI准备
        /// </summary>
        public void UnPrepareRawRoi()
        {
            // Reverses PrepareRawRoi: it restores hit testing on both layers, resets the type to
            // Default and shows the context menu again.
            this.ROIHitTestVisible = true;
            mView.IsHitTestVisible = true;
            this.PrepareRoiType = RoiUIType.Default;
            this.ContextMenuVisible = true;
        }

        /// <summary>
        /// UI容器增加一个Roi容器
        /// </summary>
        /// <param name="roiContainer"></param>
        public void AddROIContainer(ROIContainer roiContainer)
        {
            // Grid children later in the collection draw above earlier ones when ZIndex is equal,
            // so index 2 places the container above the first two children. Insert throws if the
            // grid has fewer than two children, and the empty catch turns that into a silent
            // no-op.
            try
            {
                //为保证ROIContainer在最上层显示
                this.VGrid.Children.Insert(2, roiContainer);
            }
            catch
            {
            }
        }

        /// <summary>
        /// UI容器移除一个Roi容器
        /// </summary>
        /// <param name="roiContainer"></param>
        public void RemoveROIContainer(ROIContainer roiContainer)
        {
            try
            {
                // Any exception from the removal is swallowed, so removing a container that was
                // never added has no visible effect.
                this.VGrid.Children.Remove(roiContainer);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获取一个类的特定属性，利用反射，添加对ROI类型的直接判断
        /// </summary>
        /// <param name="model"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public object GetPropertieByClass(Object model, String name)
        {
            // Scans the type's public properties for an exact, case-sensitive name match and
            // returns the value of the first one found. It returns null when no property matches,
            // which looks the same as a property whose value is null; a null model throws
            // NullReferenceException.
            Type type = model.GetType();
            Object result = null;
            PropertyInfo[] properties = type.GetProperties();
            foreach (PropertyInfo p in properties)
            {
                if (p.Name == name)
                {
                    result = p.GetValue(model, null);
                    break;
                }
            }
            return result;
        }

        public double ViewScale
        {
            get
            {
                // Exposes the current zoom factor held in viewScal; it is read-only from outside.
                return viewScal;
            }
        }

        /// <summary>
        /// 供外部使用的获取图像数据的源头
        /// </summary>
        public System.Windows.Controls.Image SourceImage
        {
            get
            {
                return this.sImage;
            }
        }

        /// <summary>
        /// 供外部使用的获取图像数据的缩放比例
        /// </summary>
        public ScaleTransform ScaleTransform
        {
            get
            {
                return this.sfr;
            }
        }

        /// <summary>
        /// 绘制的Polygon类型最大的点数
        /// </summary>
        public int MaxPolygonPointNum
        {
            get { return _MaxPolygonPointNum; }
            set
            {
                // Values of 2 or less throw and leave the field unchanged; for example 3 is
                // accepted and 2 is rejected.
                if (value > 2)
                    _MaxPolygonPointNum = value;
                else
                    throw new Exception("Param Error");
            }
        }

        /// <summary>
        /// 模拟比例
        /// </summary>
        /// <returns></returns>
        public double GetRatio()
        {
            // Returns 1 when no image is loaded; otherwise it returns 500 divided by the source
            // width, so a 2000-pixel-wide image gives 0.25.
            if (this.Source == null)
                return 1;
            return DorderixImageView.ImageDesignWidth / ImageSourceWidth;
        }

        /// <summary>
        /// 根据图片宽度获取图片比例
        /// </summary>
        /// <returns></returns>
        public static double GetRatioBySourceWidth(double SourceWidth)
        {
            // A zero width returns 1 instead of dividing; for example 1000 gives 0.5.
            if (SourceWidth == 0)
                return 1;

            return DorderixImageView.ImageDesignWidth / SourceWidth;
        }

        /// <summary>
        /// 模拟的图像宽度
        /// </summary>
        /// <returns></returns>
        public double GetImageWidth()
        {
            // Checks sImage.Source and returns 0 when nothing is shown, so callers get a zero size
            // instead of a stale stored width.
            if (this.sImage.Source == null)
                return 0;
            return ImageSourceWidth;
        }

        /// <summary>
        /// 模拟的图像高度
        /// </summary>
        /// <returns></returns>
        public double GetImageHeight()
        {
            if (this.sImage.Source == null)
                return 0;
            return ImageSourceHeight;
        }

        /// <summary>
        /// 添加形状到RoiView里
        /// </summary>
        public IList ShapeList
        {
            get { return GetValue(ShapeListProperty) as IList; }
            set { SetValue(ShapeListProperty, value); }
        }

        /// <summary>
        /// 添加形状到RoiView里
        /// </summary>
        private static void OnShapeListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Unlike RoiList, a new ShapeList only moves the change handler and recommits through
            // CreatPointK; no visuals are rebuilt here.
            if (e.OldValue != null)
            {
                CollectionChangedEventManager.RemoveHandler((e.OldValue as INotifyCollectionChanged), (d as DorderixImageView).ShapeList_CollectionChanged);
            }
            (d as DorderixImageView).ShapeListRegister();
            (d as DorderixImageView).CreatPointK();
        }
        void ShapeListRegister()
        {
            // ShapeList is typed as IList, so a plain list without change notifications gets no
            // handler and later edits to it go unnoticed.
            if (this.ShapeList as INotifyCollectionChanged == null) return;

            CollectionChangedEventManager.AddHandler(this.ShapeList as INotifyCollectionChanged, ShapeList_CollectionChanged);
        }
        void ShapeList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every kind of change, whatever e contains, leads to a full CreatPointK commit.
            this.CreatPointK();
        }

        /// <summary>
        /// 把IList中的的形状绘制到视图中
        /// </summary>
        /// <param name="proiList"></param>
        private void DrawShape(IList proiList)
        {
            ShapeParameter param;
            FrameworkElement element;

            if (proiList == null)
                return;

            foreach (var item in proiList)
            {

                param = item as ShapeParameter;
                // Items that are not ShapeParameter instances are skipped.
                if (param == null)
                    continue;

                element = null;

                if (param is DorderixRectangleShapeParameter)
                {
                }
                AddChild(element);


                // 添加到集合中
                if (!shapeHashtable.ContainsKey(item))
                {
                    shapeHashtable.Add(item, element);

                    if (viewScal != 0)
                    {
                        if (this.OnScaleChange != null)
                            this.OnScaleChange(this.sfr, viewScal);
                    }
                }
            }
        }

        #endregion
        /// <summary>
        /// 添加Roi到RoiView里
        /// </summary>
        public ObservableCollection<object> RoiList
        {
            get { return GetValue(RoiListProperty) as ObservableCollection<object>; }
            set { SetValue(RoiListProperty, value); }
        }

        /// <summary>
        /// 添加Roi到RoiView里
        /// </summary>
        private static void OnRoiListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                CollectionChangedEventManager.RemoveHandler((e.OldValue as INotifyCollectionChanged), (d as DorderixImageView).RoiList_CollectionChanged);
            }

            // Every visual from the previous list is removed from both the main view and the ROI
            // layer and the map is cleared. The whole new list is then drawn with the flag false,
            // whereas the incremental handler passes true, and only after that is the change
            // handler attached.
            foreach (var item in (d as DorderixImageView).roiList.Values)
            {
                (d as DorderixImageView).RemoveChild(item as FrameworkElement);
                (d as DorderixImageView).RemoveROIChild(item as FrameworkElement);
            }
            (d as DorderixImageView).roiList.Clear();
            (d as DorderixImageView).DrawRoi((d as DorderixImageView).RoiList, false);

            (d as DorderixImageView).RoiListRegister();
        }

        /// <summary>
        /// 注册ROI列表变化
        /// 用于帮助父级检测键值对
        /// </summary>
        public void RoiListRegister()
        {
            // A null RoiList gets no handler; OnRoiListChanged has already cleared the old visuals
            // by this point.
            if (this.RoiList == null) return;

            CollectionChangedEventManager.AddHandler(this.RoiList, RoiList_CollectionChanged);
        }

        void RoiList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Move has no case, so reordering the collection leaves the visuals unchanged.
            switch (e.Action)
            {
                // Reset carries no OldItems, so every tracked visual is removed and the map is
                // emptied; nothing is redrawn here.
                case NotifyCollectionChangedAction.Reset:
                    foreach (var itemo in roiList.Values)
                    {
                        RemoveROIChild(itemo as FrameworkElement);
                        RemoveChild(itemo as FrameworkElement);
                    }
                    roiList.Clear();
                    break;
                case NotifyCollectionChangedAction.Add:
                    DrawRoi(e.NewItems, true);
                    break;

                // Replace removes the visuals of the old items, then draws the new ones
                // incrementally.
                case NotifyCollectionChangedAction.Replace:
                    foreach (var item in e.OldItems)
                    {
                        // Null items, and items that were never drawn and so are not in roiList,
                        // are skipped.
                        if (item != null && roiList.ContainsKey(item))
                        {
                            var visual = roiList[item];
                            RemoveROIChild(visual as FrameworkElement);
                            RemoveChild(visual as FrameworkElement);
                            roiList.Remove(item);
                        }
                    }
                    DrawRoi(e.NewItems, true);
                    break;

                case NotifyCollectionChangedAction.Remove:

                    foreach (var item in e.OldItems)
                    {
                        if (item != null && roiList.ContainsKey(item))
                        {
                            var visual = roiList[item];
                            RemoveROIChild(visual as FrameworkElement);
                            RemoveChild(visual as FrameworkElement);
                            roiList.Remove(item);
                            // Only Remove calls ChangeRoiDeCount; Replace and Reset remove visuals
                            // without it.
                            ChangeRoiDeCount(item);
                        }
                    }

                    break;
            }
        }
    }
}
