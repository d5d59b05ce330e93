using Apps.UIHelper.Extern;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VMBaseControls.Base.ImageView.ROI;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView
{
    /// <summary>
    /// The image view: shows ImageDataSource fitted into the control, the result shapes of
    /// ShapeList over it, and the editable ROIs of ROIList on top. PrepareRawRoi makes the next
    /// press on the view draw a new ROI of the given data type.
    /// Template parts: "host" (the image-sized area) and "roiPage" (the ROIItemsPage).
    /// </summary>
    public class ImageViewBox : Control, IImageViewBox
    {
        static ImageViewBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageViewBox), new FrameworkPropertyMetadata(typeof(ImageViewBox)));
            FocusableProperty.OverrideMetadata(typeof(ImageViewBox), new FrameworkPropertyMetadata(true));
        }

        public ImageViewBox()
        {
            ROIList = new ObservableCollection<IROI>();
            ShapeList = new ObservableCollection<object>();
        }

        public event EventHandler<RoiEventArgs> RoiAddEvent;
        public event EventHandler<RoiEventArgs> RoiDeleteEvent;
        public event EventHandler<RoiEventArgs> RoiSelectedEvent;
        public event Action<IImageData, IImageData> ImageSourceChangeEvent;
        /// <summary>
        /// Declared for the interface; nothing in this view raises it.
        /// </summary>
        public event Action UpdateRoiEvent;
        public event Action RoiVisibleChangedEvent;

        #region Properties

        public ObservableCollection<IROI> ROIList
        {
            get { return (ObservableCollection<IROI>)GetValue(ROIListProperty); }
            set { SetValue(ROIListProperty, value); }
        }
        public static readonly DependencyProperty ROIListProperty =
            DependencyProperty.Register("ROIList", typeof(ObservableCollection<IROI>), typeof(ImageViewBox), new PropertyMetadata(null, OnROIListChanged));

        private static void OnROIListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as ImageViewBox;
            if (e.OldValue is ObservableCollection<IROI> old)
                old.CollectionChanged -= box.ROIList_CollectionChanged;
            if (e.NewValue is ObservableCollection<IROI> list)
                list.CollectionChanged += box.ROIList_CollectionChanged;
        }

        /// <summary>
        /// Every ROI added to or removed from ROIList is reported, whether drawn, deleted with the
        /// Delete key or changed by code.
        /// </summary>
        private void ROIList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (var item in e.OldItems)
                    RoiDeleteEvent?.Invoke(this, new RoiEventArgs(item));
            if (e.NewItems != null)
                foreach (var item in e.NewItems)
                    RoiAddEvent?.Invoke(this, new RoiEventArgs(item));
        }

        /// <summary>
        /// Result shapes shown under the ROIs (see DrawShapeHelper.DrawShapes).
        /// </summary>
        public ObservableCollection<object> ShapeList
        {
            get { return (ObservableCollection<object>)GetValue(ShapeListProperty); }
            set { SetValue(ShapeListProperty, value); }
        }
        public static readonly DependencyProperty ShapeListProperty =
            DependencyProperty.Register("ShapeList", typeof(ObservableCollection<object>), typeof(ImageViewBox), new PropertyMetadata(null));

        public IImageData ImageDataSource
        {
            get { return (IImageData)GetValue(ImageDataSourceProperty); }
            set { SetValue(ImageDataSourceProperty, value); }
        }
        public static readonly DependencyProperty ImageDataSourceProperty =
            DependencyProperty.Register("ImageDataSource", typeof(IImageData), typeof(ImageViewBox), new PropertyMetadata(null, OnImageDataSourceChanged));

        private static void OnImageDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as ImageViewBox;
            var image = e.NewValue as IImageData;
            box.ImageSource = box.convertor.BuiltImageSourceA(image);
            box.ImageSourceWidth = image?.Width ?? 0;
            box.ImageSourceHeight = image?.Height ?? 0;
            box.ImageSourceChangeEvent?.Invoke(e.OldValue as IImageData, image);
        }

        private readonly Apps.BaseData.Byte2ImageSource convertor = new Apps.BaseData.Byte2ImageSource();

        /// <summary>
        /// The displayed bitmap of ImageDataSource.
        /// </summary>
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageViewBox), new PropertyMetadata(null));

        public int ImageSourceWidth
        {
            get { return (int)GetValue(ImageSourceWidthProperty); }
            set { SetValue(ImageSourceWidthProperty, value); }
        }
        public static readonly DependencyProperty ImageSourceWidthProperty =
            DependencyProperty.Register("ImageSourceWidth", typeof(int), typeof(ImageViewBox), new PropertyMetadata(0, OnImageSizeChanged));

        public int ImageSourceHeight
        {
            get { return (int)GetValue(ImageSourceHeightProperty); }
            set { SetValue(ImageSourceHeightProperty, value); }
        }
        public static readonly DependencyProperty ImageSourceHeightProperty =
            DependencyProperty.Register("ImageSourceHeight", typeof(int), typeof(ImageViewBox), new PropertyMetadata(0, OnImageSizeChanged));

        private static void OnImageSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ImageViewBox).UpdateScale();
        }

        /// <summary>
        /// Control units per image pixel of the fitted image.
        /// </summary>
        public double ControlToImageRadio
        {
            get { return (double)GetValue(ControlToImageRadioProperty); }
            set { SetValue(ControlToImageRadioProperty, value); }
        }
        public static readonly DependencyProperty ControlToImageRadioProperty =
            DependencyProperty.Register("ControlToImageRadio", typeof(double), typeof(ImageViewBox), new PropertyMetadata(1d));

        /// <summary>
        /// Magnification of the view; line widths are divided by it. The view does not zoom, so it
        /// stays 1 unless set.
        /// </summary>
        public double ThicknessScale
        {
            get { return (double)GetValue(ThicknessScaleProperty); }
            set { SetValue(ThicknessScaleProperty, value); }
        }
        public static readonly DependencyProperty ThicknessScaleProperty =
            DependencyProperty.Register("ThicknessScale", typeof(double), typeof(ImageViewBox), new PropertyMetadata(1d));

        /// <summary>
        /// ROI显示状态
        /// </summary>
        public bool ROIVisible
        {
            get { return (bool)GetValue(ROIVisibleProperty); }
            set { SetValue(ROIVisibleProperty, value); }
        }
        public static readonly DependencyProperty ROIVisibleProperty =
            DependencyProperty.Register("ROIVisible", typeof(bool), typeof(ImageViewBox), new PropertyMetadata(true, OnROIVisibleChanged));

        private static void OnROIVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ImageViewBox).RoiVisibleChangedEvent?.Invoke();
        }

        /// <summary>
        /// 多ROI匹配检测模块标识—UI区分
        /// </summary>
        public bool IsMulRolModule { get; set; }

        /// <summary>
        /// True while an ROI is being drawn; presses then belong to the drawing.
        /// </summary>
        public bool IsDrawingOfROI
        {
            get { return (bool)GetValue(IsDrawingOfROIProperty); }
            set { SetValue(IsDrawingOfROIProperty, value); }
        }
        public static readonly DependencyProperty IsDrawingOfROIProperty =
            DependencyProperty.Register("IsDrawingOfROI", typeof(bool), typeof(ImageViewBox), new PropertyMetadata(false));

        #endregion

        #region Drawing

        private Type prepareRoiType;
        private ROIUseType prepareUseType = ROIUseType.Other;
        private FrameworkElement host;
        private ROIItemsPage roiPage;

        /// <summary>
        /// The next left press on the view starts drawing an ROI of roiType; existing ROIs take no
        /// input until UnPrepareRawRoi. The drawn ROI gets useType and is added to ROIList.
        /// </summary>
        public void PrepareRawRoi(Type roiType, ROIUseType useType = ROIUseType.Other)
        {
            prepareRoiType = roiType;
            prepareUseType = useType;
            if (roiPage != null)
                roiPage.IsHitTestVisibleOfHost = roiType == null;
        }

        public void UnPrepareRawRoi()
        {
            prepareRoiType = null;
            if (roiPage != null)
                roiPage.IsHitTestVisibleOfHost = true;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (roiPage != null)
            {
                roiPage.MouseLeftButtonDown -= RoiPage_MouseLeftButtonDown;
                roiPage.PreviewMouseLeftButtonDown -= RoiPage_PreviewMouseLeftButtonDown;
                roiPage.DrawSubstituteComplete -= RoiPage_DrawSubstituteComplete;
            }
            host = Template.FindName("host", this) as FrameworkElement;
            roiPage = Template.FindName("roiPage", this) as ROIItemsPage;
            if (roiPage != null)
            {
                roiPage.MouseLeftButtonDown += RoiPage_MouseLeftButtonDown;
                roiPage.PreviewMouseLeftButtonDown += RoiPage_PreviewMouseLeftButtonDown;
                roiPage.DrawSubstituteComplete += RoiPage_DrawSubstituteComplete;
                roiPage.IsHitTestVisibleOfHost = prepareRoiType == null;
            }
            UpdateScale();
        }

        private void RoiPage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (prepareRoiType == null || IsDrawingOfROI)
                return;
            ROIControlBase.Draw(roiPage, prepareRoiType);
            e.Handled = true;
        }

        private void RoiPage_DrawSubstituteComplete(object sender, ObjectEventArgs e)
        {
            IsDrawingOfROI = false;
            if (e.Param is IROI roi)
            {
                roi.UseType = prepareUseType;
                ROIList?.Add(roi);
            }
        }

        /// <summary>
        /// A press on an ROI selects it alone and reports it; a press beside all ROIs clears the
        /// selection.
        /// </summary>
        private void RoiPage_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Focus();
            if (prepareRoiType != null || IsDrawingOfROI || ROIList == null)
                return;
            var element = e.OriginalSource as DependencyObject;
            var control = element as ROIControlBase ?? element?.GetParent<ROIControlBase>();
            var selected = control?.DataContext as IROI;
            foreach (var roi in ROIList)
                roi.IsSelected = roi == selected;
            if (selected != null)
                RoiSelectedEvent?.Invoke(this, new RoiEventArgs(selected));
        }

        /// <summary>
        /// Delete removes the selected ROIs.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key != Key.Delete || ROIList == null || IsDrawingOfROI)
                return;
            foreach (var roi in ROIList.Where(p => p.IsSelected).ToList())
                ROIList.Remove(roi);
            e.Handled = true;
        }

        #endregion

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateScale();
        }

        /// <summary>
        /// Fits the image into the control with its aspect kept; the host area gets the fitted size.
        /// </summary>
        private void UpdateScale()
        {
            if (host == null || ImageSourceWidth <= 0 || ImageSourceHeight <= 0 || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            double radio = Math.Min(ActualWidth / ImageSourceWidth, ActualHeight / ImageSourceHeight);
            ControlToImageRadio = radio;
            host.Width = ImageSourceWidth * radio;
            host.Height = ImageSourceHeight * radio;
        }
    }
}
