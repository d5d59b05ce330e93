/*
 * Turns a list of ROI parameter objects into interactive shape elements inside this image view.
 * DrawRoi picks a control type from each item's runtime type. For known types it gives the control
 * this view as owner, calls Init, binds its dependency properties to properties of the parameter
 * by path, hooks its change event to dorderixImageView_OnROIParamChanged, and then makes the
 * parameter its DataContext. Parameter objects not yet keys of roiList are added to the view and
 * recorded there; that first-time step also clears IsDrawOne, fills a missing Tag, calls
 * ChangeRoiCount and notifies OnScaleChange. Along the way the method reads the view state
 * ROITypeUI, IsSignShow, FindOrient, RoiTag, IsTrigerParamChange, viewScal and sfr.
 */
using Apps.Interface;
using Apps.Localization;
using Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using VM.Utility;
using Size = System.Windows.Size;
using SizeConverter = System.Windows.SizeConverter;
using static LanvoTo.ImageView.DorderixDoubleCover;
using LanvoTo.ImageView;
using Window = System.Windows.Window;

namespace LanvoTo.ImageView
{
    public partial class DorderixImageView : UserControl, INotifyPropertyChanged, IRoiOwner
	{
        /// <summary>
        /// Builds one on-screen shape per RoiParameter in the list, binds it to that parameter and
        /// adds it to the view. needUpdate only matters for DorderixCoverRoiParameter items.
        /// </summary>
        public void DrawRoi(IList proiList, bool needUpdate = false)
        {
			// A null list draws nothing and leaves roiList untouched. An empty list also passes
			// through the loop without any effect.
			if (proiList == null) 
			{
				// Returning early here means no element is created, no binding is made and no
				// scale notification is raised for this call.
				return;
			}
            // Items are handled in list order, so for new parameters the AddROIChild calls and
            // roiList entries follow that order. IList is non-generic, so items arrive as object
            // and must be cast below.
            foreach (object obj in proiList)
            {
                // The as-cast yields null for any item that is not a RoiParameter, including null
                // entries.
                RoiParameter roiParameter = obj as RoiParameter;
                // Items that failed the cast are skipped silently rather than throwing, so a mixed
                // list draws only its RoiParameter items.
                if (roiParameter != null)
                {
                    // Every branch of the chain below assigns frameworkElement, with a plain Label
                    // as the final fallback. One element is therefore built for each RoiParameter
                    // item, whether or not it is later added to the view.
                    FrameworkElement frameworkElement = null;
                    // The is-checks run top to bottom and the first match wins. Because is also
                    // matches derived types, moving a branch changes which control is built if one
                    // parameter type in this chain derives from another. For instance,
                    // DorderixCoverCircleRoiParameter2 is tested before
                    // DorderixCoverCircleRoiParameter, and DorderixCoverRoiParameter before the
                    // later cover-like types.
                    if (roiParameter is DorderixCircleArcRoiParameter)
                    {
                        #region "圆弧"
                        // In this branch, as in the others, owner is set before Init and the
                        // bindings are attached after Init. SetBinding replaces any local value on
                        // a property, so a value Init assigns locally to one of these bound
                        // properties gives way to the parameter's value once the DataContext is
                        // set.
                        frameworkElement = new DorderixCircleArc();
                        ((DorderixCircleArc)frameworkElement).owner = this;
                        ((DorderixCircleArc)frameworkElement).Init();
                        //依据业务调整区域
                        Binding bind = new Binding();
                        // Each TwoWay binding has a path but no Source, so it resolves against the
                        // element's DataContext, which is set further down. Edits on the element
                        // write back into the parameter property of that name; for example, a new
                        // value on TRadiusProperty updates the parameter's Radius.
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("CenterPoint");
                        ((DorderixCircleArc)frameworkElement).SetBinding(DorderixCircleArc.TCenterPointProperty, bind);

                        // A fresh Binding object is made for every property because WPF does not
                        // allow a Binding to be modified once it has been used. Changing Path on
                        // the instance already passed to SetBinding would throw instead of
                        // creating a second binding.
                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("Radius");
                        ((DorderixCircleArc)frameworkElement).SetBinding(DorderixCircleArc.TRadiusProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("StartAngle");
                        ((DorderixCircleArc)frameworkElement).SetBinding(DorderixCircleArc.StartAngleProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("EndAngle");
                        ((DorderixCircleArc)frameworkElement).SetBinding(DorderixCircleArc.EndAngleProperty, bind);

                        ((DorderixCircleArc)frameworkElement).OnTheSizeChange += new DorderixCircleArc.SizeChange(dorderixImageView_OnROIParamChanged);
                        // DataContext is assigned after the bindings and after the event hookup.
                        // WPF re-resolves path bindings when DataContext changes, so the
                        // parameter's values flow into the control here, with the change handler
                        // already attached.
                        frameworkElement.DataContext = roiParameter;
                        ((DorderixCircleArc)frameworkElement).SetROITypeUI(this.ROITypeUI);
                        #endregion
                    }
                    else if (roiParameter is DorderixIndexPointRoiParameter)
                    {
                        #region "标号点"
                        // The index-point branch binds only CenterPoint and Index itself.
                        // Selection, Sign and visibility come from the common block after the
                        // chain, provided DorderixIndexPoint derives from DorderixROIBase.
                        frameworkElement = new DorderixIndexPoint();
                        ((DorderixIndexPoint)frameworkElement).owner = this;
                        ((DorderixIndexPoint)frameworkElement).Init();
                        //依据业务调整区域
                        Binding bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("CenterPoint");
                        ((DorderixIndexPoint)frameworkElement).SetBinding(DorderixIndexPoint.TCenterPointProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("Index");
                        ((DorderixIndexPoint)frameworkElement).SetBinding(DorderixIndexPoint.IndexProperty, bind);

                        ((DorderixIndexPoint)frameworkElement).OnTheSizeChange += new DorderixIndexPoint.SizeChange(dorderixImageView_OnROIParamChanged);
                        // SetROITypeUI is called once with the view's current ROITypeUI. A later
                        // change to ROITypeUI is not passed to this element by this method.
                        frameworkElement.DataContext = roiParameter;
                        ((DorderixIndexPoint)frameworkElement).SetROITypeUI(this.ROITypeUI);
                        #endregion
                    }
                    else if (roiParameter is DorderixCoverCircleRoiParameter2)
                    {
                        #region "新圆环"
                        // This branch and the DorderixCoverCircleRoiParameter branch below both
                        // create DorderixCoverCircle2. Only this one binds ClockWise, and it leaves
                        // IsRadiusLimit at the control's default.
                        frameworkElement = new DorderixCoverCircle2();
                        ((DorderixCoverCircle2)frameworkElement).owner = this;
                        ((DorderixCoverCircle2)frameworkElement).Init();
                        ((DorderixCoverCircle2)frameworkElement).SetBinding(DorderixCoverCircle2.ClockWiseProperty, new Binding("ClockWise") { Mode = BindingMode.TwoWay });

                        //依据业务调整区域
                        Binding bind = new Binding();
                        // This variant binds MinRadius as well as Radius, so both values write
                        // back TwoWay to the parameter along with CenterPoint and the two angles.
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("CenterPoint");
                        ((DorderixCoverCircle2)frameworkElement).SetBinding(DorderixCoverCircle2.TCenterPointProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("Radius");
                        ((DorderixCoverCircle2)frameworkElement).SetBinding(DorderixCoverCircle2.TRadiusProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("MinRadius");
                        ((DorderixCoverCircle2)frameworkElement).SetBinding(DorderixCoverCircle2.TMinRadiusProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("StartAngle");
                        ((DorderixCoverCircle2)frameworkElement).SetBinding(DorderixCoverCircle2.StartAngleProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("EndAngle");
                        ((DorderixCoverCircle2)frameworkElement).SetBinding(DorderixCoverCircle2.EndAngleProperty, bind);

                        ((DorderixCoverCircle2)frameworkElement).OnTheSizeChange += new DorderixCoverCircle2.SizeChange(dorderixImageView_OnROIParamChanged);
                        // The DataContext is again set last, so the ClockWise binding made right
                        // after Init also starts reading the parameter only at this point.
                        frameworkElement.DataContext = roiParameter;
                        ((DorderixCoverCircle2)frameworkElement).SetROITypeUI(this.ROITypeUI);
                        #endregion
                    }
                    else if (roiParameter is DorderixLineCaliperRoiParameter)
                    {
                        #region "直线卡尺"
                        // The line caliper branch does not call SetROITypeUI, unlike most other
                        // shapes here. Its label text comes from the parameter's Lable property.
                        frameworkElement = new DorderixLineCaliper();
                        ((DorderixLineCaliper)frameworkElement).owner = this;
                        ((DorderixLineCaliper)frameworkElement).Init();
                        //依据业务调整区域
                        Binding bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        // StartPoint, EndPoint, CaliperNum, CaliperHeight, CaliperWidth and
                        // CaliperRotateAngle are all TwoWay. A caliper count or size changed on
                        // the element therefore lands in the parameter too.
                        bind.Path = new PropertyPath("StartPoint");
                        ((DorderixLineCaliper)frameworkElement).SetBinding(DorderixLineCaliper.TStartPointProperty, bind);
                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("EndPoint");
                        ((DorderixLineCaliper)frameworkElement).SetBinding(DorderixLineCaliper.TEndPointProperty, bind);
                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("CaliperNum");
                        ((DorderixLineCaliper)frameworkElement).SetBinding(DorderixLineCaliper.CaliperNumProperty, bind);
                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("CaliperHeight");
                        ((DorderixLineCaliper)frameworkElement).SetBinding(DorderixLineCaliper.TCaliperHeightProperty, bind);
                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("CaliperWidth");
                        ((DorderixLineCaliper)frameworkElement).SetBinding(DorderixLineCaliper.TCaliperWidthProperty, bind);
                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("CaliperRotateAngle");
                        ((DorderixLineCaliper)frameworkElement).SetBinding(DorderixLineCaliper.CaliperRotateAngleProperty, bind);

                        ((DorderixLineCaliper)frameworkElement).SetBinding(DorderixLineCaliper.LableTextProperty, "Lable");
                        ((DorderixLineCaliper)frameworkElement).OnTheSizeChange += new DorderixLineCaliper.SizeChange(dorderixImageView_OnROIParamChanged);
                        // The LableText binding above passes only a path, so its direction is the
                        // default registered for LableTextProperty, not an explicit TwoWay.
                        frameworkElement.DataContext = roiParameter;
                        #endregion
                    }
                    else if (roiParameter is DorderixCircleCaliperRoiParameter)
                    {
                        #region "环弧卡尺"
                        // IsRadiusLimit is set before owner and Init and is fixed in code rather
                        // than bound. IsLimitFlag, by contrast, is bound to the parameter further
                        // down.
                        frameworkElement = new DorderixCircleCaliper();
                        ((DorderixCircleCaliper)frameworkElement).IsRadiusLimit = true;
                        ((DorderixCircleCaliper)frameworkElement).owner = this;
                        ((DorderixCircleCaliper)frameworkElement).Init();
                        //依据业务调整区域
                        Binding bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("CenterPoint");
                        ((DorderixCircleCaliper)frameworkElement).SetBinding(DorderixCircleCaliper.TCenterPointProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("Radius");
                        ((DorderixCircleCaliper)frameworkElement).SetBinding(DorderixCircleCaliper.TRadiusProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("StartAngle");
                        ((DorderixCircleCaliper)frameworkElement).SetBinding(DorderixCircleCaliper.StartAngleProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("EndAngle");
                        ((DorderixCircleCaliper)frameworkElement).SetBinding(DorderixCircleCaliper.EndAngleProperty, bind);

                        // Unlike the line caliper, the arc caliper binds no CaliperRotateAngle.
                        // Its geometry is the center, the radius and the start and end angles.
                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("CaliperNum");
                        ((DorderixCircleCaliper)frameworkElement).SetBinding(DorderixCircleCaliper.CaliperNumProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("CaliperHeight");
                        ((DorderixCircleCaliper)frameworkElement).SetBinding(DorderixCircleCaliper.TCaliperHeightProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("CaliperWidth");
                        ((DorderixCircleCaliper)frameworkElement).SetBinding(DorderixCircleCaliper.TCaliperWidthProperty, bind);

                        ((DorderixCircleCaliper)frameworkElement).SetBinding(DorderixCircleCaliper.LableTextProperty, "Lable");
                        ((DorderixCircleCaliper)frameworkElement).SetBinding(DorderixCircleCaliper.IsLimitFlagProperty, "IsLimitFlag");
                        ((DorderixCircleCaliper)frameworkElement).OnTheSizeChange += new DorderixCircleCaliper.SizeChange(dorderixImageView_OnROIParamChanged);
                        // As elsewhere, the path-only LableText and IsLimitFlag bindings above use
                        // the default modes registered for those properties.
                        frameworkElement.DataContext = roiParameter;
                        ((DorderixCircleCaliper)frameworkElement).SetROITypeUI(this.ROITypeUI);
                        #endregion
                    }
                    else if (roiParameter is DorderixCoverCircleRoiParameter)
                    {
                        #region "环形"
                        frameworkElement = new DorderixCoverCircle2();
                        ((DorderixCoverCircle2)frameworkElement).IsRadiusLimit= true;
                        ((DorderixCoverCircle2)frameworkElement).owner = this;
                        ((DorderixCoverCircle2)frameworkElement).Init();
                        //依据业务调整区域
                        Binding bind = new Binding();
                        // Apart from IsRadiusLimit and ClockWise, the geometry bindings below
                        // match the DorderixCoverCircleRoiParameter2 branch one for one.
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("CenterPoint");
                        ((DorderixCoverCircle2)frameworkElement).SetBinding(DorderixCoverCircle2.TCenterPointProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("Radius");
                        ((DorderixCoverCircle2)frameworkElement).SetBinding(DorderixCoverCircle2.TRadiusProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("MinRadius");
                        ((DorderixCoverCircle2)frameworkElement).SetBinding(DorderixCoverCircle2.TMinRadiusProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("StartAngle");
                        ((DorderixCoverCircle2)frameworkElement).SetBinding(DorderixCoverCircle2.StartAngleProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("EndAngle");
                        ((DorderixCoverCircle2)frameworkElement).SetBinding(DorderixCoverCircle2.EndAngleProperty, bind);

                        ((DorderixCoverCircle2)frameworkElement).OnTheSizeChange += new DorderixCoverCircle2.SizeChange(dorderixImageView_OnROIParamChanged);
                        frameworkElement.DataContext = roiParameter;
                        ((DorderixCoverCircle2)frameworkElement).SetROITypeUI(this.ROITypeUI);
                        #endregion
                    }
                    else if (roiParameter is DorderixXYParameter)
                    {
                        #region "坐标系"
                        frameworkElement = new DorderixXY();
                        
                        ((DorderixXY)frameworkElement).owner = this;
                        ((DorderixXY)frameworkElement).Init();

                        // The coordinate-system element binds OriginPoint, XVector and YVector
                        // with inline TwoWay bindings. This has the same effect as the multi-line
                        // Binding setup used in other branches.
                        frameworkElement.SetBinding(DorderixXY.OriginPointProperty, new Binding("OriginPoint") { Mode = BindingMode.TwoWay });
                        frameworkElement.SetBinding(DorderixXY.XVectorProperty, new Binding("XVector") { Mode = BindingMode.TwoWay });
                        // The SizeChange handler hooked below is built as a
                        // DorderixCover.SizeChange, not a DorderixXY one. C# does not convert
                        // between distinct delegate types, so DorderixXY's OnTheSizeChange event
                        // must be declared with that delegate type.
                        frameworkElement.SetBinding(DorderixXY.YVectorProperty, new Binding("YVector") { Mode = BindingMode.TwoWay });

                        ((DorderixXY)frameworkElement).OnTheSizeChange += new DorderixCover.SizeChange(dorderixImageView_OnROIParamChanged);
                        frameworkElement.DataContext = roiParameter;
                        ((DorderixXY)frameworkElement).SetROITypeUI(this.ROITypeUI);
                        #endregion
                    }
                    else if (roiParameter is DorderixCoverRoiParameter)
                    {
                        #region "模板框"
                        frameworkElement = new DorderixCover();
                        
                        ((DorderixCover)frameworkElement).owner = this;
                        ((DorderixCover)frameworkElement).Init();
                        //依据业务调整区域
                        
                        Binding bind = new Binding();
                        // Angle, OriginPoint, Width and Height are the cover's TwoWay geometry, so
                        // moving, resizing or rotating the cover on screen writes these four back
                        // to the parameter.
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("Angle");
                        ((DorderixCover)frameworkElement).SetBinding(DorderixCover.TAngleProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("OriginPoint");
                        ((DorderixCover)frameworkElement).SetBinding(DorderixCover.TOriginPointProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("Width");
                        ((DorderixCover)frameworkElement).SetBinding(DorderixCover.TWidthProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("Height");
                        ((DorderixCover)frameworkElement).SetBinding(DorderixCover.THeightProperty, bind);

                        bind = new Binding();
                        // FindOrient is the only binding in this method with an explicit Source.
                        // It reads this view's FindOrient rather than the parameter, setting
                        // DataContext later does not redirect it, and OneWay means the cover never
                        // writes the value back to the view.
                        bind.Mode = BindingMode.OneWay;
                        bind.Path = new PropertyPath("FindOrient");
                        bind.Source = this;                           //找方向 与本自定义控件的FindOrient属性关联
                        ((DorderixCover)frameworkElement).SetBinding(DorderixCover.FindOrientProperty, bind);

                        //主要为了更新修改模板框区域后计算角度值时，可识别该对象是模板框而不是直线框
                        ((DorderixCover)frameworkElement).SetBinding(DorderixCover.DisplayNameProperty, "Lable");

                        ((DorderixCover)frameworkElement).OnTheSizeChange += new DorderixCover.SizeChange(dorderixImageView_OnROIParamChanged);
                        // From here on, every DorderixCover shares the view's current FindOrient,
                        // while its geometry comes from its own parameter.
                        frameworkElement.DataContext = roiParameter;
                        ((DorderixCover)frameworkElement).SetROITypeUI(this.ROITypeUI);

                        //如果是新建换型，这里先使模型框的属性和全局相关属性一致，（主要是IsSingVis和IsAngleVis的赋值）
                        if (needUpdate)
                        {
                            ((DorderixCoverRoiParameter)roiParameter).TIsSignVisible = IsSignShow;
                            // needUpdate copies the view's IsSignShow into the parameter's
                            // TIsSignVisible and forces IsAngleVis to false when signs are hidden.
                            // For example, IsSignShow false gives TIsSignVisible false and
                            // IsAngleVis false, while IsSignShow true leaves IsAngleVis at its
                            // stored value. These writes happen even when the parameter is already
                            // in roiList.
                            if (!IsSignShow)
                            {
                                ((DorderixCoverRoiParameter)roiParameter).IsAngleVis = false;
                            }
                        }

                        #endregion
                    }
                    else if (roiParameter is DorderixDoubleCoverRoiParameter)
                       
                    {
                        #region "双模板框"
                        // The double cover binds two rectangles, each through Angle, OriginPoint,
                        // Width and Height with a First or Second suffix, eight TwoWay geometry
                        // bindings in all.
                        frameworkElement = new DorderixDoubleCover();
                        // m_HDC and frameworkElement refer to the same new object; m_HDC only
                        // saves the repeated casts. The as-cast cannot yield null here because the
                        // object was just created as that type.
                        DorderixDoubleCover m_HDC = frameworkElement as DorderixDoubleCover;
                        m_HDC.owner = this;
                        m_HDC.Init();

                        m_HDC.SetBinding(DorderixDoubleCover.AngleFirstProperty, new Binding("AngleFirst") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixDoubleCover.OriginPointFirstProperty, new Binding("OriginPointFirst") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixDoubleCover.WidthFirstProperty, new Binding("WidthFirst") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixDoubleCover.HeightFirstProperty, new Binding("HeightFirst") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixDoubleCover.AngleSecondProperty, new Binding("AngleSecond") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixDoubleCover.OriginPointSecondProperty, new Binding("OriginPointSecond") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixDoubleCover.WidthSecondProperty, new Binding("WidthSecond") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixDoubleCover.HeightSecondProperty, new Binding("HeightSecond") { Mode = BindingMode.TwoWay });
                        // Sign, TIsVisible and IsSelected are bound here on the control's own
                        // properties. The common block after the chain adds DorderixROIBase
                        // bindings only if this control derives from DorderixROIBase.
                        m_HDC.SetBinding(DorderixDoubleCover.SignProperty, "Sign");
                        m_HDC.SetBinding(DorderixDoubleCover.TIsVisibleProperty, "TIsVisible");
                        m_HDC.SetBinding(DorderixDoubleCover.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });

                        // The size-change handler is the same shared
                        // dorderixImageView_OnROIParamChanged that every other shape uses.
                        m_HDC.OnTheSizeChange += new DorderixDoubleCover.SizeChange(dorderixImageView_OnROIParamChanged);
                        frameworkElement.DataContext = roiParameter;
                        m_HDC.SetROITypeUI(this.ROITypeUI);

                        // This control also reports a left-button press on a frame through
                        // dorderixFrame_OnFremeMouseLeftButtonDown. Only the double and quadra
                        // covers hook that handler in this method.
                        m_HDC.OnFremeMouseLeftButtonDown += new DorderixDoubleCover.FremeMouseLeftButtonDown(dorderixFrame_OnFremeMouseLeftButtonDown);
                        #endregion
                    }
                    else if (roiParameter is DorderixQuadraCoverRoiParameter)
                    {
                        #region "四模板框"
                        // The quadra cover repeats the double-cover wiring and adds Third and
                        // Fourth rectangle sets, giving sixteen TwoWay geometry bindings.
                        frameworkElement = new DorderixQuadraCover();
                        // This m_HDC is a separate local from the one in the double-cover branch,
                        // since each is scoped to its own block.
                        DorderixQuadraCover m_HDC = frameworkElement as DorderixQuadraCover;
                        m_HDC.owner = this;
                        m_HDC.Init();

                        m_HDC.SetBinding(DorderixQuadraCover.AngleFirstProperty, new Binding("AngleFirst") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixQuadraCover.OriginPointFirstProperty, new Binding("OriginPointFirst") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixQuadraCover.WidthFirstProperty, new Binding("WidthFirst") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixQuadraCover.HeightFirstProperty, new Binding("HeightFirst") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixQuadraCover.AngleSecondProperty, new Binding("AngleSecond") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixQuadraCover.OriginPointSecondProperty, new Binding("OriginPointSecond") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixQuadraCover.WidthSecondProperty, new Binding("WidthSecond") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixQuadraCover.HeightSecondProperty, new Binding("HeightSecond") { Mode = BindingMode.TwoWay });

                        m_HDC.SetBinding(DorderixQuadraCover.AngleThirdProperty, new Binding("AngleThird") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixQuadraCover.OriginPointThirdProperty, new Binding("OriginPointThird") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixQuadraCover.WidthThirdProperty, new Binding("WidthThird") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixQuadraCover.HeightThirdProperty, new Binding("HeightThird") { Mode = BindingMode.TwoWay }); 
                        m_HDC.SetBinding(DorderixQuadraCover.AngleFourthProperty, new Binding("AngleFourth") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixQuadraCover.OriginPointFourthProperty, new Binding("OriginPointFourth") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixQuadraCover.WidthFourthProperty, new Binding("WidthFourth") { Mode = BindingMode.TwoWay });
                        m_HDC.SetBinding(DorderixQuadraCover.HeightFourthProperty, new Binding("HeightFourth") { Mode = BindingMode.TwoWay });

                        // Sign and TIsVisible use path-only bindings, so their direction follows
                        // the defaults registered on DorderixQuadraCover, while IsSelected is
                        // explicitly TwoWay.
                        m_HDC.SetBinding(DorderixQuadraCover.SignProperty, "Sign");
                        m_HDC.SetBinding(DorderixQuadraCover.TIsVisibleProperty, "TIsVisible");
                        m_HDC.SetBinding(DorderixQuadraCover.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });

                        m_HDC.OnTheSizeChange += new DorderixQuadraCover.SizeChange(dorderixImageView_OnROIParamChanged);
                        frameworkElement.DataContext = roiParameter;
                        m_HDC.SetROITypeUI(this.ROITypeUI);

                        m_HDC.OnFremeMouseLeftButtonDown += new DorderixQuadraCover.FremeMouseLeftButtonDown(dorderixFrame_OnFremeMouseLeftButtonDown);
                        #endregion
                    }
                    else if (roiParameter is DorderixPolygonRoiParameter)
                    {
                        #region "多边形"
                        // The polygon's only geometry binding is the PolygonPoints collection. A
                        // TwoWay binding writes back when the property is assigned a value, so
                        // changes made inside the same collection instance reach the parameter
                        // only as far as that shared instance carries them.
                        frameworkElement = new DorderixPolygon();
                        ((DorderixPolygon)frameworkElement).owner = this;
                        ((DorderixPolygon)frameworkElement).Init();
                        //依据业务调整区域
                        Binding bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("PolygonPoints");
                        ((DorderixPolygon)frameworkElement).SetBinding(DorderixPolygon.PolygonPointsProperty, bind);

                        ((DorderixPolygon)frameworkElement).OnTheSizeChange += new DorderixPolygon.SizeChange(dorderixImageView_OnROIParamChanged);
                        frameworkElement.DataContext = roiParameter;
                        ((DorderixPolygon)frameworkElement).SetROITypeUI(this.ROITypeUI);
                        #endregion
                    }
                    else if (roiParameter is DorderixPolylineRoiParameter)
                    {
                        #region "折线"
                        // Polyline parameters get a DorderixPath bound through PathPoints, with
                        // the same write-back behaviour as the polygon's point collection.
                        frameworkElement = new DorderixPath();
                        ((DorderixPath)frameworkElement).owner = this;
                        ((DorderixPath)frameworkElement).Init();
                        //依据业务调整区域
                        Binding bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("PathPoints");
                        ((DorderixPath)frameworkElement).SetBinding(DorderixPath.PathPointsProperty, bind);

                        ((DorderixPath)frameworkElement).OnTheSizeChange += new DorderixPath.SizeChange(dorderixImageView_OnROIParamChanged);
                        frameworkElement.DataContext = roiParameter;
                        ((DorderixPath)frameworkElement).SetROITypeUI(this.ROITypeUI);
                        #endregion
                    }
                    else if (roiParameter is DorderixPasterParameter)
                    {
                        #region"Paster图层"
                        // Most Paster properties use path-only SetBinding, so their direction
                        // follows the defaults registered for those properties; only SubContent
                        // and IsSelected are made TwoWay explicitly. Its change event is
                        // OnCheckedChange, hooked to the same handler, and SetROITypeUI is not
                        // called.
                        frameworkElement = new DorderixPaster();
                        ((DorderixPaster)frameworkElement).owner = this;
                        ((DorderixPaster)frameworkElement).Init();
                        ((DorderixPaster)frameworkElement).SetBinding(DorderixPaster.OriginPointProperty, "OriginPoint");
                        ((DorderixPaster)frameworkElement).SetBinding(DorderixPaster.AngleProperty, "Angle");
                        ((DorderixPaster)frameworkElement).SetBinding(DorderixPaster.TSkewAngleXProperty, "SkewAngleX");
                        ((DorderixPaster)frameworkElement).SetBinding(DorderixPaster.TWidthProperty, "Width");
                        ((DorderixPaster)frameworkElement).SetBinding(DorderixPaster.THeightProperty, "Height");
                        ((DorderixPaster)frameworkElement).SetBinding(DorderixPaster.GroupNameProperty, "GroupName");
                        ((DorderixPaster)frameworkElement).SetBinding(DorderixPaster.StateProperty, "State");
                        // The Binding variable is first declared here in this block because the
                        // earlier path-only calls did not need a Binding object.
                        Binding bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("SubContent");
                        ((DorderixPaster)frameworkElement).SetBinding(DorderixPaster.SubContentProperty, bind);
                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("IsSelected");
                        ((DorderixPaster)frameworkElement).SetBinding(DorderixPaster.IsSelectedProperty, bind);

                        ((DorderixPaster)frameworkElement).OnCheckedChange += new DorderixPaster.CheckedChange(dorderixImageView_OnROIParamChanged);
                        frameworkElement.DataContext = roiParameter;
                        #endregion
                    }
                    else if (roiParameter is DorderixLineRoiParameter)
                    {
                        #region "线"
                        // DorderixLine binds the same StartPoint and EndPoint pair as the line
                        // caliper, without any caliper count, size or label.
                        frameworkElement = new DorderixLine();
                        ((DorderixLine)frameworkElement).owner = this;
                        ((DorderixLine)frameworkElement).Init();
                        //依据业务调整区域
                        Binding bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("StartPoint");
                        ((DorderixLine)frameworkElement).SetBinding(DorderixLine.TStartPointProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("EndPoint");
                        ((DorderixLine)frameworkElement).SetBinding(DorderixLine.TEndPointProperty, bind);

                        ((DorderixLine)frameworkElement).OnTheSizeChange += new DorderixLine.SizeChange(dorderixImageView_OnROIParamChanged);
                        frameworkElement.DataContext = roiParameter;
                        ((DorderixLine)frameworkElement).SetROITypeUI(this.ROITypeUI);
                        #endregion
                    }
                    else if (roiParameter is DorderixPointRoiParameter)
                    {
                        #region "点"
                        // A point element binds only CenterPoint, so its TwoWay write-back covers
                        // position alone.
                        frameworkElement = new DorderixPoint();
                        ((DorderixPoint)frameworkElement).owner = this;
                        ((DorderixPoint)frameworkElement).Init();
                        //依据业务调整区域
                        Binding bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("CenterPoint");
                        ((DorderixPoint)frameworkElement).SetBinding(DorderixPoint.TCenterPointProperty, bind);

                        ((DorderixPoint)frameworkElement).OnTheSizeChange += new DorderixPoint.SizeChange(dorderixImageView_OnROIParamChanged);
                        frameworkElement.DataContext = roiParameter;
                        ((DorderixPoint)frameworkElement).SetROITypeUI(this.ROITypeUI);
                        #endregion
                    }
                    else if (roiParameter is DorderixCircleMesRoiParameter)
                    {
                        #region "圆"
                        // Circle measure parameters bind CenterPoint and Radius only, with no
                        // start or end angle, unlike the arc and ring branches.
                        frameworkElement = new DorderixCircleMeasure();
                        ((DorderixCircleMeasure)frameworkElement).owner = this;
                        ((DorderixCircleMeasure)frameworkElement).Init();
                        //依据业务调整区域
                        Binding bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("CenterPoint");
                        ((DorderixCircleMeasure)frameworkElement).SetBinding(DorderixCircleMeasure.TCenterPointProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("Radius");
                        ((DorderixCircleMeasure)frameworkElement).SetBinding(DorderixCircleMeasure.TRadiusProperty, bind);

                        ((DorderixCircleMeasure)frameworkElement).OnTheSizeChange += new DorderixCircleMeasure.SizeChange(dorderixImageView_OnROIParamChanged);
                        frameworkElement.DataContext = roiParameter;
                        ((DorderixCircleMeasure)frameworkElement).SetROITypeUI(this.ROITypeUI);
                        #endregion
                    }
                    else if (roiParameter is DorderixCruciformRoiParameter)
                    {
                        #region "十字定位"
                        frameworkElement = new DorderixCruciform();
                        ((DorderixCruciform)frameworkElement).owner = this;
                        ((DorderixCruciform)frameworkElement).Init();

                        // The cruciform is bound through PolygonPoints plus Angle, so both its
                        // point set and its rotation write back to the parameter.
                        Binding bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("PolygonPoints");
                        ((DorderixCruciform)frameworkElement).SetBinding(DorderixCruciform.PolygonPointsProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("Angle");
                        ((DorderixCruciform)frameworkElement).SetBinding(DorderixCruciform.TAngleProperty, bind);

                        ((DorderixCruciform)frameworkElement).OnTheSizeChange += new DorderixCruciform.SizeChange(dorderixImageView_OnROIParamChanged);
                        frameworkElement.DataContext = roiParameter;
                        ((DorderixCruciform)frameworkElement).SetROITypeUI(this.ROITypeUI);

                        #endregion
                    }
                    else if (roiParameter is DorderixCoverHollowRoiParameter)
                    {
                        #region "镂空框"

                        // The hollow cover uses the same PolygonPoints and Angle pair as the
                        // cruciform and differs only in control type.
                        frameworkElement = new DorderixCoverHollow();
                        ((DorderixCoverHollow)frameworkElement).owner = this;
                        ((DorderixCoverHollow)frameworkElement).Init();
                        //依据业务调整区域

                        Binding bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("PolygonPoints");
                        ((DorderixCoverHollow)frameworkElement).SetBinding(DorderixCoverHollow.PolygonPointsProperty, bind);

                        bind = new Binding();
                        bind.Mode = BindingMode.TwoWay;
                        bind.Path = new PropertyPath("Angle");
                        ((DorderixCoverHollow)frameworkElement).SetBinding(DorderixCoverHollow.TAngleProperty, bind);

                        ((DorderixCoverHollow)frameworkElement).OnTheSizeChange += new DorderixCoverHollow.SizeChange(dorderixImageView_OnROIParamChanged);
                        frameworkElement.DataContext = roiParameter;
                        ((DorderixCoverHollow)frameworkElement).SetROITypeUI(this.ROITypeUI);
                        #endregion
                    }
                    else
                    {
                        #region "空"
                        // Unknown parameter types still get a visible Label showing RoiType. A
                        // Label is not a DorderixROIBase, so it gets no shared bindings.
                        frameworkElement = new Label();
                        ((Label)frameworkElement).Content = roiParameter.RoiType;
                        #endregion
                    }
                    // The common bindings apply to any element deriving from DorderixROIBase and
                    // are attached after DataContext is set, so they resolve at once against the
                    // parameter. IsSelected is TwoWay, so selecting on screen marks the parameter,
                    // while Sign and TIsVisible use their default modes. The Label fallback fails
                    // this type test and gets none of them.
                    if (frameworkElement != null && frameworkElement is DorderixROIBase)
                    {
                        //同一绑定各个ROI 是否被选中属性
                        ((DorderixROIBase)frameworkElement).SetBinding(DorderixROIBase.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });
                        ((DorderixROIBase)frameworkElement).SetBinding(DorderixROIBase.SignProperty, "Sign");
                        ((DorderixROIBase)frameworkElement).SetBinding(DorderixROIBase.TIsVisibleProperty, "TIsVisible");
                    }
                    // Adding to the view, registration, counting and the one-shot and scale steps
                    // run only the first time a parameter object is seen. roiList is keyed by the
                    // parameter object itself.
                    if (!this.roiList.ContainsKey(obj))
                    {
                        // AddROIChild runs before the roiList entry is made. From here on, the
                        // parameter object maps to this element, so a later DrawRoi with the same
                        // object skips this whole block.
                        AddROIChild(frameworkElement);
                        this.roiList.Add(obj, frameworkElement);
                        // IsDrawOne works as a one-shot switch. The first newly added element
                        // turns it off and calls UnPrepareRawRoi once, and later elements in this
                        // call or later calls skip this until IsDrawOne is set again.
                        if (this.IsDrawOne)
                        {
                            this.IsDrawOne = false;
                            this.UnPrepareRawRoi();
                        }
                        // An existing Tag is kept, and only a null Tag takes the view's RoiTag. A
                        // parameter arriving with Tag null gets RoiTag, while one that already has
                        // a Tag keeps it.
                        if (roiParameter.Tag == null)
                        {
                            roiParameter.Tag = this.RoiTag;
                        }
                        // ChangeRoiCount runs once per newly registered parameter, after the Tag
                        // step, so it sees the parameter with its final Tag.
                        this.ChangeRoiCount(roiParameter);
                        // DoCallBack runs only when the element is a RectangleRoi and
                        // IsTrigerParamChange is true; if either is false, nothing is called.
                        if (frameworkElement is RectangleRoi && this.IsTrigerParamChange)
                        {
                            ((RectangleRoi)frameworkElement).DoCallBack();
                        }
                        // A viewScal of 0 skips the notification. Otherwise OnScaleChange fires
                        // right after each new element is added, so three new parameters in one
                        // call raise it three times with the same sfr and viewScal.
                        if (viewScal != 0)
                        {
                            // The null test keeps the call from throwing a NullReferenceException
                            // when nothing is subscribed to OnScaleChange.
                            if (OnScaleChange != null)
                            {
                                OnScaleChange(this.sfr, viewScal);
                            }
                        }
                    }
                }
            }
        }
    }
}
