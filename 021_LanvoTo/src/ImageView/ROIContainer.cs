/*
 * Mirrors a bound collection of ROI parameter objects as interactive shape controls on a WPF
 * Canvas, and forwards mouse input to the owning DorderixImageView while a new ROI is being drawn.
 * Assigning RoiList rebuilds every visual and subscribes to the new collection through the weak
 * CollectionChangedEventManager. After that, collection edits add, remove or replace visuals one
 * by one. The private Hashtable roiList maps each parameter object to the control made for it, and
 * it is the only record of what this container has drawn. DrawRoi picks a control class by the
 * parameter's runtime type, binds it to the parameter's properties and wires its events to the
 * parent view. PrepareRawRoi and UnPrepareRawRoi switch drawing mode on and off, and the mouse
 * handlers act only while PrepareRoiType is not Default.
 */
using Apps.Interface;
using LanvoTo.Controls;
using Apps.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

#pragma warning disable CA1416
#nullable enable

namespace LanvoTo.ImageView
{
    /// <summary>
    /// ROI容器类（对应单个源图像画面）
    /// </summary>
    public class ROIContainer : Canvas, INotifyPropertyChanged, IRoiOwner
    {
        /// <summary>
        /// Within this class only the ROITypeUI setter raises this event, through
        /// NotifyPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Callback used by DoGetExtendROIParam; while it is unset, that method returns null.
        /// </summary>
        public DorderixImageView.GetExtendROIParam? OnGetExtendROIParam { get; set; }
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private DorderixImageView? _parentView;
        private DorderixImageView ParentView
        {
            get
            {
                // Returns null until the container sits under a DorderixImageView. Once found, the
                // view is cached and never looked up again, even if the container is moved.
                if (_parentView == null)
                {
                    _parentView = this.GetParentObject<DorderixImageView>();
                }
                return _parentView;
            }
        }
        /// <summary>
        /// Created on first read of the SelectionService property, with this container passed to
        /// its constructor.
        /// </summary>
        private SelectionService? selectionService;
        /// <summary>
        /// One-shot flag set by the two-argument PrepareRawRoi. The next parameter that DrawRoi
        /// tracks for the first time clears it and calls UnPrepareRawRoi, so drawing mode ends
        /// after a single shape.
        /// </summary>
        public bool IsDrawOne = false;
        public bool IsSelectMulRoiEnable { get; set; } = false;
        /// <summary>
        /// Keys are the parameter objects from RoiList and values are the FrameworkElement drawn
        /// for each. Lookups use the key's Equals/GetHashCode, which is reference identity unless
        /// the parameter type overrides them. It is separate from the RoiList property despite the
        /// similar name.
        /// </summary>
        private Hashtable roiList = new Hashtable();
        #region rois集合属性
        /// <summary>
        /// Assigning a new collection (or null) runs OnRoiListChanged, which throws away all
        /// existing visuals. Edits made inside the same collection are handled one by one in
        /// RoiList_CollectionChanged instead.
        /// </summary>
        public ObservableCollection<Object> RoiList
        {
            get { return (ObservableCollection<object>)GetValue(RoiListProperty); }
            set { SetValue(RoiListProperty, value); }
        }
        // Using a DependencyProperty as the backing store for RoiList.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty RoiListProperty =
            DependencyProperty.Register("RoiList", typeof(ObservableCollection<Object>),
                typeof(ROIContainer), new PropertyMetadata(null, OnRoiListChanged));
        /// <summary>
        /// The order matters. The old collection is unhooked first so its later edits no longer
        /// reach this container. Every tracked visual is then removed and disposed, the map is
        /// cleared, the new collection is drawn, and only then is the handler attached. For a null
        /// new value, DrawRoi and RoiListRegister both return at once and the canvas is left empty.
        /// </summary>
        private static void OnRoiListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                CollectionChangedEventManager.RemoveHandler(e.OldValue as INotifyCollectionChanged, (d as ROIContainer).RoiList_CollectionChanged);
            }
            // Visuals are removed through RemoveROIChild so that any IDisposable control is
            // disposed as well as detached.
            foreach (Object v in (d as ROIContainer).roiList.Values)
            {
                (d as ROIContainer).RemoveROIChild(v as FrameworkElement);
            }
            (d as ROIContainer).roiList.Clear();
            (d as ROIContainer).DrawRoi((d as ROIContainer).RoiList);
            (d as ROIContainer).RoiListRegister();
        }

        /// <summary>
        /// Public so the subscription can be attached again from outside. It does nothing while
        /// RoiList is null.
        /// </summary>
        public void RoiListRegister()
        {
            if (this.RoiList == null)
            {
                return;
            }
            CollectionChangedEventManager.AddHandler(this.RoiList, RoiList_CollectionChanged);
        }
        #endregion

        #region rois显示样式
        //ROI显示样式
        private ROITypeUIEnum _ROITypeUI = ROITypeUIEnum.Cover;
        public ROITypeUIEnum ROITypeUI
        {
            get { return _ROITypeUI; }
            set
            {
                if (_ROITypeUI != value)
                {
                    _ROITypeUI = value;
                    this.NotifyPropertyChanged("ROITypeUI");
                }
            }
        }
        #endregion

        #region 该控件内添加、删除和显示ROI的函数
        //加载插入集合ROI对象
        private void RoiList_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // While the container is not yet under a DorderixImageView, every change is ignored,
            // so items added in that state get no visual and no map entry.
            if (ParentView == null)
                return;
            switch (e.Action)
            {
                // Reset (raised, for example, by Clear on an ObservableCollection) detaches and
                // disposes every tracked visual and empties the map; nothing is redrawn here.
                case NotifyCollectionChangedAction.Reset:
                    foreach (Object v in roiList.Values)
                    {
                        RemoveROIChild(v as FrameworkElement);
                    }
                    roiList.Clear();
                    break;
                // DrawRoi skips any item that is already a key in the map, so an object that is
                // already tracked is not added to the canvas a second time.
                case NotifyCollectionChangedAction.Add:
                    DrawRoi(e.NewItems!);
                    break;
                // Items with no map entry are skipped. Each tracked item loses its visual, which
                // is disposed if it implements IDisposable, and its map entry, and the parent view
                // is told through ChangeRoiDeCount. Move and any other action fall through with no
                // effect.
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    foreach (Object ro in e.OldItems!)
                    {
                        if (roiList.ContainsKey(ro))
                        {
                            Object fr = roiList[ro]!;
                            RemoveROIChild(fr as FrameworkElement);
                            roiList.Remove(ro);
                            ParentView.ChangeRoiDeCount(ro);
                        }
                    }
                    // Replace is handled as remove-then-add. For example, setting RoiList[2] from
                    // A to B removes and uncounts A's visual, then draws and counts B through
                    // ChangeRoiCount.
                    if (e.Action == NotifyCollectionChangedAction.Replace)
                        DrawRoi(e.NewItems!);
                    break;
            }
        }
        //移除子节点
        public void RemoveROIChild(FrameworkElement? frameworkElement)
        {
            // Only an element that is currently a child is removed and disposed. A null argument,
            // or an element held elsewhere, is left untouched.
            if (this.Children.Contains(frameworkElement!))
            {
                this.Children.Remove(frameworkElement!);
                if (frameworkElement is IDisposable)
                {
                    (frameworkElement as IDisposable)!.Dispose();
                }
            }
        }


        /// <summary>
        /// Builds one control per RoiParameter in the list and ignores items of any other type. The
        /// type checks run in order and the first match wins, so if one parameter class derives
        /// from another, the derived check must stay above it. Each branch sets owner and calls
        /// Init before binding. The bindings have no Source and resolve against the DataContext
        /// assigned afterwards, and TwoWay bindings write edits made on screen back into the
        /// parameter.
        /// </summary>
        public void DrawRoi(IList proiList)
        {
            if (ParentView == null)
            { return; }
            if (proiList == null) return;
            for (int i = 0; i < proiList.Count; i++)
            {
                Object r = proiList[i]!;
                RoiParameter? getRoi = r as RoiParameter;
                if (getRoi != null)
                {
                    FrameworkElement? fmrk = null;
                    // The Parameter2 variant binds ClockWise as well and leaves IsRadiusLimit at
                    // the control's default.
                    if (getRoi is DorderixCoverCircleRoiParameter2)//遮罩标靶
                    {
                        fmrk = new DorderixCoverCircle2();
                        (fmrk as DorderixCoverCircle2)!.owner = ParentView;
                        (fmrk as DorderixCoverCircle2)!.Init();
                        (fmrk as DorderixCoverCircle2)!.SetBinding(DorderixCoverCircle2.ClockWiseProperty, new Binding("ClockWise") { Mode = BindingMode.TwoWay });
                        Binding tbinding1 = new Binding();
                        tbinding1.Mode = BindingMode.TwoWay;
                        tbinding1.Path = new PropertyPath("CenterPoint");
                        (fmrk as DorderixCoverCircle2)!.SetBinding(DorderixCoverCircle2.TCenterPointProperty, tbinding1);
                        Binding tbinding2 = new Binding();
                        tbinding2.Mode = BindingMode.TwoWay;
                        tbinding2.Path = new PropertyPath("Radius");
                        (fmrk as DorderixCoverCircle2)!.SetBinding(DorderixCoverCircle2.TRadiusProperty, tbinding2);
                        Binding tbinding3 = new Binding();
                        tbinding3.Mode = BindingMode.TwoWay;
                        tbinding3.Path = new PropertyPath("MinRadius");
                        (fmrk as DorderixCoverCircle2)!.SetBinding(DorderixCoverCircle2.TMinRadiusProperty, tbinding3);
                        Binding tbinding4 = new Binding();
                        tbinding4.Mode = BindingMode.TwoWay;
                        tbinding4.Path = new PropertyPath("StartAngle");
                        (fmrk as DorderixCoverCircle2)!.SetBinding(DorderixCoverCircle2.StartAngleProperty, tbinding4);
                        Binding tbinding5 = new Binding();
                        tbinding5.Mode = BindingMode.TwoWay;
                        tbinding5.Path = new PropertyPath("EndAngle");
                        (fmrk as DorderixCoverCircle2)?.SetBinding(DorderixCoverCircle2.EndAngleProperty, tbinding5);
                        (fmrk as DorderixCoverCircle2)!.OnTheSizeChange += ParentView.dorderixImageView_OnROIParamChanged;
                        fmrk.DataContext = getRoi;
                        (fmrk as DorderixCoverCircle2)!.SetROITypeUI(ROITypeUI);
                    }
                    else if (getRoi is DorderixCoverCircleRoiParameter)//遮罩标靶
                    {
                        // Uses the same control class as the branch above, but sets IsRadiusLimit
                        // to true and does not bind ClockWise.
                        fmrk = new DorderixCoverCircle2() { IsRadiusLimit = true };
                        (fmrk as DorderixCoverCircle2)!.owner = ParentView;
                        (fmrk as DorderixCoverCircle2)!.Init();
                        Binding tbinding1 = new Binding();
                        tbinding1.Mode = BindingMode.TwoWay;
                        tbinding1.Path = new PropertyPath("CenterPoint");
                        (fmrk as DorderixCoverCircle2)!.SetBinding(DorderixCoverCircle2.TCenterPointProperty, tbinding1);
                        Binding tbinding2 = new Binding();
                        tbinding2.Mode = BindingMode.TwoWay;
                        tbinding2.Path = new PropertyPath("Radius");
                        (fmrk as DorderixCoverCircle2)!.SetBinding(DorderixCoverCircle2.TRadiusProperty, tbinding2);
                        Binding tbinding3 = new Binding();
                        tbinding3.Mode = BindingMode.TwoWay;
                        tbinding3.Path = new PropertyPath("MinRadius");
                        (fmrk as DorderixCoverCircle2)!.SetBinding(DorderixCoverCircle2.TMinRadiusProperty, tbinding3);
                        Binding tbinding4 = new Binding();
                        tbinding4.Mode = BindingMode.TwoWay;
                        tbinding4.Path = new PropertyPath("StartAngle");
                        (fmrk as DorderixCoverCircle2)!.SetBinding(DorderixCoverCircle2.StartAngleProperty, tbinding4);
                        Binding tbinding5 = new Binding();
                        tbinding5.Mode = BindingMode.TwoWay;
                        tbinding5.Path = new PropertyPath("EndAngle");
                        (fmrk as DorderixCoverCircle2)?.SetBinding(DorderixCoverCircle2.EndAngleProperty, tbinding5);
                        (fmrk as DorderixCoverCircle2)!.OnTheSizeChange += ParentView.dorderixImageView_OnROIParamChanged;
                        fmrk.DataContext = getRoi;
                        (fmrk as DorderixCoverCircle2)!.SetROITypeUI(ROITypeUI);
                    }
                    else if (getRoi is DorderixCoverRoiParameter)//遮罩
                    {
                        // DorderixCover is the only control here that is also given this canvas as
                        // ownerCanvas, and it receives it before Init.
                        fmrk = new DorderixCover();
                        (fmrk as DorderixCover)!.owner = ParentView;
                        (fmrk as DorderixCover)!.ownerCanvas = this;
                        (fmrk as DorderixCover)!.Init();
                        Binding tbinding1 = new Binding();
                        tbinding1.Mode = BindingMode.TwoWay;
                        tbinding1.Path = new PropertyPath("Angle");
                        (fmrk as DorderixCover)!.SetBinding(DorderixCover.TAngleProperty, tbinding1);
                        Binding tbinding2 = new Binding();
                        tbinding2.Mode = BindingMode.TwoWay;
                        tbinding2.Path = new PropertyPath("OriginPoint");
                        (fmrk as DorderixCover)!.SetBinding(DorderixCover.TOriginPointProperty, tbinding2);
                        Binding tbinding3 = new Binding();
                        tbinding3.Mode = BindingMode.TwoWay;
                        tbinding3.Path = new PropertyPath("Width");
                        (fmrk as DorderixCover)!.SetBinding(DorderixCover.TWidthProperty, tbinding3);
                        Binding tbinding4 = new Binding();
                        tbinding4.Mode = BindingMode.TwoWay;
                        tbinding4.Path = new PropertyPath("Height");
                        (fmrk as DorderixCover)!.SetBinding(DorderixCover.THeightProperty, tbinding4);
                        (fmrk as DorderixCover)!.OnTheSizeChange += ParentView.dorderixImageView_OnROIParamChanged;
                        fmrk.DataContext = getRoi;
                        (fmrk as DorderixCover)!.SetROITypeUI(ROITypeUI);
                    }
                    else if (getRoi is DorderixDoubleCoverRoiParameter)//遮罩
                    {
                        // Two rectangles, each with its own angle, origin, width and height bound
                        // TwoWay. Sign and TIsVisible use the string-path SetBinding overload, so
                        // they take the target property's default binding mode. Frame clicks are
                        // forwarded to the parent view as well as size changes.
                        fmrk = new DorderixDoubleCover();
                        DorderixDoubleCover _Double = (fmrk as DorderixDoubleCover)!;
                        _Double!.owner = ParentView;
                        _Double!.Init();
                        _Double.SetBinding(DorderixDoubleCover.AngleFirstProperty, new Binding("AngleFirst") { Mode = BindingMode.TwoWay });
                        _Double.SetBinding(DorderixDoubleCover.OriginPointFirstProperty, new Binding("OriginPointFirst") { Mode = BindingMode.TwoWay });
                        _Double.SetBinding(DorderixDoubleCover.WidthFirstProperty, new Binding("WidthFirst") { Mode = BindingMode.TwoWay });
                        _Double.SetBinding(DorderixDoubleCover.HeightFirstProperty, new Binding("HeightFirst") { Mode = BindingMode.TwoWay });
                        _Double.SetBinding(DorderixDoubleCover.AngleSecondProperty, new Binding("AngleSecond") { Mode = BindingMode.TwoWay });
                        _Double.SetBinding(DorderixDoubleCover.OriginPointSecondProperty, new Binding("OriginPointSecond") { Mode = BindingMode.TwoWay });
                        _Double.SetBinding(DorderixDoubleCover.WidthSecondProperty, new Binding("WidthSecond") { Mode = BindingMode.TwoWay });
                        _Double.SetBinding(DorderixDoubleCover.HeightSecondProperty, new Binding("HeightSecond") { Mode = BindingMode.TwoWay });
                        _Double.SetBinding(DorderixDoubleCover.SignProperty, "Sign");
                        _Double.SetBinding(DorderixDoubleCover.TIsVisibleProperty, "TIsVisible");
                        _Double.SetBinding(DorderixDoubleCover.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });
                        (fmrk as DorderixDoubleCover)!.OnTheSizeChange += ParentView.dorderixImageView_OnROIParamChanged;
                        fmrk.DataContext = getRoi;
                        (fmrk as DorderixDoubleCover)!.SetROITypeUI(ROITypeUI);
                        _Double!.OnFremeMouseLeftButtonDown += ParentView.dorderixFrame_OnFremeMouseLeftButtonDown;
                    }
                    else if (getRoi is DorderixQuadraCoverRoiParameter)//遮罩
                    {
                        // Same pattern as the double cover, extended to four rectangles (First
                        // through Fourth), with the same Sign, TIsVisible, IsSelected and
                        // frame-click wiring.
                        fmrk = new DorderixQuadraCover();
                        DorderixQuadraCover quadra = (fmrk as DorderixQuadraCover)!;
                        quadra!.owner = ParentView;
                        quadra!.Init();
                        quadra.SetBinding(DorderixQuadraCover.AngleFirstProperty, new Binding("AngleFirst") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.OriginPointFirstProperty, new Binding("OriginPointFirst") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.WidthFirstProperty, new Binding("WidthFirst") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.HeightFirstProperty, new Binding("HeightFirst") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.AngleSecondProperty, new Binding("AngleSecond") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.OriginPointSecondProperty, new Binding("OriginPointSecond") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.WidthSecondProperty, new Binding("WidthSecond") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.HeightSecondProperty, new Binding("HeightSecond") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.AngleThirdProperty, new Binding("AngleThird") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.OriginPointThirdProperty, new Binding("OriginPointThird") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.WidthThirdProperty, new Binding("WidthThird") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.HeightThirdProperty, new Binding("HeightThird") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.AngleFourthProperty, new Binding("AngleFourth") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.OriginPointFourthProperty, new Binding("OriginPointFourth") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.WidthFourthProperty, new Binding("WidthFourth") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.HeightFourthProperty, new Binding("HeightFourth") { Mode = BindingMode.TwoWay });
                        quadra.SetBinding(DorderixQuadraCover.SignProperty, "Sign");
                        quadra.SetBinding(DorderixQuadraCover.TIsVisibleProperty, "TIsVisible");
                        quadra.SetBinding(DorderixQuadraCover.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });
                        quadra.OnTheSizeChange += ParentView.dorderixImageView_OnROIParamChanged;
                        fmrk.DataContext = getRoi;
                        quadra.SetROITypeUI(ROITypeUI);
                        quadra.OnFremeMouseLeftButtonDown += ParentView.dorderixFrame_OnFremeMouseLeftButtonDown;
                    }
                    else if (getRoi is DorderixPolygonRoiParameter)//多边形
                    {
                        // Only the point collection is bound TwoWay; the shape's geometry comes
                        // entirely from PolygonPoints.
                        fmrk = new DorderixPolygon();
                        (fmrk as DorderixPolygon)!.owner = ParentView;
                        (fmrk as DorderixPolygon)!.Init();
                        Binding tbinding1 = new Binding();
                        tbinding1.Mode = BindingMode.TwoWay;
                        tbinding1.Path = new PropertyPath("PolygonPoints");
                        (fmrk as DorderixPolygon)!.SetBinding(DorderixPolygon.PolygonPointsProperty, tbinding1);
                        (fmrk as DorderixPolygon)!.OnTheSizeChange += ParentView.dorderixImageView_OnROIParamChanged;
                        fmrk.DataContext = getRoi;
                        (fmrk as DorderixPolygon)!.SetROITypeUI(ROITypeUI);
                    }
                    else if (getRoi is DorderixPolylineRoiParameter)//路径
                    {
                        // A polyline parameter is shown with a DorderixPath control bound to its
                        // PathPoints.
                        fmrk = new DorderixPath();
                        (fmrk as DorderixPath)!.owner = ParentView;
                        (fmrk as DorderixPath)!.Init();
                        Binding tbinding1 = new Binding();
                        tbinding1.Mode = BindingMode.TwoWay;
                        tbinding1.Path = new PropertyPath("PathPoints");
                        (fmrk as DorderixPath)!.SetBinding(DorderixPath.PathPointsProperty, tbinding1);
                        (fmrk as DorderixPath)!.OnTheSizeChange += ParentView.dorderixImageView_OnROIParamChanged;
                        fmrk.DataContext = getRoi;
                        (fmrk as DorderixPath)!.SetROITypeUI(ROITypeUI);
                    }
                    else if (getRoi is DorderixPasterParameter)  //贴图
                    {
                        // Most paster properties use the string-path overload and the target's
                        // default mode. Only SubContent and IsSelected are set TwoWay explicitly.
                        // Parameter changes are reported through OnCheckedChange rather than
                        // OnTheSizeChange, and no ROITypeUI style is applied.
                        fmrk = new DorderixPaster();
                        (fmrk as DorderixPaster)!.owner = ParentView;
                        (fmrk as DorderixPaster)!.Init();
                        (fmrk as DorderixPaster)!.SetBinding(DorderixPaster.OriginPointProperty, "OriginPoint");
                        (fmrk as DorderixPaster)!.SetBinding(DorderixPaster.AngleProperty, "Angle");
                        (fmrk as DorderixPaster)!.SetBinding(DorderixPaster.TSkewAngleXProperty, "SkewAngleX");
                        (fmrk as DorderixPaster)!.SetBinding(DorderixPaster.TWidthProperty, "Width");
                        (fmrk as DorderixPaster)!.SetBinding(DorderixPaster.THeightProperty, "Height");
                        (fmrk as DorderixPaster)!.SetBinding(DorderixPaster.GroupNameProperty, "GroupName");
                        (fmrk as DorderixPaster)!.SetBinding(DorderixPaster.StateProperty, "State");
                        Binding tbinding1 = new Binding();
                        tbinding1.Mode = BindingMode.TwoWay;
                        tbinding1.Path = new PropertyPath("SubContent");
                        (fmrk as DorderixPaster)!.SetBinding(DorderixPaster.SubContentProperty, tbinding1);
                        Binding tbinding2 = new Binding();
                        tbinding2.Mode = BindingMode.TwoWay;
                        tbinding2.Path = new PropertyPath("IsSelected");
                        (fmrk as DorderixPaster)!.SetBinding(DorderixPaster.IsSelectedProperty, tbinding2);
                        (fmrk as DorderixPaster)!.OnCheckedChange += ParentView.dorderixImageView_OnROIParamChanged;
                        fmrk.DataContext = getRoi;
                    }
                    else
                    {
                        // Fallback for any other RoiParameter type: a plain Label that shows
                        // RoiType. It is still added, tracked and counted like the other controls.
                        fmrk = new Label();
                        (fmrk as Label)!.Content = getRoi.RoiType;
                    }
                    // Selection, sign and visibility are bound for every DorderixROIBase shape, on
                    // top of the type-specific bindings above. SetBinding replaces any earlier
                    // binding on the same property.
                    if (fmrk != null && fmrk is DorderixROIBase)
                    {
                        (fmrk as DorderixROIBase)!.SetBinding(DorderixROIBase.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });
                        (fmrk as DorderixROIBase)!.SetBinding(DorderixROIBase.SignProperty, "Sign");
                        (fmrk as DorderixROIBase)!.SetBinding(DorderixROIBase.TIsVisibleProperty, "TIsVisible");
                    }
                    // roiList is keyed by the parameter object and holds its visual. Adding the
                    // visual, the count update, the callback and the rescale run only when a
                    // parameter is tracked for the first time.
                    if (!roiList.ContainsKey(r))
                    {
                        // AddROIChild swallows any exception, so the map entry below is recorded
                        // even if the element could not be added to Children.
                        AddROIChild(fmrk);
                        roiList.Add(r, fmrk!);
                        // Ends drawing mode after exactly one shape when the two-argument
                        // PrepareRawRoi asked for it.
                        if(IsDrawOne)
                        {
                            IsDrawOne = false;
                            UnPrepareRawRoi();
                        }
                        // Paired with ChangeRoiDeCount in RoiList_CollectionChanged, so every
                        // tracked parameter is counted once when drawn and once when removed.
                        ParentView.ChangeRoiCount(getRoi);
                        // For rectangle-type controls, DoCallBack is run once right after the
                        // control enters the canvas.
                        if (fmrk is RectangleRoi)
                        {
                            (fmrk as RectangleRoi)!.DoCallBack();
                        }
                        // Reapplies the view's current scale so the new shape matches the present
                        // zoom. The call is skipped while viewScal is exactly 0.0.
                        if (ParentView.viewScal != 0.0)
                        {
                            if (ParentView.OnScaleChange != null) ParentView.OnScaleChange(ParentView.ScaleTransform, ParentView.viewScal);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Asks the OnGetExtendROIParam callback for a parameter of the requested UI type and
        /// passes this container as the sender. It returns null when no callback is set.
        /// </summary>
        internal RoiParameter? DoGetExtendROIParam(RoiUIType ROIType)
        {
            if (OnGetExtendROIParam != null)
            {
                return OnGetExtendROIParam(this, ROIType);
            }
            return null;
        }
        //添加子节点
        public void AddROIChild(FrameworkElement? frameworkElement)
        {
            // Any exception from Children.Add is discarded, for example for a null argument or an
            // element that already has a visual parent.
            try
            { this.Children.Add(frameworkElement!); }
            catch
            { }
        }
        #endregion

        #region  ROI绘制、完成设置函数
        // 准备绘制的ROI类型
        private RoiUIType _PrepareRoiType = RoiUIType.Default;
        /// <summary>
        /// Default means no drawing is in progress; each mouse handler below checks for it before
        /// doing anything.
        /// </summary>
        public RoiUIType PrepareRoiType
        {
            get
            {
                return _PrepareRoiType;
            }
            set
            {
                _PrepareRoiType = value;
            }
        }
        //准备开始绘制ROI
        public void PrepareRawRoi(RoiUIType roiType)
        {
            // Turning off hit testing on the canvas also stops its existing ROI children from
            // catching clicks, so presses reach the elements underneath while a new shape is
            // drawn. The parent's context menu is hidden for the same period. If there is no
            // parent view yet, nothing changes.
            if(ParentView!=null)
            {
                this.IsHitTestVisible = false;
                this.PrepareRoiType = roiType;
                ParentView.ContextMenuVisible = false;
            }
        }
        //准备开始绘制ROI
        public void PrepareRawRoi(RoiUIType roiType,bool isDrawOne)
        {
            // Same as the single-argument overload, but it also sets IsDrawOne so that the first
            // newly drawn ROI ends drawing mode automatically.
            if (ParentView != null)
            {
                this.IsHitTestVisible = false;
                this.PrepareRoiType = roiType;
                IsDrawOne = isDrawOne;
                ParentView.ContextMenuVisible = false;
            }
        }
        //取消绘制ROI
        public void UnPrepareRawRoi()
        {
            // Undoes PrepareRawRoi: hit testing and the context menu come back and the type
            // returns to Default. DrawRoi calls this for one-shot drawing.
            if (ParentView != null)
            {
                this.IsHitTestVisible = true;
                this.PrepareRoiType = RoiUIType.Default;
                ParentView.ContextMenuVisible = true;
            }
        }
        #region 鼠标点击相应函数
        //鼠标左键按下，处于绘制ROI模式时开始绘制
        internal void mouseLBDown(object sender, MouseButtonEventArgs e)
        {
            // Acts only in drawing mode. It clears the parent's dragging flag and raises
            // OnDrawRoi_MouseDownChange. If no shape is under construction yet, it sets IsDrawRoi
            // and starts a substitute shape at the press point, measured relative to SourceImage.
            if (ParentView == null)
            { return; }
            if (PrepareRoiType == RoiUIType.Default)
            { }
            else
            {
                ParentView.isDragging = false;
                if (ParentView.OnDrawRoi_MouseDownChange != null) ParentView.OnDrawRoi_MouseDownChange(sender, e);
                // While a shape is already being drawn, a further press only reaches the delegate
                // above; no new substitute is started and the mouse is not captured again.
                if (ParentView._IsDrawRoi == false)
                {
                    switch (PrepareRoiType)
                    {
                        // Types without a case here, such as the double and quadra covers or the
                        // paster, start no substitute shape, but the sender still captures the
                        // mouse below.
                        case RoiUIType.DorderixCoverRoi:
                            ParentView.IsDrawRoi = true; //遮罩区
                            // The cover is the only substitute that is also handed this container.
                            DorderixCover.InitSubstitute(ParentView, this, e.GetPosition(ParentView.SourceImage));
                            break;
                        case RoiUIType.DorderixCoverCircleRoi:
                            ParentView.IsDrawRoi = true;//遮罩标靶
                            DorderixCoverCircle.InitSubstitute(ParentView, e.GetPosition(ParentView.SourceImage));
                            break;
                        case RoiUIType.DorderixCoverCircleRoi2:
                            ParentView.IsDrawRoi = true;//遮罩标靶
                            DorderixCoverCircle2.InitSubstitute(ParentView, e.GetPosition(ParentView.SourceImage));
                            break;
                        case RoiUIType.DorderixPolygonRoi:
                            ParentView.IsDrawRoi = true;//多边形
                            DorderixPolygon.InitSubstitute(ParentView, e.GetPosition(ParentView.SourceImage));
                            break;
                        case RoiUIType.DorderixPath:
                            ParentView.IsDrawRoi = true;//路径
                            DorderixPath.InitSubstitute(ParentView, e.GetPosition(ParentView.SourceImage));
                            break;
                        case RoiUIType.DorderixPointRoi:
                            ParentView.IsDrawRoi = true;
                            DorderixPoint.InitSubstitute(ParentView, e.GetPosition(ParentView.SourceImage));
                            break;
                        case RoiUIType.DorderixLineRoi:
                            ParentView.IsDrawRoi = true;
                            DorderixLine.InitSubstitute(ParentView, e.GetPosition(ParentView.SourceImage));
                            break;
                        case RoiUIType.DorderixCircleMesRoi:
                            ParentView.IsDrawRoi = true;
                            DorderixCircleMeasure.InitSubstitute(ParentView, e.GetPosition(ParentView.SourceImage));
                            break;
                    }
                    (sender as FrameworkElement)!.CaptureMouse();
                }
                else
                { }
            }
        }
        //鼠标左键弹起，处于绘制ROI模式时通知视图
        internal void mouseLBUp(object sender, MouseButtonEventArgs e)
        {
            // Forwards the release to the parent view's OnDrawRoi_MouseUpChange, and only in
            // drawing mode; this handler does not reset PrepareRoiType itself.
            if (ParentView == null)
            { return; }
            if (PrepareRoiType == RoiUIType.Default)
            {
            }
            else
            {
                if (ParentView.OnDrawRoi_MouseUpChange != null) ParentView.OnDrawRoi_MouseUpChange(sender, e);
            }
        }
        #endregion
        /// <summary>
        /// Created on first access with this container and reused by every later read.
        /// </summary>
        public SelectionService SelectionService
        {
            get 
            {
                if (selectionService == null) selectionService = new SelectionService(this);
                return selectionService;
            }
        }
        #endregion
        //画面鼠标移动
        internal void viewbox_MouseMove(object sender, MouseEventArgs e)
        {
            // Mouse moves are passed to OnDrawRoi_MouseMoveChange only while a draw type is
            // prepared; otherwise they are ignored here.
            if (ParentView == null)
            { return; }
            if (PrepareRoiType == RoiUIType.Default)
            {
            }
            else
            {
                if (ParentView.OnDrawRoi_MouseMoveChange != null) ParentView.OnDrawRoi_MouseMoveChange(sender, e);
            }
        }
    }
}
