/*
 * Shows an image in a viewbox that can be zoomed and panned, and draws measurement overlays on top
 * of it. The overlays are vector shapes and text in the mView canvas, large point sets written
 * straight into a bitmap, ROI elements, an optional pixel grid, and an editable path of line and
 * arc segments. Image coordinates reach the canvas through GetRatio, which maps the image width
 * onto a 500-unit design width. Stroke widths are divided by sfr.ScaleX times viewScal, so lines
 * keep a steady thickness on screen. Zoom, pan and resize set needFlash or needFlashPoint, and
 * viewbox_LayoutUpdated redraws the grid and the point bitmap once layout has settled.
 */
using Apps.Data;
using Apps.Interface;
using Mvvm.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// DorderixImageView2.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixImageView2 : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The On... properties below hold single callbacks of these shapes. Every call site shown
        /// checks the callback for null first, so an unset callback is simply skipped.
        /// </summary>
        public delegate void ControlAlert(object sender, string msg);
        public delegate void DataChanged(int nChangedDataIndex);
        public delegate void DrawRoi_MouseDownChange(object sender, MouseEventArgs e);
        public delegate void DrawRoi_MouseMoveChange(object sender, MouseEventArgs e);
        public delegate void DrawRoi_MouseUpChange(object sender, MouseEventArgs e);
        public delegate void DrawRoi_RightMouseUpChange(object sender, MouseEventArgs e);
        public delegate void FreshExtendContent(object sender, object Tag);
        public delegate RoiParameter GetExtendROIParam(object sender, RoiUIType ROIType);
        public delegate void PixelChange(int X, int Y);
        public delegate void RoiCountChanged(object Roi);
        public delegate void RoiDeCountChanged(object Roi);
        public delegate void RoiParamChange(object Date);
        public delegate void RoiSizeChange(RoiDate Date);
        public delegate void Roi_Click(object sender, MouseEventArgs e);
        public delegate void ScaleChanged(object sender, object Tag);
        public delegate void SelectedBaseROIChange(object sender, object Data);
        public delegate void SelectedDataChanged(int nChangedDataIndex);

        /// <summary>
        /// Tells Canvas_MouseMove what a grabbed handle is. Corner is a segment end point or the
        /// figure's start point, and CircleMiddlePoint is the middle one of the three points that
        /// define an arc.
        /// </summary>
        private enum CornerType
        {
            Corner = 0,
            CircleMiddlePoint = 1,
        }

        /// <summary>
        /// RGB fallbacks for extern point sets that have no colour of their own. CreatPointK ORs
        /// them with an alpha byte built from the opacity, so opacity 1 turns 0x00FF00 into
        /// 0xFF00FF00.
        /// </summary>
        public static int DefaultOkColor = 0x00FF00;

        public static int DefaultNgColor = 0xFFFF00;

        /// <summary>
        /// Shift in image pixels applied on each paste. The source ROI moves along with the copy,
        /// so pasting the same ROI again lands 4, 8, 12 pixels away.
        /// </summary>
        private static int OffSet = 4;

        /// <summary>
        /// Added to image coordinates before scaling so that shapes sit on pixel centres: pixel 10
        /// maps to 10.5 × ratio.
        /// </summary>
        public const float PixOffset = 0.5f;

        public System.Windows.Forms.PictureBox px;

        private const uint GeoThickness = 1;

        private CornerType _cornerType;

        public bool ExternPast_Enable { get; set; }
        /// <summary>
        /// Paste is available when something has been copied into Past_List, or when the host
        /// reports its own paste content through ExternPast_Enable.
        /// </summary>
        public bool Past_Enable
        {
            get
            {
                return Past_List.Count > 0 || ExternPast_Enable;
            }
        }
        /// <summary>
        /// Copied ROIs. The paste and copy commands below read only the keys of this dictionary.
        /// </summary>
        public Dictionary<RoiParameter, Point> Past_List = new Dictionary<RoiParameter, Point>();
        /// <summary>
        /// Holds the elements created by the drawing methods without the E suffix. ClearShapes
        /// removes exactly these from mView, and ResizeByScale recomputes their stroke widths.
        /// </summary>
        private List<FrameworkElement> shapeList = new List<FrameworkElement>();
        /// <summary>
        /// Holds the elements created by the ...E drawing methods. ResizeByScale walks this list to
        /// rescale strokes, and ClearShapesE resets it together with mView.
        /// </summary>
        private List<FrameworkElement> shapeListE = new List<FrameworkElement>();

        public RoiSizeChange OnRoiSizeChange { get; set; }
        public RoiParamChange OnRoiParamChange { get; set; }
        public PixelChange OnPixelChange { get; set; }
        public DrawRoi_MouseMoveChange OnDrawRoi_MouseMoveChange { get; set; }
        public SelectedBaseROIChange OnSelectedBaseROIChange { get; set; }
        public SelectedBaseROIChange OnPast { get; set; }
        public SelectedBaseROIChange OnCopy { get; set; }
        public DrawRoi_MouseUpChange OnDrawRoi_MouseUpChange { get; set; }
        public DrawRoi_MouseDownChange OnDrawRoi_MouseDownChange { get; set; }
        public DrawRoi_RightMouseUpChange OnDrawRoi_RightMouseUpChange { get; set; }
        public ScaleChanged OnScaleChange { get; set; }
        public RoiCountChanged OnRoiCountChanged { get; set; }
        public RoiDeCountChanged OnRoiDeCountChanged { get; set; }
        public Roi_Click OnRoi_Click { get; set; }
        public GetExtendROIParam OnGetExtendROIParam { get; set; }
        public FreshExtendContent OnFreshExtendContent { get; set; }
        public ControlAlert OnControlAlert { get; set; }

        /// <summary>
        /// Asks the host for an ROI parameter of the requested type. Returns null when no handler
        /// is attached, so callers have to handle null.
        /// </summary>
        public RoiParameter DoGetExtendROIParam(RoiUIType ROIType)
        {
            if (OnGetExtendROIParam != null)
            { 
                return OnGetExtendROIParam(this, ROIType);
            }
            return null;
        }

        private ROITypeUIEnum _ROITypeUI = ROITypeUIEnum.Cover;

        /// <summary>
        /// While this is CirDefect, CtrlVCommandCmdExecute does nothing. A change notification
        /// fires only when the value really changes.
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
        /// Multiplier used in ResizeByScale for the point-mark paths and the three colour paths,
        /// giving them 1.5 screen pixels of stroke. CreateArrowE and viewbox_MouseMove declare
        /// locals with the same name that hide this field.
        /// </summary>
        private double rate = 1.5;
        /// <summary>
        /// Width in canvas units that every image is mapped to. GetRatio divides it by the image
        /// width, so a 2000-pixel image gets ratio 0.25 and a 250-pixel image gets ratio 2.
        /// </summary>
        public static double ImageDesignWidth
        {
            get
            {
                return 500;
            }
        }

        private bool _ContextMenuVisible = true;
        /// <summary>
        /// PrepareRawRoi clears this and UnPrepareRawRoi sets it again, so the context menu is off
        /// for the whole ROI drawing mode.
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

        public static readonly DependencyProperty SizePanelHeightProperty = DependencyProperty.Register(
            "SizePanelHeight", typeof(double), typeof(DorderixImageView2),
            new PropertyMetadata(30d));

        public double SizePanelHeight
        {
            get { return (double)GetValue(SizePanelHeightProperty); }
            set { SetValue(SizePanelHeightProperty, value); }
        }

        public static readonly DependencyProperty SizePanelFontSizeProperty = DependencyProperty.Register(
            "SizePanelFontSize", typeof(double), typeof(DorderixImageView2),
            new PropertyMetadata(14d));
        public double SizePanelFontSize
        {
            get { return (double)GetValue(SizePanelFontSizeProperty); }
            set { SetValue(SizePanelFontSizeProperty, value); }
        }

        public static readonly DependencyProperty TopContentProperty = DependencyProperty.Register(
            "TopContent", typeof(object), typeof(DorderixImageView2),
            new PropertyMetadata((PropertyChangedCallback)null));

        public object TopContent
        {
            get { return GetValue(TopContentProperty); }
            set { SetValue(TopContentProperty, value); }
        }

        public static readonly DependencyProperty IsShowAssistCrossProperty = DependencyProperty.Register(
            "IsShowAssistCross", typeof(bool),
            typeof(DorderixImageView2), new PropertyMetadata(false, IsShowAssistCrossChanged));
        /// <summary>
        /// Toggled by the radio button handlers. Its change callback adds or removes the crosshair
        /// lines, and since WPF only calls that callback on an actual value change, the lines are
        /// never added twice.
        /// </summary>
        public bool IsShowAssistCross
        {
            get => (bool)GetValue(IsShowAssistCrossProperty);
            set => SetValue(IsShowAssistCrossProperty, value);
        }

        /// <summary>
        /// The crosshair lines, which exist only while IsShowAssistCross is true. They are kept so
        /// that the same instances can later be removed from mainGrid.
        /// </summary>
        Line myHorizontalLine;
        Line myVerticalLine;
        private static void IsShowAssistCrossChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixImageView2).OnIsShowAssistCrossChanged();
        }

        private void OnIsShowAssistCrossChanged()
        {
            if (IsShowAssistCross)
            {
                // Each line spans 0 to 1, and Stretch.Fill scales that span to the grid's size.
                // Hit testing is off so the crosshair never takes mouse events away from the image
                // below it.
                myHorizontalLine = new Line()
                {
                    X1 = 0,
                    X2 = 1,
                    Stretch = Stretch.Fill,
                    StrokeThickness = 1,
                    Stroke = (SolidColorBrush)(new BrushConverter()).ConvertFromString("#FFFF3C00"),
                    IsHitTestVisible = false,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                };
                myVerticalLine = new Line()
                {
                    Y1 = 0,
                    Y2 = 1,
                    Stretch = Stretch.Fill,
                    StrokeThickness = 1,
                    Stroke = (SolidColorBrush)(new BrushConverter()).ConvertFromString("#FFFF3C00"),
                    IsHitTestVisible = false,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                };
                AddGridChild(myHorizontalLine);
                AddGridChild(myVerticalLine);
            }
            else
            {
                // Removal goes through RemoveGridChild, which ignores any exception, and the
                // references are then dropped so the next toggle creates fresh lines.
                RemoveGridChild(myHorizontalLine);
                RemoveGridChild(myVerticalLine);
                myHorizontalLine = null;
                myVerticalLine = null;
            }
        }

        public static readonly DependencyProperty ROIVisibleProperty = DependencyProperty.Register(
            "ROIVisible", typeof(bool),
            typeof(DorderixImageView2), new PropertyMetadata(true));

        public bool ROIVisible
        {
            get => (bool)GetValue(ROIVisibleProperty);
            set => SetValue(ROIVisibleProperty, value);
        }

        public static readonly DependencyProperty ROIHitTestVisibleProperty = DependencyProperty.Register(
            "ROIHitTestVisible", typeof(bool),
            typeof(DorderixImageView2), new PropertyMetadata(true, ROIHitTestVisibleChanged));

        /// <summary>
        /// Copied into mROIView.IsHitTestVisible. PrepareRawRoi and UnPrepareRawRoi set that flag
        /// directly, so the property value and the canvas can differ while an ROI is being drawn.
        /// </summary>
        public bool ROIHitTestVisible
        {
            get => (bool)GetValue(ROIHitTestVisibleProperty);
            set => SetValue(ROIHitTestVisibleProperty, value);
        }

        static void ROIHitTestVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixImageView2).DoROIHitTestVisibleChanged();
        }

        private void DoROIHitTestVisibleChanged()
        {
            this.mROIView.IsHitTestVisible = ROIHitTestVisible;
        }


        public static readonly DependencyProperty PastCopyEnableProperty = DependencyProperty.Register(
            "PastCopyEnable", typeof(bool),
            typeof(DorderixImageView2), new PropertyMetadata(true));

        /// <summary>
        /// Gate for both keyboard commands: while it is false, Ctrl+C and Ctrl+V do nothing.
        /// </summary>
        public bool PastCopyEnable
        {
            get => (bool)GetValue(PastCopyEnableProperty);
            set => SetValue(PastCopyEnableProperty, value);
        }

        public static readonly DependencyProperty DragCopyEanbleProperty = DependencyProperty.Register(
            "DragCopyEanble", typeof(bool),
            typeof(DorderixImageView2), new PropertyMetadata(false));

        public bool DragCopyEanble
        {
            get => (bool)GetValue(DragCopyEanbleProperty);
            set => SetValue(DragCopyEanbleProperty, value);
        }

        public static readonly DependencyProperty PointsDataProperty = DependencyProperty.Register(
            "PointsData",
            typeof(ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT>),
            typeof(DorderixImageView2), new PropertyMetadata(null, OnPointsDataChanged));

        /// <summary>
        /// Source of the large point set. Its items are copied into the PointX/Y/Color buffers and
        /// painted by CreatPointK rather than being bound as elements.
        /// </summary>
        public ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT> PointsData
        {
            get { return (ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT>)GetValue(PointsDataProperty); }
            set
            {
                SetValue(PointsDataProperty, value);
            }
        }

        /// <summary>
        /// Moves the weak collection handler from the old list to the new one, then rebuilds the
        /// buffers. PointsDataRegister reads PointsData, which already returns the new value inside
        /// this callback.
        /// </summary>
        public static void OnPointsDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                CollectionChangedEventManager.RemoveHandler(e.OldValue as INotifyCollectionChanged, (d as DorderixImageView2).PointsData_CollectionChanged);
            }
            (d as DorderixImageView2).PointsDataRegister();

            DorderixImageView2 view = d as DorderixImageView2;
            ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT> newList = e.NewValue as ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT>;
            ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT> oldList = e.OldValue as ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT>;
            RefreshLargePointList(view, newList, oldList);
        }

        /// <summary>
        /// When only an old list exists (PointsData set to null), the buffers are emptied and the
        /// bitmap is repainted without points. Otherwise the buffers are cleared and every item of
        /// the new list is added again, so the buffers always mirror newList.
        /// </summary>
        static void RefreshLargePointList(DorderixImageView2 view, ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT> newList, ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT> oldList)
        {
            IEnumerable<MVBPATMATCH_EDGEPOINT_OUT> addList = null;
            IEnumerable<MVBPATMATCH_EDGEPOINT_OUT> delList = null;
            if (oldList != null && newList != null)
            {
                addList = newList.Except(oldList);
                delList = oldList.Except(newList);
            }
            else
            {
                if (oldList != null)
                {
                    view.ClearLargePointSet();
                    view.CreatPointK();
                    return;
                }
                else
                {
                    addList = newList;
                }
            }
            if (view != null)
            {
                view.ClearLargePointSet();
                AddPointSet(view, newList);
                view.CreatPointK();
            }
        }

        /// <summary>
        /// Maps score_flag to an opaque colour: 0 gives 0xFF00FF00 (green), 1 gives 0xFFFFFF00
        /// (yellow), and any other value gives 0xFFFF0000 (red). The uint is reinterpreted as an
        /// int for the Bgra32 pixel write in CreatPointK, where 0xAARRGGBB lands in memory as the
        /// bytes B, G, R, A.
        /// </summary>
        static void AddPointSet(DorderixImageView2 view, ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT> newList)
        {
            if (newList != null)
            {
                foreach (MVBPATMATCH_EDGEPOINT_OUT pot in newList)
                {
                    uint flagColor = 0;
                    if (pot.score_flag == 0)
                    {
                        flagColor = 0xFF00FF00;
                    }
                    else if (pot.score_flag == 1)
                    {
                        flagColor = 0xFFFFFF00;
                    }
                    else
                    {
                        flagColor = 0xFFFF0000;
                    }
                    view.AddNewPointK(pot.x, pot.y, (int)flagColor);
                }
            }
        }

        /// <summary>
        /// Incremental update. Additions are appended to the end of the buffers, deletions only
        /// mark matching entries (see DeletePointK), and a single CreatPointK repaints at the end.
        /// </summary>
        static void ChangePointSet(DorderixImageView2 view, IEnumerable<MVBPATMATCH_EDGEPOINT_OUT> addList, IEnumerable<MVBPATMATCH_EDGEPOINT_OUT> delList)
        {
            if (addList != null)
            {
                foreach (MVBPATMATCH_EDGEPOINT_OUT pot in addList)
                {
                    uint flagColor = 0;
                    if (pot.score_flag == 0)
                    {
                        flagColor = 0xFF00FF00;
                    }
                    else if (pot.score_flag == 1)
                    {
                        flagColor = 0xFFFFFF00;
                    }
                    else
                    {
                        flagColor = 0xFFFF0000;
                    }
                    view.AddNewPointK(pot.x, pot.y, (int)flagColor);
                }
            }
            if (delList != null)
            {
                foreach (MVBPATMATCH_EDGEPOINT_OUT pot in delList)
                {
                    view.DeletePointK(pot.x, pot.y);
                }
            }
            view.CreatPointK();
        }

        /// <summary>
        /// Same as the overload above, but for the untyped NewItems and OldItems lists of a
        /// collection-change event. Each item must be an MVBPATMATCH_EDGEPOINT_OUT, or the cast in
        /// the foreach throws.
        /// </summary>
        static void ChangePointSet(DorderixImageView2 view, System.Collections.IList addList, System.Collections.IList delList)
        {
            if (addList != null)
            {
                foreach (MVBPATMATCH_EDGEPOINT_OUT pot in addList)
                {
                    uint flagColor = 0;
                    if (pot.score_flag == 0)
                    {
                        flagColor = 0xFF00FF00;
                    }
                    else if (pot.score_flag == 1)
                    {
                        flagColor = 0xFFFFFF00;
                    }
                    else
                    {
                        flagColor = 0xFFFF0000;
                    }
                    view.AddNewPointK(pot.x, pot.y, (int)flagColor);
                }
            }
            if (delList != null)
            {
                foreach (MVBPATMATCH_EDGEPOINT_OUT pot in delList)
                {
                    view.DeletePointK(pot.x, pot.y);
                }
            }
            view.CreatPointK();
        }

        /// <summary>
        /// Uses CollectionChangedEventManager, a weak event, so the collection does not keep this
        /// control alive. Dispose removes the handler explicitly.
        /// </summary>
        void PointsDataRegister()
        {
            if (PointsData == null)
            {
                return;
            }
            CollectionChangedEventManager.AddHandler(PointsData, PointsData_CollectionChanged);
        }

        /// <summary>
        /// Reset clears the whole point set, including ExternPoint_Buffer, and commits the layer
        /// again. Other actions apply OldItems and NewItems, so Replace and Move become a delete
        /// plus an add. Removal matches points by exact x and y.
        /// </summary>
        void PointsData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ClearLargePointSet();
                CreatPointK();
            }
            else
            {
                System.Collections.IList addList = e.NewItems;
                System.Collections.IList delList = e.OldItems;
                ChangePointSet(this, addList, delList);
            }
        }

        public static readonly DependencyProperty ShapeListProperty = DependencyProperty.Register(
            "ShapeList", typeof(System.Collections.IList),
            typeof(DorderixImageView2), new PropertyMetadata(null, OnShapeListChanged));

        /// <summary>
        /// Items that implement IRect are drawn as rotated rectangles into the point bitmap by
        /// CreatPointK. Any change to the list, or to the property itself, triggers a full repaint.
        /// ClearShapesE clears this list in place.
        /// </summary>
        public System.Collections.IList ShapeList
        {
            get { return (System.Collections.IList)GetValue(ShapeListProperty); }
            set
            {
                SetValue(ShapeListProperty, value);
            }
        }

        /// <summary>
        /// Moves the weak handler from the old list to the new one and repaints. A list that does
        /// not implement INotifyCollectionChanged is still drawn, but later changes to it are not
        /// tracked.
        /// </summary>
        static void OnShapeListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                CollectionChangedEventManager.RemoveHandler(e.OldValue as INotifyCollectionChanged,
                    (d as DorderixImageView2).ShapeList_CollectionChanged);
            }
            (d as DorderixImageView2).ShapeListRegister();
            (d as DorderixImageView2).CreatPointK();
        }

        void ShapeListRegister()
        {
            if (ShapeList as INotifyCollectionChanged == null)
                return;
            CollectionChangedEventManager.AddHandler(ShapeList as INotifyCollectionChanged, ShapeList_CollectionChanged);
        }

        void ShapeList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CreatPointK();
        }

        void DrawShape(System.Collections.IList proiList)
        {
            if (proiList == null)
                return;
            foreach (var item in proiList)
            {
                var key = item as ShapeParameter;
                if (key != null)
                {
                    FrameworkElement shape = null;
                    if (key is DorderixRectangleShapeParameter)
                    {
                    }
                    AddChild(shape);
                    if (!shapeHashtable.ContainsKey(item))
                    {
                        shapeHashtable.Add(item, shape);
                        if (viewScal != 0)
                        {
                            OnScaleChange?.Invoke(sfr, viewScal);
                        }
                    }
                }
            }
        }


        private Hashtable shapeHashtable = new Hashtable();

        public static readonly DependencyProperty RoiListProperty = DependencyProperty.Register(
            "RoiList", typeof(ObservableCollection<object>),
            typeof(DorderixImageView2), new PropertyMetadata(null, OnRoiListChanged));

        /// <summary>
        /// ROI parameter objects. The roiList table below maps each of them to the element rendered
        /// for it, which is how removal finds that element.
        /// </summary>
        public ObservableCollection<object> RoiList
        {
            get { return (ObservableCollection<object>)GetValue(RoiListProperty); }
            set
            {
                SetValue(RoiListProperty, value);
            }
        }

        /// <summary>
        /// Removes every rendered ROI from both canvases before drawing the new list, so no element
        /// of the old list survives a property swap. The handler is attached last, after the
        /// initial draw.
        /// </summary>
        static void OnRoiListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                CollectionChangedEventManager.RemoveHandler(e.OldValue as INotifyCollectionChanged,
                    (d as DorderixImageView2).RoiList_CollectionChanged);
            }
            foreach (var item in (d as DorderixImageView2).roiList.Values)
            {
                (d as DorderixImageView2).RemoveChild(item as FrameworkElement);
                (d as DorderixImageView2).RemoveROIChild(item as FrameworkElement);
            }
            (d as DorderixImageView2).roiList.Clear();
            (d as DorderixImageView2).DrawRoi((d as DorderixImageView2).RoiList);
            (d as DorderixImageView2).RoiListRegister();
        }

        public void RoiListRegister()
        {
            if (RoiList == null)
            {
                return;
            }
            CollectionChangedEventManager.AddHandler(RoiList, RoiList_CollectionChanged);
        }

        /// <summary>
        /// Returns the value of the first public property whose name matches exactly
        /// (case-sensitive), or null if there is none. model must not be null, because GetType is
        /// called on it.
        /// </summary>
        public object GetPropertieByClass(object model, string name)
        {
            Type type = model.GetType();
            //获取属性名为name的属性的值
            object value = null;
            //获得type类中所有的属性
            System.Reflection.PropertyInfo[] Propertys = type.GetProperties();
            foreach (var item in Propertys)
            {
                if (item.Name == name)
                {
                    value = item.GetValue(model, null);
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// Reset removes every rendered ROI, Add renders the new items, and Remove removes each
        /// rendered element and raises OnRoiDeCountChanged for each item. Replace and Move fall
        /// through with no effect, and Reset raises no count callback.
        /// </summary>
        void RoiList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    foreach (var item in roiList.Values)
                    {
                        RemoveROIChild(item as FrameworkElement);
                        RemoveChild(item as FrameworkElement);
                    }
                    roiList.Clear();
                    break;
                case NotifyCollectionChangedAction.Add:
                    DrawRoi(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object item in e.OldItems)
                    {
                        if (roiList.ContainsKey(item))//判断子对象是否存在
                        {
                            var renderObj = roiList[item];
                            RemoveROIChild(renderObj as FrameworkElement);
                            RemoveChild(renderObj as FrameworkElement);
                            roiList.Remove(item);
                            ChangeRoiDeCount(item);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Key: an ROI object from RoiList. Value: the element rendered for it, which is taken out
        /// of both mROIView and mView when the ROI is deleted.
        /// </summary>
        Hashtable roiList = new Hashtable();

        public void DrawRoi(IList proiList)
        {
            if (proiList == null)
                return;
        }

        /// <summary>
        /// The public forwarders below let ROI elements raise the host callbacks through this
        /// control. Each does nothing when its callback is unset.
        /// </summary>
        public void DoRoiClick(object Sender, MouseEventArgs e)
        {
            if (OnRoi_Click != null)
            {
                OnRoi_Click(Sender, e);
            }
        }

        public void ChangeSelectedBaseROI(object data)
        {
            if (OnSelectedBaseROIChange != null)
            {
                OnSelectedBaseROIChange(this, data);
            }
        }

        public void ChangeRoiDeCount(object data)
        {
            if (OnRoiDeCountChanged != null)
            {
                OnRoiDeCountChanged(data);
            }
        }

        public void ChangeRoiCount(object data)
        {
            if (OnRoiCountChanged != null)
            {
                OnRoiCountChanged(data);
            }
        }
        public void dorderixImageView_OnROIParamChanged(object Param)
        {
            if (OnRoiParamChange != null)
            {
                OnRoiParamChange(Param);
            }
        }

        public void SetSizePanelVisible(Visibility visibility)
        {
            SizePanel.Visibility = visibility;
        }

        public void SetMousePanelVisible(Visibility visibility)
        {
            MousePanel.Visibility = visibility;
        }

        public void HideSizePanel()
        {
            SizePanel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Layout width of the image element, not the bitmap's pixel width. viewbox_SizeChanged
        /// divides the viewbox's ActualWidth by this same value to get viewScal.
        /// </summary>
        public double ImageControlWidth { get => sImage.Width; }

        private RoiUIType _PrepareRoiType = RoiUIType.Default;

        public RoiUIType PrepareRoiType
        {
            get { return _PrepareRoiType; }
            set { _PrepareRoiType = value; }
        }

        public bool IsDrawOne = false;

        /// <summary>
        /// Enters ROI drawing mode. Both overlay canvases stop hit testing so clicks reach the
        /// image, and any PrepareRoiType other than Default makes the mouse handlers forward events
        /// to the OnDrawRoi_* callbacks instead of panning. The one-argument overload leaves
        /// IsDrawOne unchanged.
        /// </summary>
        public void PrepareRawRoi(RoiUIType roiType, bool isDrawOne)
        {
            mROIView.IsHitTestVisible = false;
            mView.IsHitTestVisible = false;
            PrepareRoiType = roiType;
            IsDrawOne = isDrawOne;
            ContextMenuVisible = false;
        }

        public void PrepareRawRoi(RoiUIType roiType)
        {
            mROIView.IsHitTestVisible = false;
            mView.IsHitTestVisible = false;
            PrepareRoiType = roiType;
            ContextMenuVisible = false;
        }

        /// <summary>
        /// Leaves drawing mode. It turns mROIView hit testing back on whatever ROIHitTestVisible
        /// holds.
        /// </summary>
        public void UnPrepareRawRoi()
        {
            mROIView.IsHitTestVisible = true;
            mView.IsHitTestVisible = true;
            PrepareRoiType = RoiUIType.Default;
            ContextMenuVisible = true;
        }

        /// <summary>
        /// Inserts the container at child index 2 of VGrid, which puts it above the first two
        /// children in z-order. Any exception is ignored, such as VGrid having fewer than two
        /// children or the container already having a parent.
        /// </summary>
        public void AddROIContainer(ROIContainer roiContainer)
        {
            try
            {
                this.VGrid.Children.Insert(2, roiContainer);
            }
            catch
            {

            }
        }

        public void RemoveROIContainer(ROIContainer roiContainer)
        {
            try
            {
                this.VGrid.Children.Remove(roiContainer);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Zoom change per mouse-wheel notch: one notch of 120 gives a factor of 1 + 0.5 or 1 −
        /// 0.5.
        /// </summary>
        private const double step = 0.5;

        public double ViewScale
        {
            get
            {
                return viewScal;
            }
        }

        public Image SourceImage
        {
            get { return sImage; }
        }
        public ScaleTransform ScaleTransform
        {
            get { return sfr; }
        }

        private int _MaxPolygonPointNum = 1000;
        /// <summary>
        /// Values of 2 or less throw, so the limit always allows at least three points.
        /// </summary>
        public int MaxPolygonPointNum
        {
            get { return _MaxPolygonPointNum; }
            set
            {
                if (value > 2)
                {
                    _MaxPolygonPointNum = value;
                }
                else
                {
                    throw new Exception("Param Error");
                }
            }
        }
        /// <summary>
        /// Canvas units per image pixel. Returns 1 when there is no Source; otherwise returns 500 /
        /// ImageSourceWidth, for example 0.4 for an image 1250 pixels wide.
        /// </summary>
        public double GetRatio()
        {
            if (Source == null)
            {
                return 1.0;
            }
            double ratio = ImageDesignWidth / ImageSourceWidth;
            return ratio;
        }

        /// <summary>
        /// Same mapping for a width the caller supplies. A width of 0 gives 1 instead of dividing
        /// by zero.
        /// </summary>
        public static double GetRatioBySourceWidth(double SourceWidth)
        {
            if (SourceWidth == 0)
                return 1.0;
            return ImageDesignWidth / SourceWidth;
        }

        /// <summary>
        /// Returns 0 while no bitmap is shown, and the stored pixel size otherwise. The height
        /// getter below works the same way.
        /// </summary>
        public double GetImageWidth()
        {
            if (sImage.Source == null)
            {
                return 0;
            }
            return ImageSourceWidth;
        }

        public double GetImageHeight()
        {
            if (sImage.Source == null)
            {
                return 0;
            }
            return ImageSourceHeight;
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void SetPointWidthBase(double pointWidthBase)
        {
            PointWidthBase = pointWidthBase;
        }

        /// <summary>
        /// Draws each point as an X with half-size pointWidth, all in one path. pointWidth =
        /// PointWidthBase / (sfr.ScaleX × viewScal): at base 3, zoom 2 and viewScal 1.5 the arms
        /// reach 1 canvas unit, which is about 3 screen pixels. The groups are also added to
        /// geometryGroup so ResizeByScale can adjust them later.
        /// </summary>
        public void CreatePointList(List<Point> ptList)
        {
            if (sImage.Source == null)
            {
                return;
            }
            double ratio = GetRatio();
            pointWidth = PointWidthBase / (sfr.ScaleX * viewScal);
            GeometryGroup pointGroup = new GeometryGroup();
            foreach (Point pt in ptList)
            {
                GeometryGroup geometryGroup1 = new GeometryGroup();
                LineGeometry lineGeometry1 = new LineGeometry(new Point((pt.X + PixOffset) * ratio - pointWidth,
                    (pt.Y + PixOffset) * ratio - pointWidth),
                    new Point((pt.X + PixOffset) * ratio + pointWidth, (pt.Y + PixOffset) * ratio + pointWidth));
                LineGeometry lineGeometry2 = new LineGeometry(new Point((pt.X + PixOffset) * ratio - pointWidth,
                    (pt.Y + PixOffset) * ratio + pointWidth),
                    new Point((pt.X + PixOffset) * ratio + pointWidth, (pt.Y + PixOffset) * ratio - pointWidth));
                geometryGroup1.Children.Add(lineGeometry1);
                geometryGroup1.Children.Add(lineGeometry2);
                geometryGroup.Children.Add(geometryGroup1);
                pointGroup.Children.Add(geometryGroup1);
            }
            Path path = new Path();
            path.Stroke = Brushes.LawnGreen;
            // Stroke width of one screen pixel at the current zoom. ResizeByScale later recomputes
            // it using the 1.5 multiplier in rate.
            path.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            path.IsHitTestVisible = false;
            path.Data = pointGroup;
            mView.Children.Add(path);
            shapeList.Add(path);
            pointPath.Add(path);
        }

        /// <summary>
        /// Set when the grid overlay must be rebuilt. viewbox_LayoutUpdated consumes it after
        /// layout has settled.
        /// </summary>
        private bool needFlash = false;
        /// <summary>
        /// Set when the point bitmap must be repainted. viewbox_LayoutUpdated consumes it and also
        /// raises OnFreshExtendContent.
        /// </summary>
        private bool needFlashPoint = false;

        /// <summary>
        /// Collects the per-point mark groups created by the point-drawing methods, so
        /// ResizeByScale can lengthen or shorten their arms after a zoom.
        /// </summary>
        private GeometryGroup geometryGroup = new GeometryGroup();

        /// <summary>
        /// Half-length of a point mark in screen pixels, before division by the zoom. pointWidth
        /// holds the last value derived from it, and ChangeLinePoint needs that old value to
        /// compute the resize delta.
        /// </summary>
        private double PointWidthBase = 3;
        private double pointWidth = 2;

        private List<Path> pointPath = new List<Path>();
        private List<Path> pointPathE = new List<Path>();
        /// <summary>
        /// True once the buffers hold at least 100000 slots. Setting it to true allocates new empty
        /// 100000-slot buffers; setting it to false has no effect.
        /// </summary>
        public bool NeedLargePoints
        {
            get
            {
                if (PointX_Buffer == null)
                    return false;
                return PointX_Buffer.Length >= 100000;
            }
            set
            {
                if (value)
                {
                    PointX_Buffer = new float[100000];
                    PointY_Buffer = new float[100000];
                    PointColor_Buffer = new int[100000];
                }
            }
        }
        /// <summary>
        /// Number of used slots in the three parallel point buffers. CreatPointK ignores entries
        /// beyond it and treats entries with X &lt; 0 as deleted.
        /// </summary>
        int PointLenth = 0;
        public float[] PointX_Buffer;
        public float[] PointY_Buffer;
        public int[] PointColor_Buffer;

        /// <summary>
        /// Raw arrays of IMVS_PATMATCH_POINT_INFO structs, one array per point set. Array i pairs
        /// with entry i of the OK colour, NG colour and opacity lists; a missing entry falls back
        /// to DefaultOkColor, DefaultNgColor or ExternOpacity.
        /// </summary>
        public List<byte[]> ExternPoint_Buffer;
        public List<int> ExternPoint_Buffer_OkColor = new List<int>();
        public List<int> ExternPoint_Buffer_NgColor = new List<int>();
        public List<float> ExternPoint_Buffer_Opacity = new List<float>();

        public float ExternOpacity = 1;

        /// <summary>
        /// Appends one point. The first use allocates 100000 slots, and a full buffer grows by
        /// another 100000, so the 100001st point triggers a copy into 200000 slots. BlockCopy
        /// counts bytes, hence length × 4 for the 4-byte float and int elements.
        /// </summary>
        public void AddNewPointK(float x, float y, int color)
        {
            if (PointX_Buffer == null)
            {
                NeedLargePoints = true;
            }
            if (PointLenth >= PointX_Buffer.Length)
            {
                int usedLength = PointX_Buffer.Length;
                float[] tempPointX_Buffer = PointX_Buffer;
                float[] tempPointY_Buffer = PointY_Buffer;
                int[] tempPointColor_Buffer = PointColor_Buffer;
                PointX_Buffer = new float[usedLength + 100000];
                PointY_Buffer = new float[usedLength + 100000];
                PointColor_Buffer = new int[usedLength + 100000];
                Buffer.BlockCopy(tempPointX_Buffer, 0, PointX_Buffer, 0, tempPointX_Buffer.Length * 4);
                Buffer.BlockCopy(tempPointY_Buffer, 0, PointY_Buffer, 0, tempPointY_Buffer.Length * 4);
                Buffer.BlockCopy(tempPointColor_Buffer, 0, PointColor_Buffer, 0, tempPointColor_Buffer.Length * 4);
            }
            PointX_Buffer[PointLenth] = x;
            PointY_Buffer[PointLenth] = y;
            PointColor_Buffer[PointLenth] = color;
            PointLenth++;
        }

        /// <summary>
        /// Marks every entry with exactly these coordinates by setting its X to -1, which
        /// CreatPointK then skips; slots are not compacted. The scan runs only while PointsData is
        /// set, and it stops at the first entry whose X and Y are both 0.
        /// </summary>
        public void DeletePointK(float x, float y)
        {
            if (PointsData != null)
                for (int i = 0; i < PointX_Buffer.Length; i++)
                {
                    if (PointX_Buffer[i] == 0 && PointY_Buffer[i] == 0)
                    {
                        break;
                    }
                    if (PointX_Buffer[i] == x && PointY_Buffer[i] == y)
                    {
                        PointX_Buffer[i] = -1;
                    }
                }
        }

        /// <summary>
        /// Screen offset of the image's top-left corner inside mapcanvas. It adds three parts: the
        /// centring margin, the Canvas.Left/Top set by dragging, and the zoom translation tlt.
        /// CreatPointK computes the same value inline.
        /// </summary>
        public Point ImageOffset
        {
            get //图像偏移量
            {
                return new Point((mapcanvas.ActualWidth - viewbox.ActualWidth) / 2 + Canvas.GetLeft(viewbox) + tlt.X,
                    (mapcanvas.ActualHeight - viewbox.ActualHeight) / 2 + Canvas.GetTop(viewbox) + tlt.Y);
            }
        }

        /// <summary>
        /// Screen width of one image pixel at the current zoom. For example, a viewbox 800 wide at
        /// zoom 2 over an image 1600 pixels wide gives 1.
        /// </summary>
        public double OnePixelWidth
        {
            get
            {
                if (sImage.Source != null)
                {
                    return viewbox.ActualWidth * sfr.ScaleX / ImageSourceWidth;
                }
                else
                {
                    return 0d;
                }
            }
        }

        public double ViewWidth
        {
            get
            {
                return mapcanvas.ActualWidth;
            }
        }

        public double ViewHeight
        {
            get
            {
                return mapcanvas.ActualHeight;
            }
        }

        /// <summary>
        /// Same deletion mark as the overload above, for a slot whose index is already known. The
        /// index must lie inside the buffer.
        /// </summary>
        public void DeletePointK(int index)
        {
            PointX_Buffer[index] = -1;
        }

        public int _pixelX = 0;
        public int _pixelY = 0;
        public int _pixelR = 0;
        public int _pixelG = 0;
        public int _pixelB = 0;
        /// <summary>
        /// SetImageSource sets this to 0 right before it assigns a downsampled Source.
        /// SourceChanged copies it into IsSourceDataCompressed and then resets it to -1.
        /// </summary>
        int DataFlag = -1;
        /// <summary>
        /// True while the displayed bitmap is a reduced copy of ImageDataSource. In that case
        /// ImageSourceWidth/Height come from ImageDataSource, and ChangePixel reads pixels from its
        /// buffer.
        /// </summary>
        private bool IsSourceDataCompressed = false;

        /// <summary>
        /// Supplies the full-view overlay bitmap that CreatPointK paints into. _byte2Image builds
        /// the displayed image from ImageDataSource.
        /// </summary>
        Byte2ImageSource b2SConvertor = new Byte2ImageSource();
        /// <summary>
        /// Reused by CreatPointK to rotate each IRect's corners about the rectangle's centre.
        /// </summary>
        RotateTransform hu = new RotateTransform();
        Byte2ImageSource _byte2Image = new Byte2ImageSource();

        /// <summary>
        /// Repaints the overlay bitmap that covers mapcanvas at screen resolution. It draws
        /// ShapeList's IRect items as blue outlines, then each extern point set, then the local
        /// buffers, with every point as a 2×2 pixel block. Drawing pixels instead of WPF shapes
        /// keeps very large point counts cheap. The bitmap has to be repainted after every pan,
        /// zoom or resize, which needFlashPoint and the drag timer take care of.
        /// </summary>
        public unsafe void CreatPointK()
        {
            if (sImage.Source == null)
                return;
            // When there is nothing to draw, the bitmap is dropped from pointsImage entirely
            // rather than cleared.
            if (PointLenth <= 0 && (ExternPoint_Buffer == null || ExternPoint_Buffer.Count == 0) && (ShapeList == null || ShapeList.Count == 0))
            {
                b2SConvertor.Clear();
                pointsImage.Source = null;
                return;
            }

            // Same value as ImageOffset: where image pixel 0 starts on screen.
            Point offset = new Point((mapcanvas.ActualWidth - viewbox.ActualWidth) / 2 + Canvas.GetLeft(viewbox) + tlt.X,
                  (mapcanvas.ActualHeight - viewbox.ActualHeight) / 2 + Canvas.GetTop(viewbox) + tlt.Y);

            double viewboxActualWidth = viewbox.ActualWidth * sfr.ScaleX;
            if (viewboxActualWidth == 0)
                return;
            // Screen pixels per image pixel. A viewbox 1000 wide at zoom 2 over an image 4000 wide
            // gives 0.5.
            double temp = viewboxActualWidth / ImageSourceWidth;

            int X = 0;
            int Y = 0;

            // The bitmap matches mapcanvas in size, so point positions are screen coordinates
            // relative to the control.
            int Width = (int)mapcanvas.ActualWidth;
            int Height = (int)mapcanvas.ActualHeight;
            if (Width == 0 || Height == 0)
                return;
            var w = b2SConvertor.Init(Width, Height, PixelFormats.Bgra32);
            if (w == null)
                return;
            pointsImage.Source = w;

            // The bitmap stays locked for the whole repaint so the back buffer can be written
            // directly. It is cleared first, then unlocked after the dirty rectangle has been
            // marked.
            w.Lock();
            byte* pstartBuffer = (byte*)w.BackBuffer.ToPointer();
            // Back-buffer stride in 4-byte pixels, so pixel (x, y) is at ztemp + y × stride + x.
            int stride = w.BackBufferStride / 4;

            int* ztemp = (int*)pstartBuffer;
            w.Clear();
            {
                double pixOffset = 0.5;
                // Folds the image-to-screen mapping into one offset: screen = (image + fx) × temp
                // = (image + 0.5) × temp + offset. For temp 2, offset 10 and image x 5, this gives
                // (5 + 0.5 + 5) × 2 = 21.
                double fx = pixOffset + offset.X / temp;
                double fy = pixOffset + offset.Y / temp;
                //画roi
                if (ShapeList != null && ShapeList.Count > 0)
                {
                    int[] pointData = new int[10];
                    foreach (var item in ShapeList.OfType<IRect>())
                    {
                        hu.CenterX = (item.CenterX + fx) * temp;
                        hu.CenterY = (item.CenterY + fy) * temp;
                        hu.Angle = item.Angle;
                        // The rectangle's corners are built unrotated around its centre, then
                        // rotated by hu. The polyline repeats the first corner in slots 8 and 9 to
                        // close the outline.
                        var itemWidth = item.Width * temp;
                        var itemHeight = item.Height * temp;
                        Point pointTopLeft = new Point(hu.CenterX - itemWidth / 2, hu.CenterY - itemHeight / 2);
                        Point pointTopRight = new Point(pointTopLeft.X + itemWidth, pointTopLeft.Y);
                        Point pointBottomRight = new Point(pointTopRight.X, pointTopLeft.Y + itemHeight);
                        Point pointBottomLeft = new Point(pointTopLeft.X, pointBottomRight.Y);
                        if (hu.Angle != 0)
                        {
                            pointTopLeft = hu.Transform(pointTopLeft);
                            pointTopRight = hu.Transform(pointTopRight);
                            pointBottomRight = hu.Transform(pointBottomRight);
                            pointBottomLeft = hu.Transform(pointBottomLeft);
                        }
                        pointData[0] = (int)pointTopLeft.X;
                        pointData[1] = (int)pointTopLeft.Y;


                        pointData[2] = (int)pointTopRight.X;
                        pointData[3] = (int)pointTopRight.Y;

                        pointData[4] = (int)pointBottomRight.X;
                        pointData[5] = (int)pointBottomRight.Y;

                        pointData[6] = (int)pointBottomLeft.X;
                        pointData[7] = (int)pointBottomLeft.Y;

                        pointData[8] = pointData[0];
                        pointData[9] = pointData[1];

                        w.DrawPolyline(pointData, System.Windows.Media.Colors.Blue);
                    }
                }
            }
            // Pins the three buffers so raw pointers into them stay valid during the drawing
            // loops. The local-point loop reads them only up to PointLenth.
            fixed (float* tempPointX_Bufferptr = PointX_Buffer)
            fixed (float* tempPointY_Bufferptr = PointY_Buffer)
            fixed (int* tempColorptr = PointColor_Buffer)
            {

                // These bounds keep x+1 and y+1 inside the bitmap for the 2×2 block, with some
                // margin. A point beyond them is skipped, not clipped.
                int Weeh = Width - 4;
                int Heeh = Height - 4;

                if (ExternPoint_Buffer != null)
                {
                    int structSize = Marshal.SizeOf(typeof(IMVS_PATMATCH_POINT_INFO));
                    double pixOffset = 0.5;
                    double fx = pixOffset + offset.X / temp;
                    double fy = pixOffset + offset.Y / temp;

                    for (int index = 0; index < ExternPoint_Buffer.Count; index++)
                    {

                        // Per-set colours keep only their RGB bits, and alpha comes from the
                        // opacity: opacity 0.5 gives 127 << 24. A MatchOutlineScore of exactly 0
                        // uses the OK colour, exactly 1 uses the NG colour, and any other score
                        // uses red at the same alpha.
                        int tempFlag = ExternPoint_Buffer_OkColor.Count > index ? ExternPoint_Buffer_OkColor[index] & 0xffffff : DefaultOkColor;
                        int brushFlag = ExternPoint_Buffer_NgColor.Count > index ? ExternPoint_Buffer_NgColor[index] & 0xffffff : DefaultNgColor;
                        float templpOpacity = ExternPoint_Buffer_Opacity.Count > index ? ExternPoint_Buffer_Opacity[index] : ExternOpacity;
                        var flag = (int)(templpOpacity * 255) << 24;
                        int greenColor = flag | tempFlag;
                        int yellowColor = flag | brushFlag;
                        int redColor = flag | 0xFF0000;

                        var tempArry = ExternPoint_Buffer[index];
                        if (tempArry == null)
                            continue;
                        int len = tempArry.Length;
                        fixed (byte* tempExternPoint_Bufferptr = tempArry)
                        {
                            IMVS_PATMATCH_POINT_INFO* pointInfoPtr = (IMVS_PATMATCH_POINT_INFO*)tempExternPoint_Bufferptr;
                            // The byte array is reinterpreted as an array of structs. len /
                            // structSize truncates, so trailing bytes that do not make up a whole
                            // struct are ignored.
                            int count = len / structSize;

                            // Points are independent, so the loop runs in parallel; each iteration
                            // computes its own position and writes four pixels while the bitmap
                            // stays locked.
                            Parallel.For(0, count, (i =>
                            {
                                IMVS_PATMATCH_POINT_INFO temppot = pointInfoPtr[i];

                                var tempx = (int)((temppot.MatchOutlineX + fx) * temp);
                                if (tempx < 0 || tempx > Weeh)
                                {
                                    return;
                                }
                                else
                                {
                                    var tempy = (int)((temppot.MatchOutlineY + fy) * temp);
                                    if (tempy < 0 || tempy > Heeh)
                                    {
                                        return;
                                    }
                                    int pointColor;
                                    switch (temppot.MatchOutlineScore)
                                    {
                                        case 0f:
                                            pointColor = greenColor;
                                            break;
                                        case 1f:
                                            pointColor = yellowColor;
                                            break;
                                        default:
                                            pointColor = redColor;
                                            break;
                                    }
                                    int* tempimgptr = ztemp + (tempy * stride + tempx);

                                    *tempimgptr = pointColor;
                                    tempimgptr++;

                                    *tempimgptr = pointColor;
                                    tempimgptr = ztemp + ((tempy + 1) * stride + tempx);
                                    *tempimgptr = pointColor;
                                    tempimgptr--;
                                    *tempimgptr = pointColor;
                                }
                            }));
                        }
                    }
                }

                // Local buffer points. A slot with a negative X is a deleted entry, and the colour
                // comes straight from PointColor_Buffer, alpha included.
                for (int index = 0; index < PointLenth; index++)
                {
                    if (tempPointX_Bufferptr[index] < 0)
                        continue;
                    X = (int)(((tempPointX_Bufferptr[index] + 0.5) + offset.X / temp) * temp);
                    if (X < 0 || X > Weeh)
                        continue;
                    Y = (int)(((tempPointY_Bufferptr[index] + 0.5) + offset.Y / temp) * temp);
                    if (Y < 0 || Y > Heeh)
                        continue;
                    int* tempcolorptr = tempColorptr + index;
                    int* tempimgptr = ztemp + (Y * stride + X);

                    *tempimgptr = *tempcolorptr;
                    tempimgptr++;

                    *tempimgptr = *tempcolorptr;
                    tempimgptr = ztemp + ((Y + 1) * stride + X);
                    *tempimgptr = *tempcolorptr;
                    tempimgptr--;
                    *tempimgptr = *tempcolorptr;
                }
            }
            // The whole bitmap is marked dirty because it was cleared at the start.
            w.AddDirtyRect(new Int32Rect(0, 0, w.PixelWidth, w.PixelHeight));
            w.Unlock();
        }

        /// <summary>
        /// Draws one point as a plus sign. Child 0 is the vertical line and child 1 the horizontal
        /// one, the order ChangeLinePoint relies on when it resizes the arms after a zoom. A
        /// non-empty tips makes the mark hit-testable so its tooltip can appear.
        /// </summary>
        public void CreatePointEE(Point pt, int color, double opacity, string tips)
        {
            if (sImage.Source == null)
            {
                return;
            }
            double ratio = GetRatio();
            pointWidth = PointWidthBase / (sfr.ScaleX * viewScal);
            GeometryGroup geometryGroup1 = new GeometryGroup();
            double x = (pt.X + PixOffset) * ratio;
            double y = (pt.Y + PixOffset) * ratio;
            LineGeometry lineGeometryX = new LineGeometry(new Point(x, y - pointWidth), new Point(x, y + pointWidth));
            LineGeometry lineGeometryY = new LineGeometry(new Point(x - pointWidth, y), new Point(x + pointWidth, y));
            geometryGroup1.Children.Add(lineGeometryX);
            geometryGroup1.Children.Add(lineGeometryY);
            geometryGroup.Children.Add(geometryGroup1);
            Path path = new Path();
            path.Stroke = GetColorFromInt(color);
            path.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            if (tips != "")
            {
                path.ToolTip = tips;
                path.IsHitTestVisible = true;
            }
            else
            {
                path.IsHitTestVisible = false;
            }
            path.Opacity = opacity;
            path.Data = geometryGroup1;
            mView.Children.Add(path);
            shapeListE.Add(path);
            pointPathE.Add(path);
        }

        /// <summary>
        /// All points share one Path (geometryGroupAll) with a single colour, opacity and tooltip.
        /// Each point's own group is also registered in geometryGroup for ResizeByScale.
        /// </summary>
        public void CreatePointE(List<Point> ptList, int color, double opacity, string tips)
        {
            if (sImage.Source == null)
            {
                return;
            }
            double ratio = GetRatio();
            pointWidth = PointWidthBase / (sfr.ScaleX * viewScal);
            GeometryGroup geometryGroupAll = null;
            geometryGroupAll = new GeometryGroup();
            foreach (Point pt in ptList)
            {
                GeometryGroup geometryGroup1 = new GeometryGroup();
                double x = (pt.X + PixOffset) * ratio;
                double y = (pt.Y + PixOffset) * ratio;
                LineGeometry lineGeometry1 = new LineGeometry(new Point(x - pointWidth, y - pointWidth), new Point(x + pointWidth, y + pointWidth));
                LineGeometry lineGeometry2 = new LineGeometry(new Point(x - pointWidth, y + pointWidth), new Point(x + pointWidth, y - pointWidth));
                geometryGroupAll.Children.Add(lineGeometry1);
                geometryGroupAll.Children.Add(lineGeometry2);
                geometryGroup1.Children.Add(lineGeometry1);
                geometryGroup1.Children.Add(lineGeometry2);
                geometryGroup.Children.Add(geometryGroup1);
            }
            Path path = new Path();
            path.Stroke = GetColorFromInt(color);
            path.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            if (tips != "")
            {
                path.ToolTip = tips;
                path.IsHitTestVisible = true;
            }
            else
            {
                path.IsHitTestVisible = false;
            }
            path.Opacity = opacity;
            path.Data = geometryGroupAll;
            mView.Children.Add(path);
            shapeListE.Add(path);
            pointPathE.Add(path);
        }

        /// <summary>
        /// Reads the list as pairs (0,1), (2,3) and so on, and draws a segment only when its two
        /// ends differ by less than 2 image pixels in both x and y; a final unpaired point is
        /// ignored. These coordinates are scaled by the ratio without the half-pixel offset the
        /// other drawing methods add.
        /// </summary>
        public void CreateOutLineE(List<Point> ptList, int color, double opacity, string tips)
        {
            if (sImage.Source == null)
            {
                return;
            }
            double ratio = GetRatio();
            pointWidth = PointWidthBase / (sfr.ScaleX * viewScal);
            GeometryGroup geometryGroupAll = null;
            geometryGroupAll = new GeometryGroup();
            for (int i = 0; i < ptList.Count; i += 2)
            {
                if (i + 1 < ptList.Count)
                {
                    if (Math.Abs(ptList[i].X - ptList[i + 1].X) < 2 && Math.Abs(ptList[i].Y - ptList[i + 1].Y) < 2)
                    {
                        GeometryGroup geometryGroup1 = new GeometryGroup();
                        LineGeometry lineGeometry1 = new LineGeometry(new Point(ptList[i].X * ratio, ptList[i].Y * ratio), new Point(ptList[i + 1].X * ratio, ptList[i + 1].Y * ratio));
                        geometryGroupAll.Children.Add(lineGeometry1);
                        geometryGroup1.Children.Add(lineGeometry1);
                        geometryGroup.Children.Add(geometryGroup1);
                    }
                }
            }
            Path path = new Path();
            path.Stroke = GetColorFromInt(color);
            path.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            path.IsHitTestVisible = false;
            path.Opacity = opacity;
            path.Data = geometryGroupAll;
            mView.Children.Add(path);
            shapeListE.Add(path);
            pointPathE.Add(path);
        }

        /// <summary>
        /// Places the text at its image position scaled to canvas units. Angles outside −180 to 180
        /// leave it unrotated.
        /// </summary>
        public void CreatCharacter(string text, double fStartX, double fStartY, double fAngle)
        {
            if (sImage.Source == null)
            {
                return;
            }
            double ratio = GetRatio();
            TextBlock tb = new TextBlock();
            tb.Foreground = Brushes.LightGreen;
            tb.Text = text;
            tb.IsHitTestVisible = false;
            tb.SetValue(Canvas.TopProperty, fStartY * ratio);
            tb.SetValue(Canvas.LeftProperty, fStartX * ratio);
            if (fAngle >= -180 && fAngle <= 180)
            {
                RotateTransform rt = new RotateTransform(fAngle);
                rt.CenterX = tb.ActualWidth / 2;
                rt.CenterY = tb.ActualHeight / 2;
                tb.RenderTransform = rt;
            }
            mView.Children.Add(tb);
            shapeList.Add(tb);
        }

        /// <summary>
        /// 根据文本框的宽度测算最大的字体ulcSize
        /// </summary>
        private double CalculateMaxWidthFontSize(double width, double endFontSize, string text, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch)
        {
            // Binary search between 0 and endFontSize for the largest size whose measured width
            // stays under width. It stops when size c fits but c + space (0.1) does not, for
            // example fitting at 12.3 but not at 12.4. If endFontSize already fits it is returned
            // as is, and if the range collapses the control's own FontSize is returned.
            if (double.IsNaN(width))
            {
                return endFontSize;
            }
            if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, endFontSize).WidthIncludingTrailingWhitespace < width)
            {
                return endFontSize;
            }
            double startFontSize = 0.0;
            while (endFontSize > 0)
            {
                //二分查找，查找成本比较低
                double centerFontSize = (endFontSize + startFontSize) / 2;
                if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, centerFontSize).WidthIncludingTrailingWhitespace < width && MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, centerFontSize + space).WidthIncludingTrailingWhitespace > width)
                {
                    //找出最佳的FontSize
                    return centerFontSize;
                }

                if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, centerFontSize).WidthIncludingTrailingWhitespace < width)
                {
                    startFontSize = centerFontSize + space;
                }
                else if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, centerFontSize).WidthIncludingTrailingWhitespace > width)
                {
                    endFontSize = centerFontSize - space;
                }
                else
                {
                    return centerFontSize;
                }
            }
            return this.FontSize;
        }

        /// <summary>
        /// 根据文本框的高度测算最大的字体ulcSize
        /// </summary>
        private double CalculateMaxHeightFontSize(double height, double endFontSize, string text, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch)
        {
            // Same search, on the measured text height instead of the width.
            if (double.IsNaN(height))
            {
                return endFontSize;
            }
            if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, endFontSize).Height < height)
            {
                return endFontSize;
            }
            double startFontSize = 0.0;
            while (endFontSize > 0)
            {
                //二分查找，查找成本比较低
                double centerFontSize = (endFontSize + startFontSize) / 2;
                if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, centerFontSize).Height < height && MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, centerFontSize + space).Height > height)
                {
                    //找出最佳的FontSize
                    return centerFontSize;
                }

                if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, centerFontSize).Height < height)
                {
                    startFontSize = centerFontSize + space;
                }
                else if (MeasureText(text, fontFamily, fontStyle, fontWeight, fontStretch, centerFontSize).Height > height)
                {
                    endFontSize = centerFontSize - space;
                }
                else
                {
                    return centerFontSize;
                }
            }
            return this.FontSize;
        }

        /// <summary>
        /// Font-size step used by both searches above.
        /// </summary>
        double space = 0.1;

        /// <summary>
        /// Returns the image y just below the drawn text, rendered height / ratio + startY + 0.5,
        /// so callers can stack lines. It returns nextPos unchanged when the start lies outside the
        /// image, and 0 when there is no image or the text equals the localised module-error
        /// message.
        /// </summary>
        public double CreatCharacterE(string text, double startX, double startY, double angle, int fontSize, int color, double opacity, double nextPos = 0, double width = 0, double height = 0, string tip = "", bool needTip = false)
        {
            if (sImage.Source == null)
            {
                return 0;
            }
            if (startX > GetImageWidth() || startY > GetImageHeight())
            {
                return nextPos;
            }
            else if (text == VM.Utility.ResourceHelper.FindResoure("Lang_ModuleErr", "模块执行异常"))
            {
                return 0;
            }

            // Out-of-range sizes, 0 or above 1000, fall back to 10.
            if (fontSize == 0 || fontSize > 1000)
                fontSize = 10;

            double ratio = GetRatio();
            TextBlock tb = new TextBlock();
            tb.IsHitTestVisible = false;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.Text = text;
            tb.SetValue(Canvas.TopProperty, startY * ratio);
            tb.SetValue(Canvas.LeftProperty, startX * ratio);
            tb.MaxWidth = sImage.Width;
            // When a box is given, the size shrinks to the smaller of the width-fit and height-fit
            // results, and never goes above fontSize.
            if (width != 0 && height != 0)
            {
                tb.FontSize = Math.Min(CalculateMaxWidthFontSize(width * ratio, (double)fontSize, tb.Text, tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch), CalculateMaxHeightFontSize(height * ratio, (double)fontSize, tb.Text, tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch));
            }
            else
            {
                tb.FontSize = (double)fontSize;
            }
            tb.Foreground = GetColorFromInt(color);
            tb.Opacity = opacity;
            tb.ToolTip = tip;
            // The tooltip is set in every case, but it can only be reached when needTip is set and
            // the tip says more than the text itself.
            if ((tip != "") && (tip != text) && needTip)
            {
                tb.IsHitTestVisible = true;
            }
            if (angle >= -180 && angle <= 180)
            {
                RotateTransform rt = new RotateTransform(angle);
                tb.RenderTransform = rt;
            }
            mView.Children.Add(tb);
            shapeListE.Add(tb);
            var renderSize = GetTextDisplayWidth(tb.Text, tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch, tb.FontSize);
            return renderSize.Height / ratio + (startY + PixOffset);
        }

        /// <summary>
        /// Reads the int as 0xAARRGGBB. An alpha of 0 is taken as opaque, so a plain RGB value such
        /// as 0x00FF0000 gives solid red, while 0x80FF0000 keeps its half transparency.
        /// </summary>
        private static SolidColorBrush GetColorFromInt(int nColor)
        {
            if (Convert.ToByte((nColor >> 24) & 0xFF) == 0)
            {
                return new SolidColorBrush(Color.FromArgb(Convert.ToByte(255), Convert.ToByte((nColor >> 16) & 0xFF), Convert.ToByte((nColor >> 8) & 0xFF), Convert.ToByte(nColor & 0xFF)));
            }
            else
            {
                return new SolidColorBrush(Color.FromArgb(Convert.ToByte((nColor >> 24) & 0xFF), Convert.ToByte((nColor >> 16) & 0xFF), Convert.ToByte((nColor >> 8) & 0xFF), Convert.ToByte(nColor & 0xFF)));
            }
        }

        /// <summary>
        /// Draws the X and Y direction arrows from a common centre, each 5% of the image width long
        /// (50 pixels for a 1000-pixel image).
        /// </summary>
        public void CreatAxis(float fCenterX, float fCenterY, float VectorX_X, float VectorX_Y, float VectorY_X, float VectorY_Y, string tips, int color, double opacity)
        {
            if (sImage.Source == null)
            {
                return;
            }
            //获取坐标轴长度
            float AxisLenth = (float)(ImageSourceWidth * 0.05);
            //获取坐标轴
            Point _CenterPoint = new Point(fCenterX, fCenterY);
            DrawAxis("X", _CenterPoint, VectorX_X, VectorX_Y, AxisLenth, tips, color, opacity);
            DrawAxis("Y", _CenterPoint, VectorY_X, VectorY_Y, AxisLenth, tips, color, opacity);
        }

        private void DrawAxis(string text, Point CenterPoint, float Vector_X, float Vector_Y, float AxisLenth, string tips, int color, double opacity)
        {
            // A zero vector normalises to NaN components, and then nothing is drawn. The label
            // sits just past the arrow tip, pushed sideways by half the text width converted back
            // to image pixels. It is rotated by the angle from (0,1) to the axis, which is −90°
            // for an axis along +x.
            var fontsize = 7;
            var ratio = (float)GetRatio();

            Vector vector = new Vector(Vector_X, Vector_Y);

            vector.Normalize();

            if (double.IsNaN(vector.X) || double.IsNaN(vector.Y))
            {
                return;
            }
            //坐标轴方向为X轴，求X轴对应的向量
            Point EndPoint = CenterPoint + vector * AxisLenth;
            CreateArrowE(CenterPoint.X, CenterPoint.Y, EndPoint.X, EndPoint.Y, color, tips, true, opacity, true);

            var size = GetTextDisplayWidth(text, FontFamily, FontStyle, FontWeight, FontStretch, fontsize);

            Point textPosition = EndPoint;
            //求X轴的垂直向量
            Vector verticalVector = new Vector(-Vector_Y, Vector_X);
            verticalVector.Normalize();

            if (double.IsNaN(verticalVector.X) || double.IsNaN(verticalVector.Y))
            {
                return;
            }
            //斜角向量时，叉积小于0
            if (Vector.CrossProduct(vector, verticalVector) < 0)
            {
                verticalVector = -verticalVector;
            }

            Point textPos = textPosition + verticalVector * size.Width / ratio / 2;

            //计算文字对应的角度
            double angle = Vector.AngleBetween(new Vector(0, 1), vector);
            CreatCharacterE(text, textPos.X, textPos.Y, angle, fontsize, color, opacity);
        }


        /// <summary>
        /// Returns both the width and the height of the measured text.
        /// </summary>
        public static Size GetTextDisplayWidth(string str, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double FontSize)
        {
            var fmd = MeasureText(str, fontFamily, fontStyle, fontWeight, fontStretch, FontSize);
            return new Size(fmd.Width, fmd.Height);
        }

        /// <summary>
        /// Measures with the current UI culture and left-to-right flow; the brush has no effect on
        /// the size.
        /// </summary>
        private static FormattedText MeasureText(string str, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double FontSize)
        {
            FormattedText fmtText = new FormattedText(str,
                CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(fontFamily, fontStyle, fontWeight, fontStretch),
                FontSize, Brushes.Black);

            return fmtText;
        }

        /// <summary>
        /// Draws the shaft, then an arrowhead at the end point. A point 10 image pixels from the
        /// end, toward the start, is rotated ±45° about the end to give the two barbs. The barbs go
        /// through CreateLineE with needLabel false, so they get no arrowhead of their own.
        /// </summary>
        public void CreateArrowE(double fStartX, double fStartY, double fEndX, double fEndY, int nColor, string tips, bool needLabel, double opacity, bool singleDir = false)
        {
            if (sImage.Source == null)
            {
                return;
            }
            var rate = GetRatio();
            Line line = new Line();
            line.X1 = (fStartX + PixOffset) * rate;
            line.Y1 = (fStartY + PixOffset) * rate;
            line.X2 = (fEndX + PixOffset) * rate;
            line.Y2 = (fEndY + PixOffset) * rate;
            line.Stroke = GetColorFromInt(nColor);
            line.IsHitTestVisible = true;
            line.Opacity = opacity;
            line.ToolTip = tips;
            line.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            mView.Children.Add(line);
            shapeListE.Add(line);

            float fSin = 10f;
            // ang points from the end back to the start. For a shaft from (0,0) to (10,0) it is
            // 180°, so pPoint becomes (0,0) and the barbs end near (2.93, ±7.07).
            double ang = Math.Atan2(fStartY - fEndY, fStartX - fEndX);
            ang = ang * 180 / Math.PI;
            RotateTransform rt = new RotateTransform { CenterX = fEndX, CenterY = fEndY, Angle = ang };
            Point pPoint = new Point(fEndX + fSin, fEndY);
            pPoint = rt.Transform(pPoint);

            rt = new RotateTransform { CenterX = fEndX, CenterY = fEndY, Angle = 45 };
            Point PointPlus = rt.Transform(pPoint);
            CreateLineE(fEndX, fEndY, PointPlus.X, PointPlus.Y, nColor, tips, false, opacity, true);
            rt = new RotateTransform { CenterX = fEndX, CenterY = fEndY, Angle = -45 };
            Point PointMinus = rt.Transform(pPoint);
            CreateLineE(fEndX, fEndY, PointMinus.X, PointMinus.Y, nColor, tips, false, opacity, true);
        }

        /// <summary>
        /// 通过角度获取椭圆上的点的坐标
        /// </summary>
        /// <param name="rWidth">椭圆X轴半径</param>
        /// <param name="rHeight">椭圆Y轴半径</param>
        /// <param name="dAngle">角度，正半轴，非顺时针 </param>
        /// <param name="dCenterX">椭圆中心点X轴坐标</param>
        /// <param name="dCenterY">椭圆中心点Y轴坐标</param>
        /// <returns>返回椭圆坐标</returns>
        private Point getEllipsePointByAngle(double rWidth, double rHeight, double dAngle, double dCenterX, double dCenterY)
        {
            // Intersects the ray at dAngle from the centre with the ellipse: x = ab / √(b² +
            // a²tan²θ) and y = x·tanθ, with both signs flipped on the left half. The angle is
            // first wrapped into 0 to 360, so −90 becomes 270. For a = b = 10 at 0° this gives
            // (10, 0) before the centre is added; 90° gives +rHeight, which is below the centre in
            // screen coordinates.
            Point point;
            point = new Point();
            dAngle = (dAngle % 360 + 360) % 360;
            double angleD = Math.PI * dAngle / 180;
            if ((angleD >= 0 && angleD < Math.PI / 2) || (angleD > Math.PI * 3 / 2 && angleD < Math.PI * 2))
            {
                point.X = rWidth * rHeight / Math.Sqrt(rHeight * rHeight + rWidth * rWidth * Math.Tan(angleD) * Math.Tan(angleD));
                point.Y = rWidth * rHeight * Math.Tan(angleD) / Math.Sqrt(rHeight * rHeight + rWidth * rWidth * Math.Tan(angleD) * Math.Tan(angleD));
            }
            else if (angleD > Math.PI / 2 && angleD < Math.PI * 3 / 2)
            {
                point.X = -rWidth * rHeight / Math.Sqrt(rHeight * rHeight + rWidth * rWidth * Math.Tan(angleD) * Math.Tan(angleD));
                point.Y = -rWidth * rHeight * Math.Tan(angleD) / Math.Sqrt(rHeight * rHeight + rWidth * rWidth * Math.Tan(angleD) * Math.Tan(angleD));
            }
            else if (angleD == Math.PI / 2)
            {
                point.X = 0;
                point.Y = rHeight;
            }
            else if (angleD == Math.PI * 3 / 2)
            {
                point.X = 0;
                point.Y = -rHeight;
            }

            point.X += dCenterX;
            point.Y += dCenterY;
            return point;
        }


        /// <summary>
        /// Equal angles draw nothing, and spans that are whole turns become a full ellipse.
        /// Otherwise the arc is built as path markup: both end points come from
        /// getEllipsePointByAngle in the path's own box, whose origin is the ellipse's top-left
        /// corner, and the box is placed so its centre lands on the image centre point.
        /// </summary>
        public void CreateArc(double rWidth, double rHeight, double fCenterX, double fCenterY, double fStartAngle, double fEndAngle, double fRotateAngle, string tips, int color, double opacity, float StrokeThickness = 1)
        {
            if (fEndAngle == fStartAngle)
                return;
            if (Math.Abs(fEndAngle - fStartAngle) % 360 == 0)
            {
                CreateAngleCircle(rWidth, rHeight, fCenterX, fCenterY, fRotateAngle, tips, color, opacity, StrokeThickness);
                return;
            }
            if (sImage.Source == null)
            {
                return;
            }
            if (rWidth < 0 || rHeight < 0)
                return;
            double ratio = GetRatio();
            Path path = new Path();
            double width = rWidth * ratio * 2;
            double height = rHeight * ratio * 2;
            fCenterX += PixOffset;
            fCenterY += PixOffset;
            fCenterX *= ratio;
            fCenterY *= ratio;

            path.SetValue(Canvas.TopProperty, fCenterY - (height / 2));
            path.SetValue(Canvas.LeftProperty, fCenterX - (width / 2));
            path.Stroke = GetColorFromInt(color);
            path.IsHitTestVisible = true;
            ToolTip tip0 = new ToolTip();
            tip0.Content = tips;
            tip0.StaysOpen = true;
            path.ToolTip = tip0;
            path.Opacity = opacity;

            Point startPoint = getEllipsePointByAngle(width / 2, height / 2, fStartAngle, width / 2, height / 2);
            Point endPoint = getEllipsePointByAngle(width / 2, height / 2, fEndAngle, width / 2, height / 2);
            // Arcs whose clockwise span passes 180 degrees need the large-arc flag. The sweep flag
            // is fixed at 1 (clockwise on screen), so the arc always runs clockwise from
            // fStartAngle to fEndAngle.
            int largeArcFlag = ((fEndAngle - fStartAngle) % 360 + 360) % 360 > 180 ? 1 : 0;

            // Using the span computed above: 0° to 270° gives 270 and flag 1, while 350° to 10°
            // wraps to 20 and gives flag 0.
            string strGergeType = string.Format("M {0},{1} A {2},{3} 0 {4} 1 {5},{6}", startPoint.X, startPoint.Y, width / 2, height / 2, largeArcFlag, endPoint.X, endPoint.Y);

            // Width and Height grow by one stroke width to leave room for the stroke at the edges
            // of the box.
            path.StrokeThickness = StrokeThickness / (sfr.ScaleX * viewScal);
            path.Width = width + path.StrokeThickness;
            path.Height = height + path.StrokeThickness;

            var geoFromText = System.ComponentModel.TypeDescriptor.GetConverter(typeof(Geometry));

            path.Data = (Geometry)geoFromText.ConvertFrom(strGergeType);

            // The rotation turns about the middle of the box, which is the ellipse's centre.
            if (fRotateAngle >= -180 && fRotateAngle <= 180)
            {
                RotateTransform rt = new RotateTransform(fRotateAngle);
                rt.CenterX = path.Width / 2;
                rt.CenterY = path.Height / 2;
                path.RenderTransform = rt;
            }
            mView.Children.Add(path);
            shapeListE.Add(path);
        }

        /// <summary>
        /// Ellipse centred on the image point, with radii in image pixels. Negative radii draw
        /// nothing, and rotation is skipped at 0 and outside −180 to 180.
        /// </summary>
        public void CreateAngleCircle(double rWidth, double rHeight, double fCenterX, double fCenterY, double fRotateAngle, string tips, int color, double opacity, float StrokeThickness = 1)
        {
            if (sImage.Source == null)
            {
                return;
            }
            if (rWidth < 0 || rHeight < 0)
                return;
            double ratio = GetRatio();
            Ellipse ellipse = new Ellipse();
            ellipse.Width = rWidth * ratio * 2;
            ellipse.Height = rHeight * ratio * 2;
            fCenterX += PixOffset;
            fCenterY += PixOffset;
            fCenterX *= ratio;
            fCenterY *= ratio;
            ellipse.SetValue(Canvas.TopProperty, fCenterY - (ellipse.Height / 2));
            ellipse.SetValue(Canvas.LeftProperty, fCenterX - (ellipse.Width / 2));
            ellipse.Stroke = GetColorFromInt(color);
            ellipse.IsHitTestVisible = true;
            ToolTip tip0 = new ToolTip();
            tip0.Content = tips;
            tip0.StaysOpen = true;
            ellipse.ToolTip = tip0;
            ellipse.Opacity = opacity;
            ellipse.StrokeThickness = StrokeThickness / (sfr.ScaleX * viewScal);
            if (fRotateAngle >= -180 && fRotateAngle <= 180 && fRotateAngle != 0)
            {
                RotateTransform rt = new RotateTransform(fRotateAngle);
                rt.CenterX = ellipse.Width / 2;
                rt.CenterY = ellipse.Height / 2;
                ellipse.RenderTransform = rt;
            }
            mView.Children.Add(ellipse);
            shapeListE.Add(ellipse);
        }

        public void CreatCircleE(double rWidth, double rHeight, double fCenterX, double fCenterY, string tips, int color, double opacity, float StrokeThickness = 1)
        {
            CreateAngleCircle(rWidth, rHeight, fCenterX, fCenterY, 0, tips, color, opacity, StrokeThickness);
        }

        /// <summary>
        /// Fixed green outline that ignores hit testing. It goes into shapeList, so ClearShapes
        /// removes it.
        /// </summary>
        public void CreatCircle(double rWidth, double rHeight, double fCenterX, double fCenterY)
        {
            if (sImage.Source == null)
            {
                return;
            }
            double ratio = GetRatio();
            Ellipse ellipse = new Ellipse();
            ellipse.Width = rWidth * ratio * 2;
            ellipse.Height = rHeight * ratio * 2;
            fCenterX += PixOffset;
            fCenterY += PixOffset;
            fCenterX *= ratio;
            fCenterY *= ratio;
            ellipse.SetValue(Canvas.TopProperty, fCenterY - (ellipse.Height / 2));
            ellipse.SetValue(Canvas.LeftProperty, fCenterX - (ellipse.Width / 2));
            ellipse.Stroke = System.Windows.Media.Brushes.LawnGreen;
            ellipse.IsHitTestVisible = false;
            ellipse.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            mView.Children.Add(ellipse);
            shapeList.Add(ellipse);
        }

        /// <summary>
        /// Opaque line without hit testing or tooltip, tracked in shapeList.
        /// </summary>
        public void CreatLine(double fStartX, double fStartY, double fEndX, double fEndY, int nColor)
        {
            if (sImage.Source == null)
            {
                return;
            }
            double ratio = GetRatio();
            Line line = new Line();
            line.X1 = (fStartX + PixOffset) * ratio;
            line.Y1 = (fStartY + PixOffset) * ratio;
            line.X2 = (fEndX + PixOffset) * ratio;
            line.Y2 = (fEndY + PixOffset) * ratio;
            line.Stroke = GetColorFromInt(nColor);
            line.IsHitTestVisible = false;
            line.Opacity = 1;
            line.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            mView.Children.Add(line);
            shapeList.Add(line);
        }

        /// <summary>
        /// Builds a tooltip with a title row, a 200-wide wrapped text block, a separator and a hint
        /// label.
        /// </summary>
        private ToolTip GetToolTip(string name, string remark)
        {
            StackPanel sp0 = new StackPanel();
            Label label = new Label();
            label.FontWeight = FontWeights.Bold;
            label.Background = Brushes.Blue;
            label.Foreground = Brushes.White;
            label.Content = name + "检测结果";
            sp0.Children.Add(label);

            TextBlock tb1 = new TextBlock();
            tb1.Padding = new Thickness(10);
            tb1.TextWrapping = TextWrapping.WrapWithOverflow;
            tb1.Width = 200;
            tb1.Text = name + "\r" + remark;
            sp0.Children.Add(tb1);

            Line line = new Line();
            line.Stroke = Brushes.Black;
            line.StrokeThickness = 1;
            line.X2 = 200;
            sp0.Children.Add(line);

            StackPanel sp = new StackPanel();
            sp.Orientation = System.Windows.Controls.Orientation.Horizontal;
            Label label1 = new Label();
            label1.FontWeight = FontWeights.Bold;
            label1.Content = "右键菜单显示路由信息";
            sp.Children.Add(label1);
            sp0.Children.Add(sp);


            ToolTip tip = new ToolTip();
            tip.Content = sp0;
            return tip;
        }

        /// <summary>
        /// With IsThroughLine set and image data present, the line is extended to where it crosses
        /// the image border; if the two points coincide, CalBoderPoint fails and the segment is
        /// drawn as given. Tag stores the requested thickness so ResizeByScale can keep the line at
        /// strokeThickness screen pixels after zooming.
        /// </summary>
        public void CreateLineE(double fStartX, double fStartY, double fEndX, double fEndY, int nColor, string tips, bool needLabel, double opacity, bool singleDir = false, bool IsThroughLine = false, float strokeThickness = 1, bool isDashed = false)
        {
            if (sImage.Source == null)
            {
                return;
            }
            double ratio = GetRatio();
            Line line = new Line();
            if (IsThroughLine && ImageDataSource != null)
            {
                System.Windows.Point borderPoint1;
                System.Windows.Point borderPoint2;
                bool resLine = CalBoderPoint(new Point(fStartX, fStartY), new Point(fEndX, fEndY), ImageDataSource.Width, ImageDataSource.Height, out borderPoint1, out borderPoint2);
                if (resLine)
                {
                    line.X1 = (borderPoint1.X + PixOffset) * ratio;
                    line.Y1 = (borderPoint1.Y + PixOffset) * ratio;
                    line.X2 = (borderPoint2.X + PixOffset) * ratio;
                    line.Y2 = (borderPoint2.Y + PixOffset) * ratio;
                }
                else
                {
                    line.X1 = (fStartX + PixOffset) * ratio;
                    line.Y1 = (fStartY + PixOffset) * ratio;
                    line.X2 = (fEndX + PixOffset) * ratio;
                    line.Y2 = (fEndY + PixOffset) * ratio;
                }
            }
            else
            {
                line.X1 = (fStartX + PixOffset) * ratio;
                line.Y1 = (fStartY + PixOffset) * ratio;
                line.X2 = (fEndX + PixOffset) * ratio;
                line.Y2 = (fEndY + PixOffset) * ratio;
            }
            line.Stroke = GetColorFromInt(nColor);
            line.IsHitTestVisible = true;
            line.Opacity = opacity;
            line.ToolTip = tips;
            var t = sfr.ScaleX * viewScal;
            if (isDashed)
            {
                line.StrokeDashArray = new DoubleCollection() { 2 * t, 3 * t };
            }
            line.Tag = strokeThickness;
            line.StrokeThickness = 1 * strokeThickness / t;
            mView.Children.Add(line);
            shapeListE.Add(line);

            if (needLabel)
            {
                CreateArrowE(fStartX, fStartY, fEndX, fEndY, nColor, tips, needLabel, opacity, singleDir);
            }
        }

        /// <summary>
        /// Left and top are the unrotated corner (centre minus half the size, plus the half-pixel
        /// offset) in canvas units, and the rotation turns about the rectangle's own centre. For
        /// example, centre (100, 50), size 20×10 and ratio 0.5 give left 45.25 and top 22.75.
        /// </summary>
        public void CreatRectangle(double fCenterX, double fCenterY, double fWidth, double fHeight, double fAngle, int nColor)
        {
            if (sImage.Source == null)
            {
                return;
            }
            if (fWidth < 0 || fHeight < 0)
                return;
            double ratio = GetRatio();
            Rectangle rectangle = new Rectangle();
            double x = fCenterX - (fWidth / 2) + PixOffset;
            double y = fCenterY - (fHeight / 2) + PixOffset;
            rectangle.Width = fWidth * ratio;
            rectangle.Height = fHeight * ratio;
            x *= ratio;
            y *= ratio;
            rectangle.Stroke = GetColorFromInt(nColor);

            rectangle.SetValue(Canvas.TopProperty, y);
            rectangle.SetValue(Canvas.LeftProperty, x);
            rectangle.IsHitTestVisible = false;
            rectangle.Opacity = 1;
            rectangle.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            if (fAngle >= -180 && fAngle <= 180)
            {
                RotateTransform rt = new RotateTransform(fAngle);
                rt.CenterX = rectangle.Width / 2;
                rt.CenterY = rectangle.Height / 2;
                rectangle.RenderTransform = rt;
            }
            mView.Children.Add(rectangle);
            shapeList.Add(rectangle);
        }

        /// <summary>
        /// The skew is applied before the rotation, both about the rectangle's centre, so the shape
        /// is skewed along its own axes and then turned.
        /// </summary>
        public void CreatRectangleE(double fCenterX, double fCenterY, double fWidth, double fHeight, double fAngle, int nColor, string tips, double opacity, double fSkewAngleX = 0, float StrokeThickness = 1, double fSkewAngleY = 0)
        {
            if (sImage.Source == null)
            {
                return;
            }
            if (fWidth < 0 || fHeight < 0)
                return;
            double ratio = GetRatio();
            Rectangle rectangle = new Rectangle();
            double x = fCenterX - (fWidth / 2) + PixOffset;
            double y = fCenterY - (fHeight / 2) + PixOffset;
            rectangle.Width = fWidth * ratio;
            rectangle.Height = fHeight * ratio;
            x *= ratio;
            y *= ratio;
            rectangle.Stroke = GetColorFromInt(nColor);

            rectangle.SetValue(Canvas.TopProperty, y);
            rectangle.SetValue(Canvas.LeftProperty, x);
            rectangle.IsHitTestVisible = true;
            rectangle.Opacity = opacity;
            rectangle.ToolTip = tips;
            rectangle.StrokeThickness = StrokeThickness / (sfr.ScaleX * viewScal);

            TransformGroup transformGroup = new TransformGroup()
            {
                Children = new TransformCollection()
                {
                    new SkewTransform()
                    {
                        AngleX = fSkewAngleX,
                        AngleY = fSkewAngleY,
                        CenterX = rectangle.Width / 2,
                        CenterY = rectangle.Height / 2
                    },
                    new RotateTransform(){Angle =fAngle,CenterX = rectangle.Width / 2,CenterY = rectangle.Height / 2}
                }
            };
            rectangle.RenderTransform = transformGroup;
            mView.Children.Add(rectangle);
            shapeListE.Add(rectangle);
        }

        /// <summary>
        /// Same placement as CreatRectangle, with a fixed highlight colour and no hit testing.
        /// </summary>
        public void CreatHeighLightRectangle(double fCenterX, double fCenterY, double fWidth, double fHeight, double fAngle)
        {
            if (sImage.Source == null)
            {
                return;
            }
            if (fWidth < 0 || fHeight < 0)
                return;
            double ratio = GetRatio();
            Rectangle rectangle = new Rectangle();
            double x = fCenterX - (fWidth / 2) + PixOffset;
            double y = fCenterY - (fHeight / 2) + PixOffset;
            rectangle.Width = fWidth * ratio;
            rectangle.Height = fHeight * ratio;
            x *= ratio;
            y *= ratio;

            rectangle.SetValue(Canvas.TopProperty, y);
            rectangle.SetValue(Canvas.LeftProperty, x);
            rectangle.Stroke = new SolidColorBrush(Color.FromArgb(0xFF, 0xEE, 0x8C, 0x4A));
            rectangle.IsHitTestVisible = false;
            rectangle.Opacity = 1;
            rectangle.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            if (fAngle >= -180 && fAngle <= 180)
            {
                RotateTransform rt = new RotateTransform(fAngle);
                rt.CenterX = rectangle.Width / 2;
                rt.CenterY = rectangle.Height / 2;
                rectangle.RenderTransform = rt;
            }
            mView.Children.Add(rectangle);
            shapeList.Add(rectangle);
        }

        /// <summary>
        /// Removes only the elements in shapeList; shapes made by the ...E methods stay on the
        /// canvas.
        /// </summary>
        public void ClearShapes()
        {
            foreach (FrameworkElement item in shapeList)
            {
                mView.Children.Remove(item);
            }

            shapeList.Clear();
            pointPath.Clear();
        }

        /// <summary>
        /// Removes every child of mView, forgets the E shapes and point marks, and empties the
        /// point buffers. It also clears ShapeList in place, which raises that list's change event
        /// if it is observable.
        /// </summary>
        public void ClearShapesE()
        {
            mView.Children.Clear();
            shapeListE.Clear();
            pointPathE.Clear();

            ClearLargePointSet();
            geometryGroup.Children.Clear();
            if (ShapeList != null)
            {
                ShapeList.Clear();
            }
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke, so it can be called from other threads.
        /// The buffers are kept and only PointLenth is reset, so later adds overwrite the old data.
        /// </summary>
        void ClearLargePointSet()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                pointsImage.Source = null;
                PointLenth = 0;
                ExternPoint_Buffer = null;
                ExternPoint_Buffer_OkColor.Clear();
                ExternPoint_Buffer_NgColor.Clear();
                ExternPoint_Buffer_Opacity.Clear();
            }));
        }

        /// <summary>
        /// Extends the line through pt1 and pt2 to the image border. Vertical and horizontal lines
        /// are handled directly; otherwise y = kx + b is intersected with all four edges, and the
        /// first two distinct hits in the order left, right, top, bottom are kept. For example,
        /// (0,0)-(10,10) on a 100×50 image hits left at (0,0), top again at (0,0) (skipped as a
        /// duplicate) and bottom at (50,50). Returns false only for coincident points.
        /// </summary>
        static bool CalBoderPoint(Point pt1, Point pt2, int Width, int Height, out System.Windows.Point borderPoint1, out System.Windows.Point borderPoint2)
        {
            borderPoint1 = new System.Windows.Point();
            borderPoint2 = new System.Windows.Point();
            if (pt1.X == pt2.X && pt1.Y == pt2.Y)
            {
                return false;
            }
            if (pt1.X == pt2.X)
            {
                borderPoint1.X = pt1.X;
                borderPoint1.Y = 0;
                borderPoint2.X = pt1.X;
                borderPoint2.Y = Height;
            }
            else if (pt1.Y == pt2.Y)
            {
                borderPoint1.X = 0;
                borderPoint1.Y = pt1.Y;
                borderPoint2.X = Width;
                borderPoint2.Y = pt1.Y;
            }
            else
            {
                System.Windows.Point[] points = new System.Windows.Point[4];
                int[] flag = { 1, 1, 1, 1 };
                double k = 0, b = 0;
                k = (pt1.Y - pt2.Y) / (pt1.X - pt2.X);
                b = pt2.Y - k * pt2.X;
                points[0].X = 0;
                points[0].Y = b;
                if (points[0].Y < 0 || points[0].Y > Height)
                {
                    flag[0] = 0;
                }
                points[1].X = Width;
                points[1].Y = k * points[1].X + b;
                if (points[1].Y < 0 || points[1].Y > Height)
                {
                    flag[1] = 0;
                }
                points[2].Y = 0;
                points[2].X = (points[2].Y - b) / k;
                if (points[2].X < 0 || points[2].X > Width)
                {
                    flag[2] = 0;
                }
                points[3].Y = Height;
                points[3].X = (points[3].Y - b) / k;
                if (points[3].X < 0 || points[3].X > Width)
                {
                    flag[3] = 0;
                }
                int count = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (flag[i] == 1)
                    {
                        if (count == 0)
                        {
                            borderPoint1.X = points[i].X;
                            borderPoint1.Y = points[i].Y;
                            count++;
                        }
                        else if (count == 1 && points[i] != borderPoint1)
                        {
                            borderPoint2.X = points[i].X;
                            borderPoint2.Y = points[i].Y;
                            count++;
                        }
                    }
                }
            }
            return true;
        }

        public Canvas theCanvas
        {
            get { return mView; }
        }

        /// <summary>
        /// The add and remove helpers below ignore any exception, for example adding an element
        /// that already has a parent.
        /// </summary>
        public void AddROIChild(FrameworkElement frameworkElement)
        {
            try
            {
                mROIView.Children.Add(frameworkElement);
            }
            catch (Exception)
            {
            }
        }

        public void AddChild(FrameworkElement frameworkElement)
        {
            try
            {
                mView.Children.Add(frameworkElement);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adding a layer that is already present does nothing, so each layer appears at most once.
        /// </summary>
        public void AddImageLayer(Image layer)
        {
            if (ImageLayers.Children.Contains(layer)) return;
            ImageLayers.Children.Add(layer);
        }

        public void RemoveImageLayer(Image layer)
        {
            if (ImageLayers.Children.Contains(layer)) ImageLayers.Children.Remove(layer);
        }

        public void AddAboveChild(FrameworkElement frameworkElement)
        {
            try
            {
                ExtenAbove.Children.Add(frameworkElement);
            }
            catch (Exception)
            {
            }
        }

        public void RemoveAboveChild(FrameworkElement frameworkElement)
        {
            try
            {
                ExtenAbove.Children.Remove(frameworkElement);
            }
            catch (Exception)
            {
            }
        }

        public void AddGridChild(FrameworkElement frameworkElement)
        {
            try
            {
                mainGrid.Children.Add(frameworkElement);
            }
            catch (Exception)
            {
            }
        }

        public void RemoveGridChild(FrameworkElement frameworkElement)
        {
            try
            {
                mainGrid.Children.Remove(frameworkElement);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removed ROI elements that implement IDisposable are disposed here. An element that is
        /// not in mROIView is left untouched.
        /// </summary>
        public void RemoveROIChild(FrameworkElement frameworkElement)
        {
            if (mROIView.Children.Contains(frameworkElement))
            {
                mROIView.Children.Remove(frameworkElement);
                if (frameworkElement is IDisposable)
                {
                    (frameworkElement as IDisposable).Dispose();
                }
            }
        }

        public void RemoveChild(FrameworkElement frameworkElement)
        {
            if (mView.Children.Contains(frameworkElement))
            {
                mView.Children.Remove(frameworkElement);
            }
        }

        /// <summary>
        /// Negative coordinates, the -1 used for "outside the image", read back as 0.
        /// </summary>
        public int PixelX
        {
            get
            {
                if (_pixelX > 0)
                {
                    return _pixelX;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                _pixelX = value;
                NotifyPropertyChanged("PixelX");
            }
        }

        public int PixelY
        {
            get
            {
                if (_pixelY > 0)
                {
                    return _pixelY;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                _pixelY = value;
                NotifyPropertyChanged("PixelY");
            }
        }

        public int PixelR
        {
            get
            {
                return _pixelR;
            }
            set
            {
                _pixelR = value;
                NotifyPropertyChanged("PixelR");
            }
        }

        public int PixelG
        {
            get
            {
                return _pixelG;
            }
            set
            {
                _pixelG = value;
                NotifyPropertyChanged("PixelG");
            }
        }

        public int PixelB
        {
            get
            {
                return _pixelB;
            }
            set
            {
                _pixelB = value;
                NotifyPropertyChanged("PixelB");
            }
        }

        public void SetPixelInfo(int X, int Y, int R, int G, int B)
        {
            PixelX = X;
            PixelY = Y;
            PixelG = G;
            PixelR = R;
            PixelB = B;
        }

        /// <summary>
        /// Alias of GetRatio, used by paste, drop and the segment-path methods to convert between
        /// image and canvas coordinates.
        /// </summary>
        public double Radio
        {
            get
            {
                return GetRatio();
            }
        }

        private int _ImageSourceWidth = 0;
        public int ImageSourceWidth
        {
            get
            {
                return _ImageSourceWidth;
            }
            set
            {
                if (_ImageSourceWidth != value)
                {
                    _ImageSourceWidth = value;
                    NotifyPropertyChanged("ImageSourceWidth");
                }
            }
        }

        private int _ImageSourceHeight = 0;
        public int ImageSourceHeight
        {
            get
            {
                return _ImageSourceHeight;
            }
            set
            {
                if (_ImageSourceHeight != value)
                {
                    _ImageSourceHeight = value;
                    NotifyPropertyChanged("ImageSourceHeight");
                }
            }
        }

        public static readonly DependencyProperty IsBindSourceProperty =
            DependencyProperty.Register("IsBindSource", typeof(bool), typeof(DorderixImageView2), new PropertyMetadata(false));

        /// <summary>
        /// When true, a null ImageDataSource does not clear Source, so a Source bound directly
        /// survives SetImageSource.
        /// </summary>
        public bool IsBindSource
        {
            get { return (bool)GetValue(IsBindSourceProperty); }
            set { SetValue(IsBindSourceProperty, value); }
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(DorderixImageView2), new PropertyMetadata(null, SourceChanged));

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Works out ImageSourceWidth/Height. They come from ImageDataSource when the new bitmap is
        /// a downsampled copy (DataFlag 0, set just before by SetImageSource), from the
        /// WriteableBitmap or BitmapImage itself otherwise, and are 0 for any other ImageSource
        /// type. It then shows the bitmap, resets lastysfr, schedules a grid rebuild, and refreshes
        /// the pixel readout if the cursor is still over a valid pixel.
        /// </summary>
        public static void SourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DorderixImageView2 model = sender as DorderixImageView2;
            if (model == null) return;
            if (e.NewValue == null)
            {
                // A null Source also clears ImageDataSource; SetCurrentValue leaves any binding on
                // it in place.
                model.SetCurrentValue(ImageDataSourceProperty, null);
                model.ImageSourceWidth = 0;
                model.ImageSourceHeight = 0;
            }
            model.IsSourceDataCompressed = (model.DataFlag == 0);
            if (model.IsSourceDataCompressed)
            {
                if (model.ImageDataSource != null)
                {
                    model.ImageSourceWidth = model.ImageDataSource.Width;
                    model.ImageSourceHeight = model.ImageDataSource.Height;
                }
            }
            else
            {
                WriteableBitmap wb = null;
                BitmapImage bi = null;
                if ((wb = model.Source as WriteableBitmap) != null)
                {
                    model.ImageSourceWidth = wb.PixelWidth;
                    model.ImageSourceHeight = wb.PixelHeight;
                }
                else if ((bi = model.Source as BitmapImage) != null)
                {
                    model.ImageSourceWidth = bi.PixelWidth;
                    model.ImageSourceHeight = bi.PixelHeight;
                }
                else
                {
                    model.ImageSourceWidth = 0;
                    model.ImageSourceHeight = 0;
                }
            }
            // Reset so that a Source set later from outside is not mistaken for a downsampled
            // copy.
            model.DataFlag = -1;
            model.lastysfr = model.sfr.ScaleY;
            model.sImage.Source = e.NewValue as ImageSource;
            model.needFlash = true;
            if (model.curImageX >= 0 && model.curImageY >= 0
                && model.curImageX < model.ImageSourceWidth
                && model.curImageY < model.ImageSourceHeight)
            {
                model.CallChangePixel(model.curImageX, model.curImageY);
            }
        }

        public static readonly DependencyProperty ImageDataSourceProperty =
            DependencyProperty.Register("ImageDataSource", typeof(ImageData), typeof(DorderixImageView2), new PropertyMetadata(null,
                ImageSourceChanged));

        public ImageData ImageDataSource
        {
            get { return (ImageData)GetValue(ImageDataSourceProperty); }
            set { SetValue(ImageDataSourceProperty, value); }
        }

        static void ImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixImageView2).DoImageSourceChanged();
        }

        private void DoImageSourceChanged()
        {
            SetImageSource();
        }

        /// <summary>
        /// SetCurrentValue changes the value without replacing a binding on ImageDataSource.
        /// </summary>
        public void SetImageDataSource(ImageData imageData)
        {
            SetCurrentValue(ImageDataSourceProperty, imageData);
        }

        /// <summary>
        /// Rebuilds Source from ImageDataSource, downsampling when the image would be shown at half
        /// its pixel width or less. A fitted width of 500 at zoom 1 for a 2000-pixel image gives
        /// 0.25, so a copy 500 wide is built; at zoom 2 the ratio 0.5 still builds a copy 1000
        /// wide; at zoom 3 it exceeds 0.5 and the full image is used. Exceptions are swallowed.
        /// </summary>
        private void SetImageSource()
        {
            try
            {
                UpdateImageSize();
                if (ImageDataSource == null && !IsBindSource)
                {
                    SetCurrentValue(SourceProperty, null);
                    return;
                }
                // _imageSize is NaN while the viewbox has no explicit size yet, and then the full
                // image is built.
                if (double.IsNaN(_imageSize.Width) || double.IsNaN(_imageSize.Height))
                {
                    Source = ImageDataSource == null ? null : _byte2Image.BuiltImageSourceA(ImageDataSource);
                    return;
                }
                if (ImageDataSource == null)
                    return;
                double scale = sfr.ScaleX;
                Size newImageSize = new Size((int)(_imageSize.Width * scale), (int)(_imageSize.Height * scale));
                double sizeRatio = newImageSize.Width / ImageDataSource.Width;
                if (sizeRatio > 0.5)
                {
                    sizeRatio = 1;
                }
                if (sizeRatio < 1 && newImageSize.Width != 0 && newImageSize.Height != 0)
                {
                    // DataFlag must be set before Source is assigned, because SourceChanged reads
                    // it and resets it synchronously.
                    DataFlag = 0;
                    Source = _byte2Image.BuiltImageSourceA(ImageDataSource, (int)newImageSize.Width, (int)newImageSize.Height);
                }
                else
                {
                    Source = ImageDataSource == null ? null : _byte2Image.BuiltImageSourceA(ImageDataSource);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fits the image's aspect ratio into the viewbox's set Width and Height: a 2000×1000 image
        /// in an 800×600 box gives 800×400, and a 1000×2000 image gives 300×600.
        /// </summary>
        private void UpdateImageSize()
        {
            if (ImageDataSource == null)
                return;
            try
            {
                double imageRatio = (double)ImageDataSource.Width / (double)ImageDataSource.Height;
                double viewRatio = viewbox.Width / viewbox.Height;
                if (imageRatio > viewRatio)
                {
                    double width = viewbox.Width;
                    double height = width / imageRatio;
                    _imageSize = new Size(width, height);
                }
                else
                {
                    double height = viewbox.Height;
                    double width = imageRatio * height;
                    _imageSize = new Size(width, height);
                }
            }
            catch
            {
            }
        }

        #region  image size ~~sImage
        /// <summary>
        /// Handle colours: red when normal, yellow under the cursor, blue for the handles of the
        /// selected segment.
        /// </summary>
        SolidColorBrush NormalColor_CornerRect = Brushes.Red;
        SolidColorBrush MouseOverColor_CornerRect = Brushes.Yellow;
        SolidColorBrush SelectedColor_CornerRect = Brushes.DodgerBlue;
        /// <summary>
        /// The segment being dragged, or the PathFigure when the start point is dragged. It is
        /// non-null only between mouse down and mouse up.
        /// </summary>
        object _selectedCornerSegment = null;
        /// <summary>
        /// Last selected segment, kept after mouse up so that its handles stay coloured.
        /// </summary>
        object _selectedSegment = null;
        double _nCornerRectSize = 10;

        /// <summary>
        /// Runs parallel to the segments of SegmentPathes' figure 0, in the same order. Each
        /// entry's PointSet is [start, end] for a line or [start, middle, end] for an arc, relative
        /// to SegmentPathes. DrawLine and Canvas_MouseMove index both lists with the same index.
        /// </summary>
        List<SegmentShape> _segmentShapeList = new List<SegmentShape>();
        /// <summary>
        /// True while a press that started on the path or on a handle is in progress. It stops the
        /// canvas handlers from treating that press as a pan.
        /// </summary>
        bool isSelectPath = false;
        #endregion

        /// <summary>
        /// The three coloured paths are added to mView once here, and ResizeByScale scales their
        /// strokes. The window's Activated event is hooked only while the control is loaded, so the
        /// handler is removed together with the control.
        /// </summary>
        public DorderixImageView2()
        {
            InitializeComponent();
            above.IsHitTestVisible = false;
            GreenPath.Stroke = new SolidColorBrush(Colors.LawnGreen);
            GreenPath.IsHitTestVisible = false;
            YellowPath.Stroke = new SolidColorBrush(Colors.Yellow);
            YellowPath.IsHitTestVisible = false;
            RedPath.Stroke = new SolidColorBrush(Colors.Red);
            RedPath.IsHitTestVisible = false;
            GreenPath.Data = greenGeometryGroup;
            YellowPath.Data = yellowGeometryGroup;
            RedPath.Data = redGeometryGroup;
            mView.Children.Add(GreenPath);
            mView.Children.Add(YellowPath);
            mView.Children.Add(RedPath);
            InitGrid();
            viewbox.LayoutUpdated += viewbox_LayoutUpdated;
            Loaded += (s, e) =>
            {
                topwindow = Window.GetWindow(this);
                if (topwindow != null)
                {
                    topwindow.Activated += Window_Activated;
                }
            };
            Unloaded += (s, e) =>
            {
                if (topwindow != null)
                {
                    topwindow.Activated -= Window_Activated;
                    topwindow = null;
                }
            };

        }

        Window topwindow;
        /// <summary>
        /// Ends any pan when the window is activated again, so a drag whose button release happened
        /// elsewhere does not resume.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            isDragging = false;
        }

        public void dorderixFrame_OnFremeMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            mouseLBDown(sImage, e);
        }

        #region ~~~~~~~~~~~~~~~~~~~~~~~~
        /// <summary>
        /// Grid lines that SetAboveCanvas draws into the above layer.
        /// </summary>
        Path path = new Path();
        GeometryGroup greenGeometryGroup = new GeometryGroup();
        GeometryGroup yellowGeometryGroup = new GeometryGroup();
        GeometryGroup redGeometryGroup = new GeometryGroup();
        Path GreenPath = new Path();
        Path YellowPath = new Path();
        Path RedPath = new Path();
        Hashtable PointsTable = new Hashtable();
        double gridWidth = 0;

        private void InitGrid()
        {
            path.Stroke = Brushes.Black;
            path.StrokeThickness = 1;
            above.Children.Add(path);
        }

        /// <summary>
        /// Draws a pixel grid once an image pixel covers more than 50 screen pixels (a zoomed image
        /// 6000 wide over 100 pixels gives 60) and hides it otherwise. Only lines inside the
        /// visible above area and inside the image are generated. The first index is ceil(−offset /
        /// gridWidth), raised to at least 0, and the last is capped at the image's extent.
        /// </summary>
        private void SetAboveCanvas()
        {
            if (sImage.Source == null) return;
            Point offset = sImage.TranslatePoint(new Point(0, 0), mapcanvas);
            Point pt = sImage.TranslatePoint(new Point(0, 0), viewbox);
            double actWidth = (viewbox.ActualWidth - pt.X * 2) * sfr.ScaleX;
            double actHeight = (viewbox.ActualHeight - pt.Y * 2) * sfr.ScaleY;
            double w = actWidth / ImageSourceWidth;
            if (w > 50)
            {
                gridWidth = w;
                GeometryGroup gg = new GeometryGroup();
                //横线
                int dStart = (int)Math.Ceiling(-offset.Y / gridWidth);
                int dEnd = (int)Math.Ceiling((above.ActualHeight - offset.Y) / gridWidth);
                if (dStart < 0) dStart = 0;
                if (dEnd > (actHeight) / gridWidth)
                {
                    dEnd = (int)Math.Ceiling((actHeight) / gridWidth);
                }
                for (int num = dStart; num < dEnd; num++)
                {
                    LineGeometry lg = new LineGeometry(new Point(offset.X, offset.Y + gridWidth * num),
                        new Point(offset.X + actWidth, offset.Y + gridWidth * num));
                    gg.Children.Add(lg);
                }
                //竖线
                dStart = (int)Math.Ceiling(-offset.X / gridWidth);
                dEnd = (int)Math.Ceiling((above.ActualWidth - offset.X) / gridWidth);
                if (dStart < 0) dStart = 0;
                if (dEnd > (actWidth) / gridWidth)
                {
                    dEnd = (int)Math.Ceiling((actWidth) / gridWidth);
                }
                for (int num = dStart; num < dEnd; num++)
                {
                    LineGeometry lg = new LineGeometry(new Point(offset.X + gridWidth * num, offset.Y),
                        new Point(offset.X + gridWidth * num, offset.Y + actHeight));
                    gg.Children.Add(lg);
                }
                path.Data = gg;
                above.Opacity = 1;
            }
            else
            {
                above.Opacity = 0;
            }
        }
        #endregion

        public double GetViewBoxWidth()
        {
            return viewbox.ActualWidth;
        }

        public double GetViewBoxHeight()
        {
            return viewbox.ActualHeight;
        }

        /// <summary>
        /// Deferred redraws happen here because ActualWidth/Height and translated positions are
        /// only current after layout. Each flag is cleared before its work, so one layout pass does
        /// that work once.
        /// </summary>
        private void viewbox_LayoutUpdated(object sender, EventArgs e)
        {
            if (needFlash)
            {
                needFlash = false;
                SetAboveCanvas();
            }
            if (needFlashPoint)
            {
                needFlashPoint = false;
                CreatPointK();
                if (this.OnFreshExtendContent != null)
                {
                    this.OnFreshExtendContent.Invoke(this, null);
                }
            }
        }


        /// <summary>
        /// Converts a rectangle from canvas units into fractions of the image size, treating
        /// Date.CenterX/Y as the left/top edge. With ratio 0.25 on a 2000×1000 image, left 50 and
        /// width 125 give width 500/2000 = 0.25 and centre 200/2000 + 0.125 = 0.225.
        /// </summary>
        private void dorderixFrame_OnTheSizeChange(RoiDate Date)
        {
            if (sImage.Source == null)
            {
                return;
            }
            double ratio = GetRatio();
            if (OnRoiSizeChange != null)
            {
                RoiDate roiDate = new RoiDate();
                roiDate.Width = Date.Width / ratio;
                roiDate.Width = roiDate.Width / ImageSourceWidth;
                roiDate.Height = Date.Height / ratio;
                roiDate.Height = roiDate.Height / ImageSourceHeight;
                roiDate.CenterX = Date.CenterX / ratio;
                roiDate.CenterX = roiDate.CenterX / ImageSourceWidth + roiDate.Width / 2;
                roiDate.CenterY = Date.CenterY / ratio;
                roiDate.CenterY = roiDate.CenterY / ImageSourceHeight + roiDate.Height / 2;
                roiDate.Angle = Date.Angle;
                OnRoiSizeChange(roiDate);
            }
        }

        /// <summary>
        /// Modifies Date in place: the radii become image pixels, width and height become the outer
        /// diameter, and the centre becomes a fraction of the image size.
        /// </summary>
        private void dorderixCircle_OnTheSizeChange(RoiDate Date)
        {
            if (sImage.Source == null)
            {
                return;
            }
            double ratio = GetRatio();
            if (OnRoiSizeChange != null)
            {
                Date.MaxRadius = Date.MaxRadius / ratio;
                Date.MinRadius = Date.MinRadius / ratio;
                Date.Width = 2 * Date.MaxRadius / ImageSourceWidth;
                Date.Height = 2 * Date.MaxRadius / ImageSourceHeight;
                Date.CenterX /= ratio;
                Date.CenterX /= ImageSourceWidth;
                Date.CenterY /= ratio;
                Date.CenterY /= ImageSourceHeight;
                OnRoiSizeChange(Date);
            }
        }


        /// <summary>
        /// Zooms by 1.5 about the point currently at the middle of mapcanvas, expressed in the
        /// image's unscaled local coordinates as ChangeSize expects.
        /// </summary>
        public void Enlarge()
        {
            if (sImage.Source == null)
                return;
            Point pt = sImage.TranslatePoint(new Point(0, 0), mapcanvas);
            pt.X = mapcanvas.ActualWidth / 2 - pt.X;
            pt.Y = mapcanvas.ActualHeight / 2 - pt.Y;
            pt.X /= sfr.ScaleX;
            pt.Y /= sfr.ScaleY;
            ChangeSize(pt, 1.5);
        }

        /// <summary>
        /// Zooms by 0.5 about the view centre in the same way, subject to the MinScale clamp in
        /// ChangeSize.
        /// </summary>
        public void Shrink()
        {
            if (sImage.Source == null)
                return;
            Point pt = sImage.TranslatePoint(new Point(0, 0), mapcanvas);
            pt.X = mapcanvas.ActualWidth / 2 - pt.X;
            pt.Y = mapcanvas.ActualHeight / 2 - pt.Y;
            pt.X /= sfr.ScaleX;
            pt.Y /= sfr.ScaleY;
            ChangeSize(pt, 0.5);
        }

        /// <summary>
        /// Resets zoom, pan and the accumulated zoom offset; if the offset were left, the next
        /// ChangeSize would apply an old shift again.
        /// </summary>
        public void Init()
        {
            sfr.ScaleX = 1;
            sfr.ScaleY = 1;
            tlt.X = 0;
            tlt.Y = 0;
            offset.X = 0;
            offset.Y = 0;
            above.Opacity = 0;
            gridWidth = 0;
            viewbox.SetValue(Canvas.LeftProperty, 0.0);
            viewbox.SetValue(Canvas.TopProperty, 0.0);
            needFlashPoint = true;
        }

        /// <summary>
        /// Drag anchors: the cursor position and the viewbox's Canvas.Top/Left recorded at mouse
        /// down.
        /// </summary>
        Point mouseOffset;
        double theTop;
        double theLeft;
        Size _lastImageSize = default(Size);
        /// <summary>
        /// Zoom centre of the previous ChangeSize. A different centre on the next zoom folds the
        /// resulting extra shift into offset.
        /// </summary>
        Point curPoint = default(Point);
        Point offset = new Point(0, 0);
        int curImageX = -1;
        int curImageY = -1;
        public bool isDragging = false;
        /// <summary>
        /// Token for the drag repaint delay. Each move replaces it, and only the task holding the
        /// latest token repaints.
        /// </summary>
        object WaitObj = new object();
        /// <summary>
        /// Previous and current ScaleX, which sfr_Changed compares to tell a growing zoom from a
        /// shrinking one.
        /// </summary>
        List<double> scales = new List<double>() { 1 };
        double lastysfr = 1;
        /// <summary>
        /// Ratio of the viewbox's actual width to the image element's layout width. Multiplied by
        /// sfr.ScaleX it gives screen pixels per canvas unit.
        /// </summary>
        public double viewScal = 1;

        /// <summary>
        /// Each 120-unit notch is 0.5 of zoom: +120 gives a factor of 1.5, −120 gives 0.5 and +240
        /// gives 2. A delta of 60 rounds away from zero to one notch, and −240 yields 0, which
        /// ChangeSize clamps to MinScale.
        /// </summary>
        private void Viewbox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sImage.Source == null)
                return;
            var pos = e.GetPosition(viewbox);
            var dval = Math.Round(e.Delta / 120.0, MidpointRounding.AwayFromZero) * step;
            var nval = 1 + dval;
            ChangeSize(pos, nval);
        }

        /// <summary>
        /// Multiplies the zoom by val about centerPoint, in local coordinates, so that point stays
        /// still: tlt = −(c·s − c) + offset. Going from zoom 1 to 1.5 about x = 100 with offset 0
        /// gives tlt.X = −50. Enlarging is gated by EnableZoomOut and shrinking by EnableZoomIn. A
        /// result below MinScale is clamped: at zoom 0.4 with val 0.5, val becomes 0.75 and the
        /// zoom 0.3.
        /// </summary>
        public void ChangeSize(Point centerPoint, double val)
        {
            if (val == 1)
                return;
            if (val > 1 && !EnableZoomOut)
                return;
            if (val < 1 && !EnableZoomIn)
                return;

            if ((sfr.ScaleX * val) < MinScale)
            {
                val = MinScale / sfr.ScaleX;
            }
            #region 记录偏移
            if (Math.Abs(curPoint.X - centerPoint.X) > 0.001 || Math.Abs(curPoint.Y - centerPoint.Y) > 0.001)
            {
                //上一次缩放时的偏移已经积分到offset里面了
                //需要加上因为中心点偏移引起的额外偏移
                offset = new Point((offset.X + (centerPoint.X - curPoint.X) * (sfr.ScaleX - 1)),
                    (offset.Y + (centerPoint.Y - curPoint.Y) * (sfr.ScaleY - 1)));
            }
            //上一次的中心点记录
            curPoint.X = centerPoint.X;
            curPoint.Y = centerPoint.Y;
            #endregion

            //记录原始中心点在缩放前的逆变换
            Point formerPos = TG.Inverse.Transform(centerPoint);

            // ScaleX is set before ScaleY, and sfr_Changed acts only when ScaleY changes, so it
            // sees both axes already updated.
            sfr.ScaleX *= val;
            sfr.ScaleY *= val;

            //平移量 = -1 * (缩放系数 - 1) * 中心点 + 上一次偏移量
            //平移使得中心点不动
            tlt.X = -1 * (centerPoint.X * sfr.ScaleX - centerPoint.X) + offset.X;
            tlt.Y = -1 * (centerPoint.Y * sfr.ScaleY - centerPoint.Y) + offset.Y;

            //调整辅助网格
            SetAboveCanvas();
            needFlashPoint = true;
        }

        /// <summary>
        /// Smallest zoom ChangeSize allows. sfr_Changed turns off shrinking once the zoom is at or
        /// below it.
        /// </summary>
        private const double MinScale = 0.3;

        public event PropertyChangedEventHandler PropertyChanged;

        private bool _enableZoomIn = true;

        /// <summary>
        /// Gates factors below 1 in ChangeSize; sfr_Changed recomputes it after each zoom change.
        /// EnableZoomOut below does the same for factors above 1.
        /// </summary>
        public bool EnableZoomIn
        {
            get { return _enableZoomIn; }
            set
            {
                if (value == _enableZoomIn)
                    return;
                _enableZoomIn = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("EnableZoomIn"));
            }
        }

        private bool _enableZoomOut = true;

        public bool EnableZoomOut
        {
            get { return _enableZoomOut; }
            set
            {
                if (value == _enableZoomOut)
                    return;
                _enableZoomOut = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("EnableZoomOut"));
            }
        }

        public static readonly DependencyProperty ElementsVisibilityProperty = DependencyProperty.Register(
            "ElementsVisibility",
            typeof(System.Windows.Visibility),
            typeof(DorderixImageView2), new PropertyMetadata(Visibility.Visible));

        public System.Windows.Visibility ElementsVisibility
        {
            get { return (System.Windows.Visibility)GetValue(ElementsVisibilityProperty); }
            set { SetValue(ElementsVisibilityProperty, value); }
        }

        /// <summary>
        /// Preset zoom stored by SetScale and applied by Scale.
        /// </summary>
        double _dScale;
        Size _imageSize;

        public void SetScale(double dScale)
        {
            _dScale = dScale;
        }

        /// <summary>
        /// Applies the preset zoom again, about the centre of the fitted image, when the zoom
        /// differs or the fitted size has changed since the last time. Init resets the pan first so
        /// the preset starts from a clean view.
        /// </summary>
        public void Scale()
        {
            if (_dScale != 1.0)
            {
                double dScale = _dScale;
                if (double.IsNaN(_imageSize.Width) || double.IsNaN(_imageSize.Height))
                    return;
                Size newImageSize = new Size((int)_imageSize.Width, (int)_imageSize.Height);
                if (newImageSize.Width == 0 || newImageSize.Height == 0)
                    return;
                if (sfr.ScaleX != dScale || newImageSize.Width != _lastImageSize.Width || newImageSize.Height != _lastImageSize.Height)
                {
                    Init();
                    Point centerPoint = new Point(newImageSize.Width / 2, newImageSize.Height / 2);
                    ChangeSize(centerPoint, dScale);
                    _lastImageSize = newImageSize;
                }
            }
        }

        /// <summary>
        /// In drawing mode a right-button release goes to the host callback; otherwise it is
        /// ignored here.
        /// </summary>
        private void sImage_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.PrepareRoiType != RoiUIType.Default)
            {
                if (OnDrawRoi_RightMouseUpChange != null)
                    OnDrawRoi_RightMouseUpChange(sender, e);
                return;
            }
        }

        /// <summary>
        /// ROI containers always see the release first. In drawing mode the host callback gets it
        /// and the panning state is left alone.
        /// </summary>
        private void mouseLBUp(object sender, MouseButtonEventArgs e)
        {
            foreach (var roiContainer in VGrid.Children.OfType<ROIContainer>())
            {
                roiContainer.mouseLBUp(sender, e);
            }

            if (this.PrepareRoiType != RoiUIType.Default)
            {
                if (OnDrawRoi_MouseUpChange != null)
                    OnDrawRoi_MouseUpChange(sender, e);
                return;
            }
            else
            {
                if (isDragging)
                {
                    isDragging = false;
                }
                (sender as FrameworkElement).ReleaseMouseCapture();
            }
        }

        public bool IsDrawRoi
        {
            get { return _IsDrawRoi; }
            set { _IsDrawRoi = value; }
        }
        public bool _IsDrawRoi = false;
        /// <summary>
        /// Double clicks are ignored. Records the drag anchors, raises the event again on mView so
        /// shapes there receive it, forwards it to the ROI containers, and captures the mouse so
        /// moves outside the element keep panning.
        /// </summary>
        private void mouseLBDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                return;
            mouseOffset = e.GetPosition(mapcanvas);
            isDragging = true;
            mView.RaiseEvent(e);//传到canvas里的多边形上面
            foreach (var roiContainer in VGrid.Children.OfType<ROIContainer>())
            {
                roiContainer.mouseLBDown(sender, e);
            }
            theTop = (double)viewbox.GetValue(Canvas.TopProperty);
            theLeft = (double)viewbox.GetValue(Canvas.LeftProperty);
            (sender as FrameworkElement).CaptureMouse();
        }

        /// <summary>
        /// Acts only while IsDrawRoi is set. It calls DoFinishSubstitute on the drawing element
        /// that matches PrepareRoiType, then clears the flag; PrepareRoiType itself stays as it is.
        /// </summary>
        public void CancelRoiDraw()
        {
            if (IsDrawRoi)
            {
                switch (PrepareRoiType)
                {
                    case RoiUIType.DorderixCoverRoi:
                        DorderixCover.DoFinishSubstitute();
                        break;
                    case RoiUIType.DorderixXY:
                        DorderixXY.DoFinishSubstitute();
                        break;
                    case RoiUIType.DorderixCoverCircleRoi:
                        DorderixCoverCircle.DoFinishSubstitute();
                        break;
                    case RoiUIType.DorderixPolygonRoi:
                        DorderixPolygon.DoFinishSubstitute();
                        break;
                    case RoiUIType.DorderixPath:
                        DorderixPath.DoFinishSubstitute();
                        break;
                    case RoiUIType.DorderixPointRoi:
                        DorderixPoint.DoFinishSubstitute();
                        break;
                    case RoiUIType.DorderixLineRoi:
                        DorderixLine.DoFinishSubstitute();
                        break;
                    case RoiUIType.DorderixCircleMesRoi:
                        DorderixCircleMeasure.DoFinishSubstitute();
                        break;
                }
                IsDrawRoi = false;
            }
        }

        /// <summary>
        /// A resize discards zoom and pan and sizes the viewbox to the grid. It then rebuilds
        /// Source for the new size (downsampled if needed), schedules the grid and point redraws,
        /// and applies the preset zoom again.
        /// </summary>
        private void mainGrid_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            sfr.ScaleX = 1;
            sfr.ScaleY = 1;
            tlt.X = 0;
            tlt.Y = 0;
            above.Opacity = 0;
            offset.X = 0;
            offset.Y = 0;
            double newWidth = e.NewSize.Width;
            double newHeight = e.NewSize.Height;
            viewbox.Width = newWidth;
            viewbox.Height = newHeight;
            viewbox.SetValue(Canvas.LeftProperty, 0.0);
            viewbox.SetValue(Canvas.TopProperty, 0.0);
            lastysfr = 1;
            SetImageSource();
            needFlash = true;
            needFlashPoint = true;
            Scale();
        }

        public void SetViewBoxPos(double leftX, double topY)
        {
            viewbox.SetValue(Canvas.TopProperty, topY);
            viewbox.SetValue(Canvas.LeftProperty, leftX);
        }

        /// <summary>
        /// Does three jobs in order: forward the move to the ROI containers; then either forward it
        /// to the drawing callback or pan; then update the pixel under the cursor.
        /// </summary>
        private void viewbox_MouseMove(object sender, MouseEventArgs e)
        {
            if (sImage.Source == null)
                return;
            foreach (var roiContainer in VGrid.Children.OfType<ROIContainer>())
            {
                roiContainer.viewbox_MouseMove(sender, e);
            }
            if (this.PrepareRoiType != RoiUIType.Default)
            {
                if (OnDrawRoi_MouseMoveChange != null)
                    OnDrawRoi_MouseMoveChange(sender, e);
            }
            else
                if (isDragging)
            {
                Point pt = e.GetPosition(mapcanvas);

                // Pan position = movement since mouse down added to the start position: anchor
                // 100, cursor 130 and start top 0 give top 30.
                viewbox.SetValue(Canvas.TopProperty, pt.Y - mouseOffset.Y + theTop);
                viewbox.SetValue(Canvas.LeftProperty, pt.X - mouseOffset.X + theLeft);
                // The point bitmap is hidden during the drag and repainted 30 ms after the last
                // move. Earlier tasks find WaitObj replaced and do nothing.
                pointsImage.Source = null;
                var tempObj = new object();
                WaitObj = tempObj;
                needFlash = true;
                Task.Run(() =>
                {
                    Thread.Sleep(30);
                    if (WaitObj.Equals(tempObj))
                    {
                        this.Dispatcher.Invoke(() => { CreatPointK(); });
                    }

                });
                if (this.OnFreshExtendContent != null)
                {
                    this.OnFreshExtendContent(this, null);
                }
                // If the button is already up, for example because its release was not received,
                // panning stops here.
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    isDragging = false;
                    sImage.ReleaseMouseCapture();
                }
            }
            {
                // Converts the cursor to an image pixel: position in the image element divided by
                // the ratio, then floored, so ratio 0.25 and position 10.9 give pixel 43. Outside
                // the image both values become -1 with no callback, and a callback fires only when
                // the pixel changes.
                double rate = GetRatio();
                Point pt = e.GetPosition(sImage);
                pt.X = Math.Floor(pt.X / rate);
                pt.Y = Math.Floor(pt.Y / rate);
                if (pt.X < 0 || pt.X >= ImageSourceWidth || pt.Y < 0 || pt.Y >= ImageSourceHeight)
                {
                    curImageX = -1;
                    curImageY = -1;
                    return;
                }
                if (curImageX != pt.X || curImageY != pt.Y)
                {
                    curImageX = (int)pt.X;
                    curImageY = (int)pt.Y;
                    CallChangePixel(curImageX, curImageY);
                }
            }
        }

        /// <summary>
        /// A host callback takes priority. Without one, the control reads the pixel itself when
        /// IsDisplayPixelAuto is on.
        /// </summary>
        public void CallChangePixel(int X, int Y)
        {
            if (this.OnPixelChange != null)
                this.OnPixelChange(X, Y);
            else
            if (IsDisplayPixelAuto)
            {
                ChangePixel(X, Y);
            }
        }


        /// <summary>
        /// Reads one pixel into the R/G/B properties. For Mono, the byte at y·rowBytes + x is used
        /// for all three channels. For RGB24, the three bytes at y·rowBytes + 3x are passed on in
        /// buffer order; pixel (2,1) of a 100-wide image starts at byte 306. Rows from
        /// ImageDataSource are width × bytes per pixel, while the WriteableBitmap path uses
        /// BackBufferStride. Other formats and out-of-range indexes give 0, 0, 0.
        /// </summary>
        private unsafe void ChangePixel(int X, int Y)
        {
            int tX = 0;
            int tY = 0;
            int tZ = 0;
            if (IsSourceDataCompressed)
            {
                if (ImageDataSource != null && ImageDataSource.ImageBuffer != null)
                {
                    int rowsBytesFixed = ImageDataSource.Width * ImageDataSource.PixelFormat.BitsPerPixel / 8;
                    int index = 0;
                    switch (ImageData.GetPixelFormatCode(ImageDataSource.PixelFormat))
                    {
                        case MPixelFormat.Mono:
                            index = Y * rowsBytesFixed + X;
                            if (index >= 0 && index < ImageDataSource.ImageBuffer.Length)
                            {
                                byte c = ImageDataSource.ImageBuffer[index];
                                tX = c;
                                tY = c;
                                tZ = c;
                            }
                            break;
                        case MPixelFormat.RGB24:
                            index = Y * rowsBytesFixed + ImageDataSource.PixelFormat.BitsPerPixel * X / 8;
                            if (index >= 0 && index + 2 < ImageDataSource.ImageBuffer.Length)
                            {
                                tX = ImageDataSource.ImageBuffer[index];
                                tY = ImageDataSource.ImageBuffer[index + 1];
                                tZ = ImageDataSource.ImageBuffer[index + 2];
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            else if (Source != null)
            {
                WriteableBitmap wb = Source as WriteableBitmap;
                if (wb == null) return;
                byte* pTemp = (byte*)wb.BackBuffer.ToPointer();
                int rowsBytes = wb.BackBufferStride;
                int index = 0;
                int length = rowsBytes * wb.PixelHeight;
                switch (ImageData.GetPixelFormatCode(wb.Format))
                {
                    case MPixelFormat.Mono:
                        index = Y * rowsBytes + X;
                        if (index >= 0 && index < length)
                        {
                            byte c = pTemp[index];
                            tX = c;
                            tY = c;
                            tZ = c;
                        }
                        break;
                    case MPixelFormat.RGB24:
                        index = Y * rowsBytes + wb.Format.BitsPerPixel * X / 8;
                        if (index >= 0 && index + 2 < length)
                        {
                            tX = pTemp[index];
                            tY = pTemp[index + 1];
                            tZ = pTemp[index + 2];
                        }
                        break;
                    default:
                        break;
                }
            }
            SetPixelInfo(X, Y, tX, tY, tZ);
        }

        /// <summary>
        /// Setting this raises no change notification.
        /// </summary>
        public bool IsDisplayPixelAuto
        {
            get { return _IsDisplayPixelAuto; }
            set
            {
                if (_IsDisplayPixelAuto != value)
                {
                    _IsDisplayPixelAuto = value;
                }
            }
        }
        private bool _IsDisplayPixelAuto = true;

        /// <summary>
        /// Sending -1, -1 tells the host that the cursor has left the image.
        /// </summary>
        private void sImage_MouseLeave(object sender, MouseEventArgs e)
        {
            curImageX = -1;
            curImageY = -1;
            if (this.OnPixelChange != null)
                this.OnPixelChange(curImageX, curImageY);
        }

        /// <summary>
        /// Copies with an unpadded stride of width × bytes per pixel. bufferLenth must be at least
        /// that stride times the height, or CopyPixels throws.
        /// </summary>
        public static byte[] BitmapImageToByteArray(System.Windows.Media.Imaging.WriteableBitmap src, int bufferLenth)
        {
            byte[] result = new byte[bufferLenth];
            src.CopyPixels(result, src.PixelWidth * src.Format.BitsPerPixel / 8, 0);
            return result;
        }

        ICommand _CtrlVCommand = null;
        /// <summary>
        /// The command is created on first access and reused after that. The Ctrl+C command below
        /// works the same way.
        /// </summary>
        public ICommand CtrlVCommand
        {
            get
            {
                if (_CtrlVCommand == null)
                    _CtrlVCommand = new DelegateCommand(CtrlVCommandCmdExecute);
                return _CtrlVCommand;
            }
        }

        /// <summary>
        /// Ignored in CirDefect mode. The host is told first through OnPast. Then, if a list and an
        /// image exist, each copied ROI is cloned, shifted by OffSet and added to RoiList, which
        /// renders it through RoiList_CollectionChanged. The source moves by the same amount, so
        /// pasting the same copy three times puts copies at +4, +8 and +12.
        /// </summary>
        public void CtrlVCommandCmdExecute()
        {
            if (!PastCopyEnable) return;
            if (ROITypeUI != ROITypeUIEnum.CirDefect)
            {
                if (this.OnPast != null)
                {
                    this.OnPast(this, this.Past_List.Keys);
                }
                if (this.RoiList != null && this.sImage.Source != null)
                {
                    foreach (var outer in Past_List.Keys)
                    {
                        var inner = outer.Clone();
                        if (inner is DorderixCoverRoiParameter)
                        {
                            (inner as DorderixCoverRoiParameter).OriginPoint = new System.Windows.Point((inner as DorderixCoverRoiParameter).OriginPoint.X + OffSet, (inner as DorderixCoverRoiParameter).OriginPoint.Y + OffSet);
                            (outer as DorderixCoverRoiParameter).OriginPoint = (inner as DorderixCoverRoiParameter).OriginPoint;
                        }
                        if (inner is DorderixCoverCircleRoiParameter)
                        {
                            (inner as DorderixCoverCircleRoiParameter).CenterPoint = new System.Windows.Point((inner as DorderixCoverCircleRoiParameter).CenterPoint.X + OffSet, (inner as DorderixCoverCircleRoiParameter).CenterPoint.Y + OffSet);
                            (outer as DorderixCoverCircleRoiParameter).CenterPoint = (inner as DorderixCoverCircleRoiParameter).CenterPoint;
                        }
                        if (inner is DorderixPolygonRoiParameter)
                        {
                            var pInner = inner as DorderixPolygonRoiParameter;
                            foreach (var ppoint in pInner.PolygonPoints)
                            {
                                ppoint.x += OffSet;
                                ppoint.y += OffSet;
                            }
                            var pOuter = outer as DorderixPolygonRoiParameter;
                            foreach (var ppoint in pOuter.PolygonPoints)
                            {
                                ppoint.x += OffSet;
                                ppoint.y += OffSet;
                            }
                        }
                        this.RoiList.Add(inner);
                    }
                }
            }
        }

        ICommand _CtrlCCommand = null;
        public ICommand CtrlCCommand
        {
            get
            {
                if (_CtrlCCommand == null)
                    _CtrlCCommand = new DelegateCommand(CtrlCCommandCmdExecute);
                return _CtrlCCommand;
            }
        }

        /// <summary>
        /// Only passes Past_List's keys to the host; Past_List itself is not changed.
        /// </summary>
        public void CtrlCCommandCmdExecute()
        {
            if (!PastCopyEnable) return;
            if (this.OnCopy != null)
            {
                this.OnCopy(this, this.Past_List.Keys);
            }
        }

        /// <summary>
        /// Accepts a Button whose Tag is {RoiParameter, Point grabOffset}. The drop position in the
        /// image element, minus the grab offset and divided by the ratio, is the new top-left in
        /// image pixels. Covers use it as OriginPoint, circles add the radius to get the centre,
        /// and polygons are shifted so their minimum x and y land there: min (10,20) dropped at
        /// (100,100) moves every point by (90,80). Any failure is ignored.
        /// </summary>
        private void VGrid_Drop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Effects == DragDropEffects.Copy)
                {
                    IDataObject data = e.Data;
                    if (data.GetDataPresent(typeof(Button)))
                    {
                        Button dragButton = data.GetData(typeof(Button)) as Button;
                        if (dragButton == null)
                        {
                            return;
                        }
                        object[] dragInfo = dragButton.Tag as object[];
                        if (dragInfo != null && dragInfo.Count() > 0)
                        {
                            RoiParameter dragRoi = dragInfo[0] as RoiParameter;
                            Point dragOffset = (Point)dragInfo[1];
                            Point pos = e.GetPosition(sImage);
                            pos.X -= dragOffset.X;
                            pos.Y -= dragOffset.Y;
                            pos.X /= Radio;
                            pos.Y /= Radio;
                            var newRoi = dragRoi.Clone();
                            if (newRoi is DorderixCoverRoiParameter)
                            {
                                var cover = newRoi as DorderixCoverRoiParameter;
                                cover.OriginPoint = new Point(pos.X, pos.Y);
                            }
                            if (newRoi is DorderixCoverCircleRoiParameter)
                            {
                                var coverCircle = newRoi as DorderixCoverCircleRoiParameter;
                                coverCircle.CenterPoint = new Point(pos.X + coverCircle.Radius, pos.Y + coverCircle.Radius);
                            }
                            if (newRoi is DorderixPolygonRoiParameter)
                            {
                                var polygon = newRoi as DorderixPolygonRoiParameter;
                                float minX = polygon.PolygonPoints.Min(p => p.x);
                                float minY = polygon.PolygonPoints.Min(p => p.y);
                                Vector move = pos - new Point(minX, minY);
                                foreach (var ppoint in polygon.PolygonPoints)
                                {
                                    ppoint.x += (float)move.X;
                                    ppoint.y += (float)move.Y;
                                }
                            }
                            RoiList.Add(newRoi);
                            e.Handled = true;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Offers a JPEG save dialog and writes ImageDataSource through SaveGrayImage; without
        /// image data nothing is written.
        /// </summary>
        public void SaveImage()
        {
            if (Source != null)
            {
                Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog();
                saveDialog.Filter = VM.Utility.ResourceHelper.FindResoure("图像文件") + "|*.jpeg;";
                if (saveDialog.ShowDialog() == true)
                {
                    ImageDataSource?.SaveGrayImage(saveDialog.FileName);
                }
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            IsShowAssistCross = true;
        }

        private void RadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            IsShowAssistCross = false;
        }

        private void EnlargeButton_Click(object sender, RoutedEventArgs e)
        {
            Enlarge();
        }

        private void ShrinkButton_Click(object sender, RoutedEventArgs e)
        {
            Shrink();
        }

        private void RestoreButton_Click(object sender, RoutedEventArgs e)
        {
            Init();
        }

        private void fullscreenButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Acts only when ScaleY has changed. It informs the host, rebuilds Source for the new zoom
        /// and rescales strokes. From the last two ScaleX values it then updates the zoom
        /// permissions: shrinking stays allowed above MinScale, and enlarging is blocked once one
        /// image pixel spans more than 200 screen pixels after a growth step.
        /// </summary>
        private void sfr_Changed(object sender, EventArgs e)
        {
            try
            {
                if (sImage.Source != null)
                {
                    if (lastysfr != sfr.ScaleY)
                    {
                        lastysfr = sfr.ScaleY;

                        if (this.OnScaleChange != null)
                        {
                            this.OnScaleChange(sender, viewScal);
                        }
                        // Keeps only the newest earlier value, so scales always holds exactly the
                        // previous and current ScaleX.
                        while (scales.Count > 1)
                        {
                            scales.RemoveAt(0);
                        }
                        scales.Add(sfr.ScaleX);
                        SetImageSource();
                        ResizeByScale();

                        if (scales.Count == 1)
                        {
                            return;
                        }
                        if (scales[0].Equals(scales[1]))
                        {
                            return;
                        }
                        EnableZoomIn = sfr.ScaleX > MinScale;
                        Point pt = sImage.TranslatePoint(new Point(0, 0), viewbox);
                        double actWidth = (viewbox.ActualWidth - pt.X * 2) * sfr.ScaleX;
                        double w = actWidth / ImageSourceWidth;
                        EnableZoomOut = !(w > 200 && scales[1] > scales[0]);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Keeps overlay strokes at a constant screen width after a zoom or resize. Plain shapes
        /// get 1/(ScaleX·viewScal); lines with a float Tag get their own thickness over the same
        /// factor; point-mark paths get 1.5 times that. Point arms are resized in place and the
        /// corner handles rebuilt. pointWidth is updated last because ChangeLinePoint computes the
        /// change from the old value.
        /// </summary>
        private void ResizeByScale()
        {
            foreach (FrameworkElement item in shapeList)
            {
                if (item is Shape)
                {
                    (item as Shape).StrokeThickness = 1 / (sfr.ScaleX * viewScal);
                }
            }
            foreach (FrameworkElement item in shapeListE)
            {
                if (item is Shape shape)
                {
                    if (shape is Line line && shape.Tag is float)
                    {
                        float l = 1;
                        l = (float)shape.Tag;
                        var t = sfr.ScaleX * viewScal;
                        shape.StrokeThickness = 1 * l / t;
                    }
                    else
                    {
                        shape.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
                    }
                }
            }
            double pointWidth1 = PointWidthBase / (sfr.ScaleX * viewScal);
            foreach (GeometryGroup gg0 in geometryGroup.Children)
            {
                ChangeLinePoint(pointWidth1, gg0);
            }
            foreach (GeometryGroup gg0 in greenGeometryGroup.Children)
            {
                ChangeLinePoint(pointWidth1, gg0);
            }
            foreach (GeometryGroup gg0 in yellowGeometryGroup.Children)
            {
                ChangeLinePoint(pointWidth1, gg0);
            }
            foreach (GeometryGroup gg0 in redGeometryGroup.Children)
            {
                ChangeLinePoint(pointWidth1, gg0);
            }
            foreach (Path item in pointPath)
            {
                item.StrokeThickness = 1 * rate / (sfr.ScaleX * viewScal);
            }
            foreach (Path item in pointPathE)
            {
                item.StrokeThickness = 1 * rate / (sfr.ScaleX * viewScal);
            }
            GreenPath.StrokeThickness = 1 * rate / (sfr.ScaleX * viewScal);
            RedPath.StrokeThickness = 1 * rate / (sfr.ScaleX * viewScal);
            YellowPath.StrokeThickness = 1 * rate / (sfr.ScaleX * viewScal);

            //重置cornerRects大小
            showCornerRects();

            pointWidth = pointWidth1;
        }

        /// <summary>
        /// Grows or shrinks a plus-shaped mark by the difference between the old and new
        /// half-length. Child 0's ends move vertically and child 1's horizontally, so going from 2
        /// to 3 moves each end out by 1.
        /// </summary>
        private void ChangeLinePoint(double newpointWidth, GeometryGroup gp)
        {
            if (gp.Children.Count > 1)
            {
                Point pt0 = (gp.Children[0] as System.Windows.Media.LineGeometry).StartPoint;
                (gp.Children[0] as System.Windows.Media.LineGeometry).StartPoint = new Point(pt0.X, pt0.Y - (-pointWidth + newpointWidth));
                pt0 = (gp.Children[0] as System.Windows.Media.LineGeometry).EndPoint;
                (gp.Children[0] as System.Windows.Media.LineGeometry).EndPoint = new Point(pt0.X, pt0.Y + (-pointWidth + newpointWidth));
                pt0 = (gp.Children[1] as System.Windows.Media.LineGeometry).StartPoint;
                (gp.Children[1] as System.Windows.Media.LineGeometry).StartPoint = new Point(pt0.X - (-pointWidth + newpointWidth), pt0.Y);
                pt0 = (gp.Children[1] as System.Windows.Media.LineGeometry).EndPoint;
                (gp.Children[1] as System.Windows.Media.LineGeometry).EndPoint = new Point(pt0.X + (-pointWidth + newpointWidth), pt0.Y);
            }
        }

        /// <summary>
        /// Recomputes viewScal and rescales the strokes; a zero width skips the rest.
        /// </summary>
        private void viewbox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Source == null)
                return;
            viewScal = viewbox.ActualWidth / sImage.Width;
            if (viewScal == 0)
            {
                return;
            }
            else
            {
                ResizeByScale();

            }
            if (this.OnScaleChange != null)
                this.OnScaleChange(sfr, viewScal);
            needFlashPoint = true;
        }

        private void SizePanel_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void SizePanel_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        public string ImageName
        {
            get { return _imageName; }
            set
            {
                _imageName = value;
                NotifyPropertyChanged("ImageName");
            }
        }
        public string _imageName;

        /// <summary>
        /// Detaches the weak collection handlers from RoiList, ShapeList and PointsData.
        /// </summary>
        public void Dispose()
        {
            if (RoiList != null)
            {
                CollectionChangedEventManager.RemoveHandler(RoiList, RoiList_CollectionChanged);
            }
            if (ShapeList != null)
            {
                CollectionChangedEventManager.RemoveHandler(ShapeList as INotifyCollectionChanged, ShapeList_CollectionChanged);
            }
            if (PointsData != null)
            {
                CollectionChangedEventManager.RemoveHandler(PointsData, PointsData_CollectionChanged);
            }
        }

        #region CornerRect~~~~~~~~~~~~~~~~~~~~~
        /// <summary>
        /// Raises the event again on each child so every shape sees the click wherever it landed,
        /// then takes keyboard focus.
        /// </summary>
        private void mView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            foreach (FrameworkElement item in mView.Children)
            {
                item.RaiseEvent(e);
            }
            Focusable = true;
            Keyboard.Focus(this);
        }
        private void mView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (FrameworkElement item in mView.Children)
            {
                item.RaiseEvent(e);
            }
        }
        private void mView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (FrameworkElement item in mView.Children)
            {
                item.RaiseEvent(e);
            }
        }

        /// <summary>
        /// Raised with the index of the edited segment, or with -1 after the whole path has been
        /// moved.
        /// </summary>
        public event DataChanged PathDataChanged;
        public event SelectedDataChanged PathDataSelectedChanged;
        #endregion

        private void Path_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Leaving the path restores the normal green on both the edit path and its display copy.
        /// </summary>
        private void Path_MouseLeave(object sender, MouseEventArgs e)
        {

            SegmentPathes.Stroke = Brushes.Green;
            SegmentPathes1.Stroke = Brushes.Green;
        }

        /// <summary>
        /// Highlights the whole path in yellow when the cursor is on it but not on a handle.
        /// </summary>
        private void Path_MouseMove(object sender, MouseEventArgs e)
        {
            var p = e.GetPosition(canvasBg);
            if (!changeCornerRectsColor(p))
            {
                SegmentPathes.Stroke = Brushes.Yellow;
                SegmentPathes1.Stroke = Brushes.Yellow;
            }
        }
        /// <summary>
        /// Marks the press as a press on the path. If a handle was hit, the event is marked
        /// handled.
        /// </summary>
        private void Path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isSelectPath = true;
            selectSegmentCornerByPos(e);
            if (_selectedCornerSegment != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Finds the handle nearest the press, in SegmentPathes coordinates. On a hit, that segment
        /// becomes both the dragged and the selected segment, the handles are recoloured, and
        /// PathDataSelectedChanged receives its index, which is −1 for the figure's start point.
        /// </summary>
        private void selectSegmentCornerByPos(MouseButtonEventArgs e)
        {

            Point pos = e.GetPosition(SegmentPathes);
            _selectedCornerSegment = getSegmentByCorner(pos, ref _cornerType);
            if (_selectedCornerSegment != null)
            {
                _selectedSegment = _selectedCornerSegment;
                Point p = e.GetPosition(canvasBg);
                changeCornerRectsColor(p);
                if (PathDataSelectedChanged != null)
                {
                    int nPathIndex = getPathIndex(_selectedSegment as PathSegment);
                    PathDataSelectedChanged(nPathIndex);
                }
            }
        }
        /// <summary>
        /// The handle lookup runs first because changeCornerRectsColor sets isSelectPath on a hit;
        /// only presses away from the path start a pan.
        /// </summary>
        private void Canvas_LButtonDown(object sender, MouseButtonEventArgs e)
        {
            selectSegmentCornerByPos(e);
            if (!isSelectPath)
            {
                mouseLBDown(sender, e);
            }
        }

        /// <summary>
        /// Ends a handle drag. The release is forwarded as a pan release only if the press did not
        /// start on the path.
        /// </summary>
        private void Canvas_LButtonUp(object sender, MouseButtonEventArgs e)
        {
            _selectedCornerSegment = null;
            if (!isSelectPath)
            {
                mouseLBUp(sender, e);
            }
            isSelectPath = false;
        }

        private void Path_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _selectedCornerSegment = null;
            isSelectPath = false;
        }


        /// <summary>
        /// Writes one point of the segment's point set; indexes outside the set are ignored.
        /// </summary>
        private void updateSegmentData(object segmentObj, Point pos, int nPosIndex)
        {
            SegmentShape shapeSeg = getSegmentData(segmentObj);
            if (shapeSeg == null)
                return;
            if (nPosIndex >= 0 && nPosIndex < shapeSeg.PointSet.Count)
                shapeSeg.PointSet[nPosIndex] = pos;
        }

        /// <summary>
        /// Copies the geometry of a freshly computed segment into the existing one instead of
        /// replacing it, so the object used by _segmentShapeList and IndexOf stays the same. A null
        /// new segment (collinear points) leaves the old one unchanged.
        /// </summary>
        private void updateSegment(PathSegment newSegment, PathSegment oldSegment)
        {
            if (newSegment == null || oldSegment == null)
                return;

            List<Point> ptList = new List<Point>();

            PathGeometry pgGeometry = SegmentPathes.Data as PathGeometry;
            PathFigure pgFigure = pgGeometry.Figures[0];
            int index = pgFigure.Segments.IndexOf(oldSegment);
            if (index != -1)
            {
                if (pgFigure.Segments[index] is LineSegment)
                {
                    LineSegment lineSegment = pgFigure.Segments[index] as LineSegment;
                    LineSegment newLineSegment = newSegment as LineSegment;
                    lineSegment.Point = newLineSegment.Point;
                }
                else if (pgFigure.Segments[index] is ArcSegment)
                {
                    ArcSegment circleSegment = pgFigure.Segments[index] as ArcSegment;
                    ArcSegment newCircleSegment = newSegment as ArcSegment;
                    circleSegment.Point = newCircleSegment.Point;
                    circleSegment.Size = newCircleSegment.Size;
                    circleSegment.IsLargeArc = newCircleSegment.IsLargeArc;
                    circleSegment.SweepDirection = newCircleSegment.SweepDirection;
                }
            }
        }

        /// <summary>
        /// Returns -1 for anything that is not a segment of figure 0, including the PathFigure
        /// itself.
        /// </summary>
        private int getPathIndex(PathSegment pathSegment)
        {
            PathGeometry pgGeometry = SegmentPathes.Data as PathGeometry;
            PathFigure pgFigure = pgGeometry.Figures[0];
            return pgFigure.Segments.IndexOf(pathSegment);
        }
        /// <summary>
        /// While a handle is held, a line end moves to the cursor. An arc's middle or end point
        /// updates its point set and the arc is recomputed through its three points, and the figure
        /// start moves StartPoint. Then the next segment's start is kept in step.
        /// </summary>
        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (_selectedCornerSegment != null)
            {

                double fLeft = Convert.ToDouble(SegmentPathes.GetValue(Canvas.LeftProperty));
                double fTop = Convert.ToDouble(SegmentPathes.GetValue(Canvas.TopProperty));
                Point pos = e.GetPosition(SegmentPathes);
                Point p = e.GetPosition(canvasBg);

                if (_selectedCornerSegment is LineSegment)
                {
                    LineSegment lineSegment = _selectedCornerSegment as LineSegment;
                    lineSegment.Point = pos;
                    updateSegmentData(lineSegment, pos, 1);
                }
                else if (_selectedCornerSegment is ArcSegment)
                {
                    ArcSegment circleSegment = _selectedCornerSegment as ArcSegment;
                    if (_cornerType == CornerType.CircleMiddlePoint)
                    {
                        updateSegmentData(circleSegment, pos, 1);
                    }
                    else
                    {
                        circleSegment.Point = pos;
                        updateSegmentData(circleSegment, pos, 2);
                    }
                    SegmentShape shapeSeg = getSegmentData(circleSegment);
                    if (shapeSeg != null)
                    {
                        ArcSegment newSegment = getArcSegmentByPoints(shapeSeg.PointSet[0], shapeSeg.PointSet[1], shapeSeg.PointSet[2]);
                        updateSegment(newSegment, circleSegment);
                    }
                }
                else if (_selectedCornerSegment is PathFigure)
                {
                    PathFigure startFigure = _selectedCornerSegment as PathFigure;
                    startFigure.StartPoint = pos;
                    if (startFigure.Segments.Count > 0)
                    {
                        updateSegmentData(startFigure.Segments[0], pos, 0);
                    }
                }

                PathGeometry pgGeometry = SegmentPathes.Data as PathGeometry;
                PathFigure pgFigure = pgGeometry.Figures[0];
                // When the figure start is being dragged, IndexOf receives null and returns -1, so
                // segment 0 is the next segment updated.
                int index = pgFigure.Segments.IndexOf(_selectedCornerSegment as PathSegment);
                if (index + 1 < pgFigure.Segments.Count && _cornerType == CornerType.Corner)
                {
                    //下一个segment的起始点发生改变
                    ArcSegment nextSegment = pgFigure.Segments[index + 1] as ArcSegment;
                    if (nextSegment != null)
                    {
                        updateSegmentData(nextSegment, pos, 0);
                        //update old segment
                        SegmentShape shapeSeg = getSegmentData(nextSegment);
                        if (shapeSeg != null)
                        {
                            ArcSegment newSegment = getArcSegmentByPoints(shapeSeg.PointSet[0], shapeSeg.PointSet[1], shapeSeg.PointSet[2]);
                            updateSegment(newSegment, nextSegment);
                        }
                    }
                }

                //update corresponding shape
                if (index + 1 < _segmentShapeList.Count)
                {
                    // The next shape's start follows this segment's end; for the figure start,
                    // getSegmentEndPoint(-1) returns StartPoint.
                    _segmentShapeList[index + 1].PointSet[0] = getSegmentEndPoint(index);
                }
                if (PathDataChanged != null)
                {
                    int nPathIndex = getPathIndex(_selectedCornerSegment as PathSegment);
                    PathDataChanged(nPathIndex);
                }
                DrawLine();
                showCornerRects();
            }

            var p1 = e.GetPosition(canvasBg);
            changeCornerRectsColor(p1);
        }

        /// <summary>
        /// A whole-path move reports index -1 and refreshes the handles and the display copy.
        /// </summary>
        private void Path_DragMove(object sender, MouseEventArgs e)
        {
            showCornerRects();
            if (PathDataChanged != null)
            {
                PathDataChanged(-1);
            }
            DrawLine();
        }

        /// <summary>
        /// SegmentPathes holds the full geometry used for editing. SegmentPathes1 is a copy at the
        /// same place in which each segment's IsStroked follows IsDisplay, so hidden segments can
        /// still be edited but are not drawn there. _segmentShapeList needs one entry per segment,
        /// in the same order.
        /// </summary>
        private void DrawLine()
        {
            SegmentPathes1.SetValue(Canvas.TopProperty, SegmentPathes.GetValue(Canvas.TopProperty));
            SegmentPathes1.SetValue(Canvas.LeftProperty, SegmentPathes.GetValue(Canvas.LeftProperty));
            SegmentPathes1.Data = ((PathGeometry)SegmentPathes.Data).CloneCurrentValue();
            SegmentPathes1.StrokeThickness = SegmentPathes.StrokeThickness;
            var pg = (PathGeometry)SegmentPathes.Data;
            var pg1 = (PathGeometry)SegmentPathes1.Data;
            for (int i = 0; i < pg.Figures[0].Segments.Count; i++)
            {
                pg1.Figures[0].Segments[i].IsStroked = _segmentShapeList[i].IsDisplay;
            } 
        }
        /// <summary>
        /// Returns the start point followed by every non-start point of each segment, which is
        /// every handle position in order.
        /// </summary>
        private List<Point> getCornerPosList()
        {
            List<Point> lstPoint = new List<Point>();
            PathGeometry pgGeometry = SegmentPathes.Data as PathGeometry;
            PathFigure pgFigure = pgGeometry.Figures[0];
            lstPoint.Add(pgFigure.StartPoint);
            foreach (PathSegment ps in pgFigure.Segments)
            {
                SegmentShape shapeSeg = getSegmentData(ps);
                if (shapeSeg != null)
                {
                    for (int i = 0; i < shapeSeg.PointSet.Count; i++)
                    {
                        if (i == 0)
                            continue;
                        lstPoint.Add(shapeSeg.PointSet[i]);
                    }
                }
            }
            return lstPoint;
        }

        /// <summary>
        /// Looks up the entry whose SegmentObj is this very object, or returns null.
        /// </summary>
        private SegmentShape getSegmentData(object segmentObj)
        {
            if (_segmentShapeList == null)
                return null;
            return _segmentShapeList.FirstOrDefault(t => t.SegmentObj == segmentObj);
        }

        /// <summary>
        /// The rectangles are collected first because removing from Children while iterating over
        /// it would throw.
        /// </summary>
        private void clearCornerRects()
        {
            List<Rectangle> lstRect = new List<Rectangle>();
            foreach (object o in canvasBg.Children)
            {
                if (o is Rectangle)
                {
                    lstRect.Add(o as Rectangle);
                }
            }
            foreach (Rectangle r in lstRect)
            {
                canvasBg.Children.Remove(r);
            }
        }

        /// <summary>
        /// Creates a handle square centred on pt, converted from path-relative to canvas
        /// coordinates.
        /// </summary>
        private Rectangle addRectangle(Point pt)
        {
            double fLeft = Convert.ToDouble(SegmentPathes.GetValue(Canvas.LeftProperty));
            double fTop = Convert.ToDouble(SegmentPathes.GetValue(Canvas.TopProperty));
            Rectangle r = new Rectangle();
            r.Width = _nCornerRectSize;
            r.Height = _nCornerRectSize;
            r.Stroke = Brushes.Red;
            r.SetValue(Canvas.LeftProperty, fLeft + pt.X - _nCornerRectSize / 2);
            r.SetValue(Canvas.TopProperty, fTop + pt.Y - _nCornerRectSize / 2);

            canvasBg.Children.Add(r);
            return r;
        }

        /// <summary>
        /// Rebuilds the handle squares: one for the start point, then one for each non-start point.
        /// A segment's index-0 handle is the previous segment's last one, added to both
        /// RectangleLists, so selecting either segment highlights the shared corner. With exactly
        /// one segment no handles are shown.
        /// </summary>
        private void showCornerRects()
        {
            clearCornerRects();
            PathGeometry pgGeometry = SegmentPathes.Data as PathGeometry;
            PathFigure pgFigure = pgGeometry.Figures[0];
            if (pgFigure.Segments.Count == 1)
                return;

            double fLeft = Convert.ToDouble(SegmentPathes.GetValue(Canvas.LeftProperty));
            double fTop = Convert.ToDouble(SegmentPathes.GetValue(Canvas.TopProperty));
            bool isStart = true;
            SegmentShape shapeTemp = null;
            foreach (PathSegment ps in pgFigure.Segments)
            {
                SegmentShape shapeSeg = getSegmentData(ps);
                if (isStart)
                {
                    isStart = false;
                    Rectangle r = addRectangle(pgFigure.StartPoint);
                    shapeSeg.RectangleList.Add(r);
                }
                if (shapeSeg != null)
                {
                    for (int i = 0; i < shapeSeg.PointSet.Count; i++)
                    {
                        if (i == 0)
                        {
                            if (shapeTemp != null && shapeTemp.RectangleList.Count >= 1)
                            {
                                shapeSeg.RectangleList.Add(shapeTemp.RectangleList[shapeTemp.RectangleList.Count - 1]);
                            }
                            continue;
                        }

                        Rectangle r = addRectangle(shapeSeg.PointSet[i]);
                        shapeSeg.RectangleList.Add(r);
                    }
                    shapeTemp = shapeSeg;
                }
            }
        }

        /// <summary>
        /// Edges are inclusive on all four sides.
        /// </summary>
        private bool isPointInRect(Rect rect, Point pos)
        {
            return pos.X >= rect.X && pos.X <= rect.X + rect.Width && pos.Y >= rect.Y && pos.Y <= rect.Y + rect.Height;
        }

        private bool isRectSelected(Rectangle rect)
        {
            if (_selectedSegment == null)
                return false;
            SegmentShape shapeSeg = getSegmentData(_selectedSegment);
            if (shapeSeg == null)
                return false;
            bool bIsSel = false;
            foreach (Rectangle r in shapeSeg.RectangleList)
            {
                if (r == rect)
                {
                    bIsSel = true;
                    break;
                }
            }
            return bIsSel;
        }

        /// <summary>
        /// Among the squares that contain the cursor, the one with the nearest centre gets the
        /// hover colour, and an earlier candidate goes back to normal. Otherwise the squares of the
        /// selected segment turn blue and the rest red. A hit sets isSelectPath and returns true.
        /// </summary>
        private bool changeCornerRectsColor(Point cursorPoint)
        {
            bool bFind = false;
            Rectangle rectTemp = null;
            double minLen = 10000;
            foreach (object o in canvasBg.Children)//先从cornerrects查找
            {
                if (o is Rectangle)
                {
                    Rectangle rect = o as Rectangle;
                    double x = Convert.ToDouble(rect.GetValue(Canvas.LeftProperty));
                    double y = Convert.ToDouble(rect.GetValue(Canvas.TopProperty));
                    Rect r = new Rect(x, y, rect.Width, rect.Height);
                    Point pCore = new Point(x + rect.Width / 2, y + rect.Height / 2);
                    double len = distanceBetweenPoints(cursorPoint, pCore);
                    if (isPointInRect(r, cursorPoint) && len < minLen)
                    {
                        minLen = len;
                        if (rectTemp != null)
                            rectTemp.Stroke = NormalColor_CornerRect;
                        rectTemp = rect;
                        rect.Stroke = MouseOverColor_CornerRect;
                        bFind = true;
                        isSelectPath = true;
                    }
                    else if (isRectSelected(o as Rectangle))
                    {
                        rect.Stroke = SelectedColor_CornerRect;
                    }
                    else
                    {
                        rect.Stroke = NormalColor_CornerRect;
                    }
                }
            }
            return bFind;
        }

        /// <summary>
        /// Squared distance; callers compare it against squared thresholds.
        /// </summary>
        private double distanceBetweenPoints(Point pos1, Point pos2)
        {
            double len = 0;
            len = Math.Pow(pos1.X - pos2.X, 2) + Math.Pow(pos1.Y - pos2.Y, 2);
            return len;
        }

        /// <summary>
        /// Picks the nearest handle within a squared distance of (size/2)² + 10, which is 35 (about
        /// 5.9 pixels) for 10-pixel squares. The figure start and line ends count as Corner, an
        /// arc's middle point as CircleMiddlePoint, and an arc's end as Corner. Returns the segment
        /// object, the PathFigure for the start point, or null.
        /// </summary>
        private object getSegmentByCorner(Point pos, ref CornerType cornerType)
        {
            object target = null;
            PathGeometry pgGeometry = SegmentPathes.Data as PathGeometry;

            double fLen = 10000;
            foreach (PathFigure pf in pgGeometry.Figures)
            {
                double len = distanceBetweenPoints(pf.StartPoint, pos);
                if (len < (_nCornerRectSize / 2) * (_nCornerRectSize / 2) + 10 && len < fLen)
                {
                    fLen = len;
                    target = pf;
                    cornerType = CornerType.Corner;
                }

                foreach (SegmentShape s in _segmentShapeList)
                {
                    if (s is LineSegmentData)
                    {
                        double len2 = distanceBetweenPoints(s.PointSet[1], pos);
                        if (len2 < (_nCornerRectSize / 2) * (_nCornerRectSize / 2) + 10 && len2 < fLen)
                        {
                            fLen = len2;
                            target = s.SegmentObj;
                            cornerType = CornerType.Corner;
                        }

                    }
                    else if (s is CircleSegmentData)
                    {
                        double len2 = distanceBetweenPoints(s.PointSet[1], pos);
                        if (len2 < (_nCornerRectSize / 2) * (_nCornerRectSize / 2) + 10 && len2 < fLen)
                        {
                            fLen = len2;
                            target = s.SegmentObj;
                            cornerType = CornerType.CircleMiddlePoint;
                        }
                        len2 = distanceBetweenPoints(s.PointSet[2], pos);
                        if (len2 < (_nCornerRectSize / 2) * (_nCornerRectSize / 2) + 10 && len2 < fLen)
                        {
                            fLen = len2;
                            target = s.SegmentObj;
                            cornerType = CornerType.Corner;
                        }

                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Finds the circle through three points. Subtracting the circle equations pairwise gives
        /// Ax + By = F and Cx + Dy = E, which are solved by Cramer's rule. For (0,0), (1,1), (2,0)
        /// this gives centre (1,0) and radius 1.
        /// </summary>
        private double caculateCircleRadius(Point px1, Point px2, Point px3, ref Point centerPoint)
        {
            double x1 = px1.X, y1 = px1.Y;
            double x2 = px2.X, y2 = px2.Y;
            double x3 = px3.X, y3 = px3.Y;
            double C, D, E, F, A, B;
            A = 2 * (x2 - x1);
            B = 2 * (y2 - y1);
            F = x2 * x2 - x1 * x1 + y2 * y2 - y1 * y1;
            C = 2 * (x3 - x2);
            D = 2 * (y3 - y2);
            E = x3 * x3 - x2 * x2 + y3 * y3 - y2 * y2;
            double px = (F * D - E * B) / (A * D - C * B);
            double py = (C * F - E * A) / (C * B - D * A);
            double fRadius = Math.Sqrt((px - x1) * (px - x1) + (py - y1) * (py - y1));
            centerPoint.X = px;
            centerPoint.Y = py;
            return fRadius;
        }

        /// <summary>
        /// Returns the figure's start point while there are no segments, and (-1, -1) if the last
        /// segment is neither a line nor an arc.
        /// </summary>
        private Point getLastSegmentPoint()
        {
            PathGeometry pgGeometry = SegmentPathes.Data as PathGeometry;
            PathFigure pf = pgGeometry.Figures[0];
            Point lastPt = new Point(-1, -1);
            if (pf.Segments.Count == 0)
            {
                lastPt = pf.StartPoint;
            }
            else
            {
                PathSegment ps = pf.Segments.Last();
                if (ps is LineSegment)
                {
                    LineSegment lineSegment = ps as LineSegment;
                    lastPt = lineSegment.Point;
                }
                else if (ps is ArcSegment)
                {
                    ArcSegment circleSegment = ps as ArcSegment;
                    lastPt = circleSegment.Point;
                }
            }
            return lastPt;
        }
        /// <summary>
        /// Index -1 returns the figure's start point; any other index outside the segment list
        /// returns (-1, -1).
        /// </summary>
        private Point getSegmentEndPoint(int nIndex)
        {
            PathGeometry pgGeometry = SegmentPathes.Data as PathGeometry;
            PathFigure pgFigure = pgGeometry.Figures[0];
            Point endPt = new Point(-1, -1);
            if (nIndex == -1)
                endPt = pgFigure.StartPoint;
            if (nIndex < 0 || nIndex >= pgFigure.Segments.Count)
                return endPt;
            PathSegment ps = pgFigure.Segments[nIndex];
            if (ps is LineSegment)
            {
                LineSegment lineSegment = ps as LineSegment;
                endPt = lineSegment.Point;
            }
            else if (ps is ArcSegment)
            {
                ArcSegment circleSegment = ps as ArcSegment;
                endPt = circleSegment.Point;
            }
            return endPt;
        }
        /// <summary>
        /// Sign of the cross product of pt1→pt2 and pt1→pt3, where a negative value counts as
        /// clockwise. For (0,0), (1,1), (2,0) it is −2.
        /// </summary>
        private bool isClockwise(Point pt1, Point pt2, Point pt3)
        {
            double px1 = pt1.X, py1 = pt1.Y;
            double px2 = pt2.X, py2 = pt2.Y;
            double px3 = pt3.X, py3 = pt3.Y;

            double result = (px2 - px1) * (py3 - py1) - (py2 - py1) * (px3 - px1);
            return result < 0;
        }

        /// <summary>
        /// The cross product of centre→start and centre→end, read against sweepDir, decides whether
        /// the arc from start to end goes the long way round.
        /// </summary>
        private bool isLargeArc(Point circleCenter, Point startPoint, Point endPoint, SweepDirection sweepDir)
        {
            double px1 = startPoint.X, py1 = startPoint.Y;
            double px3 = circleCenter.X, py3 = circleCenter.Y;
            double px2 = endPoint.X, py2 = endPoint.Y;

            double result = (px1 - px3) * (py2 - py3) - (py1 - py3) * (px2 - px3);
            return sweepDir == SweepDirection.Clockwise ? result < 0 : result >= 0;
        }

        /// <summary>
        /// Exact zero test, so points that are only nearly collinear still produce an arc.
        /// </summary>
        private bool isLine(Point pt1, Point pt2, Point pt3)
        {
            double px1 = pt1.X, py1 = pt1.Y;
            double px2 = pt2.X, py2 = pt2.Y;
            double px3 = pt3.X, py3 = pt3.Y;

            double result = (px2 - px1) * (py3 - py1) - (py2 - py1) * (px3 - px1);
            return result == 0;
        }

        /// <summary>
        /// For (0,0), (1,1), (2,0): the centre is (1,0) and the radius 1. isClockwise is true, so
        /// the sweep is Counterclockwise, and a cross product of 0 with that sweep marks the arc as
        /// large. Collinear points return null, which callers treat as "no arc".
        /// </summary>
        private ArcSegment getArcSegmentByPoints(Point pt1, Point pt2, Point pt3)
        {
            if (isLine(pt1, pt2, pt3))
                return null;

            Point centerPoint = new Point();
            double fRadius = caculateCircleRadius(pt1, pt2, pt3, ref centerPoint);
            SweepDirection sweepDir = isClockwise(pt1, pt2, pt3) ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
            bool IsLargeArc = isLargeArc(centerPoint, pt1, pt3, sweepDir);
            ArcSegment circleSegment = new ArcSegment(pt3, new Size(fRadius, fRadius), 0, IsLargeArc, sweepDir, true);

            return circleSegment;

        }

        /// <summary>
        /// Exact match on non-start points. When several segments match, the last one in the list
        /// wins, because only the inner loop breaks.
        /// </summary>
        private SegmentShape getSegmentDataByPoint(Point pt)
        {
            SegmentShape findShape = null;
            foreach (SegmentShape shapeSeg in _segmentShapeList)
            {
                for (int i = 0; i < shapeSeg.PointSet.Count; i++)
                {
                    if (i == 0)
                        continue;
                    Point p = shapeSeg.PointSet[i];
                    if (p.X == pt.X && p.Y == pt.Y)
                    {
                        findShape = shapeSeg;
                        break;
                    }
                }
            }

            return findShape;
        }

        /// <summary>
        /// Canvas to path-relative coordinates, and the reverse below, using SegmentPathes'
        /// Canvas.Left/Top.
        /// </summary>
        private Point transReferToSegmentPath(Point pt)
        {
            return new Point
            {
                X = pt.X - Convert.ToDouble(SegmentPathes.GetValue(Canvas.LeftProperty)),
                Y = pt.Y - Convert.ToDouble(SegmentPathes.GetValue(Canvas.TopProperty)),
            };
        }

        private Point transReferToCanvas(Point pt)
        {
            return new Point
            {
                X = pt.X + Convert.ToDouble(SegmentPathes.GetValue(Canvas.LeftProperty)),
                Y = pt.Y + Convert.ToDouble(SegmentPathes.GetValue(Canvas.TopProperty)),
            };
        }
        #region ArcSegment
        /// <summary>
        /// pt1 and pt2 are image pixels, scaled by Radio and then made path-relative. The arc runs
        /// from the current last point through pt1 to pt2. Collinear points add nothing, but the
        /// handles and the display copy are still refreshed.
        /// </summary>
        public void AddArcPoint(Point pt1, Point pt2, bool IsStroked = true)
        {
            pt1.X = pt1.X * Radio;
            pt1.Y = pt1.Y * Radio;
            pt2.X = pt2.X * Radio;
            pt2.Y = pt2.Y * Radio;
            Point realpt1 = transReferToSegmentPath(pt1);
            Point realpt2 = transReferToSegmentPath(pt2);
            PathGeometry pgGeometry = SegmentPathes.Data as PathGeometry;
            PathFigure pgFigure = pgGeometry.Figures[0];
            Point lastPt = getLastSegmentPoint();
            Point newPt1 = realpt1;
            Point newPt2 = realpt2;
            ArcSegment circleSegment = getArcSegmentByPoints(lastPt, newPt1, newPt2);
            if (circleSegment != null)
            {
                pgFigure.Segments.Add(circleSegment);
                List<Point> ptList = new List<Point>();
                ptList.Add(lastPt);
                ptList.Add(newPt1);
                ptList.Add(newPt2);
                CircleSegmentData shapeSeg = new CircleSegmentData(ptList);
                shapeSeg.SetSegmentObj(circleSegment);
                shapeSeg.IsDisplay = IsStroked;
                _segmentShapeList.Add(shapeSeg);
            }
            showCornerRects();
            DrawLine();
        }
        #endregion
        #region LineSegment
        /// <summary>
        /// Converts an image pixel to canvas and then to path-relative coordinates. The segment
        /// itself is always stroked; IsStroked only sets IsDisplay, which DrawLine applies to the
        /// display copy.
        /// </summary>
        public void AddLinePoint(Point pt, bool IsStroked = true)
        {
            pt.X = pt.X * Radio;
            pt.Y = pt.Y * Radio;
            Point realpt = transReferToSegmentPath(pt);
            PathGeometry pgGeometry = SegmentPathes.Data as PathGeometry;
            PathFigure pgFigure = pgGeometry.Figures[0];
            LineSegment segment = new LineSegment(realpt, isStroked: true);
            Point lastPt = getLastSegmentPoint();
            pgFigure.Segments.Add(segment);
            List<Point> ptList1 = new List<Point>();
            ptList1.Add(lastPt);
            ptList1.Add(segment.Point);
            LineSegmentData shapeSeg1 = new LineSegmentData(ptList1);
            shapeSeg1.SetSegmentObj(segment);
            shapeSeg1.IsDisplay = IsStroked;
            _segmentShapeList.Add(shapeSeg1);
            showCornerRects();
            DrawLine();
        }
        #endregion
        #region FirstSegment
        /// <summary>
        /// Moves the figure's start point, given in image pixels, and keeps the first segment's
        /// PointSet[0] in step.
        /// </summary>
        public void SetBasePoint(Point pt)
        {
            pt.X = pt.X * Radio;
            pt.Y = pt.Y * Radio;
            Point realpt = transReferToSegmentPath(pt);
            PathGeometry pgGeometry = SegmentPathes.Data as PathGeometry;
            PathFigure pgFigure = pgGeometry.Figures[0];
            pgFigure.StartPoint = realpt;
            if (_segmentShapeList.Count > 0)
            {
                _segmentShapeList[0].PointSet[0] = realpt;
            }
            showCornerRects();
        }
        #endregion

        /// <summary>
        /// Thickness in image pixels, scaled to canvas units.
        /// </summary>
        public void SetPathThickness(float Thickness)
        {
            SegmentPathes.StrokeThickness = Thickness * Radio;
        }

        /// <summary>
        /// Empties the geometry and its shape list together so the two stay in step, and moves the
        /// path back to the canvas origin.
        /// </summary>
        public void ClearAll()
        {
            PathGeometry pgGeometry = SegmentPathes.Data as PathGeometry;
            PathFigure pf = pgGeometry.Figures[0];
            pf.Segments.Clear();
            _segmentShapeList.Clear();
            SegmentPathes.SetValue(Canvas.LeftProperty, 0.0);
            SegmentPathes.SetValue(Canvas.TopProperty, 0.0);
            clearCornerRects();
        }

        /// <summary>
        /// pt is in canvas coordinates, not image pixels. The matching segment is removed, and the
        /// next one starts where the previous one ended: deleting B from A, B, C sets C's start to
        /// A's end, and C is recomputed if it is an arc.
        /// </summary>
        public void DeletePoint(Point pt)
        {
            Point realpt = transReferToSegmentPath(pt);
            SegmentShape findShape = getSegmentDataByPoint(realpt);
            if (findShape == null)
                return;
            object segObj = findShape.SegmentObj;
            int nUpdatePathIndex = _segmentShapeList.IndexOf(findShape);
            if (nUpdatePathIndex + 1 < _segmentShapeList.Count)
            {
                _segmentShapeList[nUpdatePathIndex + 1].PointSet[0] = getSegmentEndPoint(nUpdatePathIndex - 1);
                if (_segmentShapeList[nUpdatePathIndex + 1].ShapeType == ShapeType.Circle)
                {
                    ArcSegment oldArcSegment = _segmentShapeList[nUpdatePathIndex + 1].SegmentObj as ArcSegment;
                    List<Point> ptList = _segmentShapeList[nUpdatePathIndex + 1].PointSet;
                    ArcSegment nextArcSegment = getArcSegmentByPoints(ptList[0], ptList[1], ptList[2]);
                    updateSegment(nextArcSegment, oldArcSegment);
                }
            }
            _segmentShapeList.Remove(findShape);
            PathGeometry pgGeometry = SegmentPathes.Data as PathGeometry;
            PathFigure pf = pgGeometry.Figures[0];
            pf.Segments.Remove(segObj as PathSegment);
            showCornerRects();

        }

        /// <summary>
        /// pt is in canvas coordinates. A hit only changes the selection and the colours; nothing
        /// is moved.
        /// </summary>
        public void SelectPoint(Point pt)
        {
            Point realpt = transReferToSegmentPath(pt);
            CornerType cornerType = CornerType.Corner;
            object finduObj = getSegmentByCorner(realpt, ref cornerType);
            if (finduObj != null)
            {
                _selectedSegment = finduObj;
                changeCornerRectsColor(pt);
            }
        }

        /// <summary>
        /// (-1, -1) lies outside every handle, so only the selected colouring is applied.
        /// </summary>
        public void SelectPointByIndex(int nIndex)
        {
            PathGeometry pgGeometry = SegmentPathes.Data as PathGeometry;
            PathFigure pgFigure = pgGeometry.Figures[0];
            if (nIndex >= 0 && nIndex < pgFigure.Segments.Count)
            {
                PathSegment segment = pgFigure.Segments[nIndex];
                if (segment != null)
                {
                    _selectedSegment = segment;
                    changeCornerRectsColor(new Point(-1, -1));
                }
            }
        }

        /// <summary>
        /// Returns copies in image pixels: path-relative to canvas (add Canvas.Left/Top), then
        /// divided by Radio. With Left 10, Top 0 and Radio 0.25, the point (15, 5) becomes (100,
        /// 20).
        /// </summary>
        public List<SegmentShape> GetSegmentData()
        {
            List<SegmentShape> lstSegmentShape = new List<SegmentShape>();
            foreach (SegmentShape shapeSeg in _segmentShapeList)
            {
                SegmentShape newShape = new SegmentShape(shapeSeg);
                for (int i = 0; i < newShape.PointSet.Count; i++)
                {
                    newShape.PointSet[i] = transReferToCanvas(newShape.PointSet[i]);
                    Point pt = new Point(newShape.PointSet[i].X / Radio, newShape.PointSet[i].Y / Radio);
                    newShape.PointSet[i] = pt;
                }
                lstSegmentShape.Add(newShape);
            }
            return lstSegmentShape;
        }
    }
}
