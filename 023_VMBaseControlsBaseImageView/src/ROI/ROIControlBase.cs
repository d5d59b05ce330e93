using Apps.UIHelper.Extern;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// Base of the ROI editors: the shared state of a mouse drawing, the placement of the editor
    /// in its ContainerItem, and the image/control coordinate conversion.
    /// </summary>
    public class ROIControlBase : ROIControlFrame
    {
        #region Drawing

        /// <summary>
        /// Press position of the drawing, in control units of the ROIItemsPage.
        /// </summary>
        protected static Point mouseOffset;

        /// <summary>
        /// ROI data type the drawing creates.
        /// </summary>
        protected static Type drawRoiType;

        /// <summary>
        /// Set once the pointer has moved since the press.
        /// </summary>
        protected static bool IsMoved;

        /// <summary>
        /// The page the drawing happens on.
        /// </summary>
        protected static ROIItemsPage rOIItemsPage;

        /// <summary>
        /// Starts drawing a roiDataType on parent (an ROIItemsPage) through the static Draw of the
        /// editor that displays that type.
        /// </summary>
        public static void Draw(FrameworkElement parent, Type roiDataType)
        {
            Type controlType = ROITempConverter.GetControlTypeByInterfaceType(roiDataType);
            for (Type t = controlType; t != null && t != typeof(ROIControlBase); t = t.BaseType)
            {
                MethodInfo draw = t.GetMethod(nameof(Draw), BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly,
                    null, new[] { typeof(FrameworkElement), typeof(Type) }, null);
                if (draw != null)
                {
                    draw.Invoke(null, new object[] { parent, roiDataType });
                    return;
                }
            }
        }

        /// <summary>
        /// Records the page, the data type and the press position, and marks the view as drawing.
        /// </summary>
        protected static void BaseBeforeDraw(FrameworkElement parent, Type roiDataType)
        {
            rOIItemsPage = parent as ROIItemsPage;
            drawRoiType = roiDataType;
            IsMoved = false;
            mouseOffset = Mouse.GetPosition(parent);
            SetDrawing(parent, true);
        }

        /// <summary>
        /// Shows the preview on the page's substitute canvas and captures the mouse for the page.
        /// </summary>
        protected static void BaseAfterDraw(ROISubstitute substitute, FrameworkElement parent)
        {
            substitute.ControlToImageRadio = rOIItemsPage.ControlToImageRadio;
            rOIItemsPage.SubstituteHost?.Children.Add(substitute);
            parent.CaptureMouse();
        }

        /// <summary>
        /// Removes the preview and releases the mouse; a given roi is handed on as the drawn data.
        /// </summary>
        protected static void BaseFinishDraw(ROISubstitute substitute, FrameworkElement parent, object roi = null)
        {
            rOIItemsPage?.SubstituteHost?.Children.Remove(substitute);
            parent.ReleaseMouseCapture();
            SetDrawing(parent, false);
            if (roi != null)
                CompleteDraw(roi);
        }

        /// <summary>
        /// Hands the drawn data to the page, which raises DrawSubstituteComplete.
        /// </summary>
        protected static void CompleteDraw(object roi)
        {
            rOIItemsPage?.CompleteDrawSubstitute(roi);
        }

        private static void SetDrawing(FrameworkElement parent, bool drawing)
        {
            ImageViewBox box = parent.GetParent<ImageViewBox>();
            if (box != null)
                box.IsDrawingOfROI = drawing;
        }

        #endregion

        public ROIControlBase()
        {
            // The editor's DataContext is the IROI it edits; the scales come from the page.
            SetBinding(DataChangedCommandProperty, new Binding("DataChangedCommand"));
            SetBinding(IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.OneWay });
            RelativeSource page = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ImageViewItemsPage), 1);
            SetBinding(ThicknessScaleProperty, new Binding("ThicknessScale") { RelativeSource = page });
            SetBinding(ControlToImageRadioProperty, new Binding("ControlToImageRadio") { RelativeSource = page });
            Loaded += (s, e) => PlaceContainer();
        }

        /// <summary>
        /// Command of the ROI data, run with the data after each finished edit.
        /// </summary>
        public ICommand DataChangedCommand
        {
            get { return (ICommand)GetValue(DataChangedCommandProperty); }
            set { SetValue(DataChangedCommandProperty, value); }
        }
        public static readonly DependencyProperty DataChangedCommandProperty =
            DependencyProperty.Register("DataChangedCommand", typeof(ICommand), typeof(ROIControlBase), new PropertyMetadata(null));

        /// <summary>
        /// Top-left corner of the editor on the page, in control units; it places the ContainerItem
        /// that holds the editor.
        /// </summary>
        public Point ContainerPosition
        {
            get { return (Point)GetValue(ContainerPositionProperty); }
            set { SetValue(ContainerPositionProperty, value); }
        }
        public static readonly DependencyProperty ContainerPositionProperty =
            DependencyProperty.Register("ContainerPosition", typeof(Point), typeof(ROIControlBase), new PropertyMetadata(new Point(), OnContainerPositionChanged));

        private static void OnContainerPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ROIControlBase).PlaceContainer();
        }

        private void PlaceContainer()
        {
            ContainerItem item = this.GetParent<ContainerItem>();
            if (item != null)
                item.Position = ContainerPosition;
        }

        /// <summary>
        /// Image point to page point: the pixel centre (+0.5) scaled by ControlToImageRadio.
        /// </summary>
        public Point GetControlPoint(Point imagePoint)
        {
            return new Point((imagePoint.X + 0.5) * ControlToImageRadio, (imagePoint.Y + 0.5) * ControlToImageRadio);
        }

        /// <summary>
        /// Page point to image point, the inverse of GetControlPoint.
        /// </summary>
        public Point GetImagePoint(Point controlPoint)
        {
            return new Point(controlPoint.X / ControlToImageRadio - 0.5, controlPoint.Y / ControlToImageRadio - 0.5);
        }

        /// <summary>
        /// Resource by key from the element tree, the application, or this assembly's theme.
        /// </summary>
        public object GetResource(string key)
        {
            return TryFindResource(key) ?? ThemeResources[key];
        }

        private static ResourceDictionary themeResources;
        private static ResourceDictionary ThemeResources
        {
            get
            {
                if (themeResources == null)
                    themeResources = new ResourceDictionary() { Source = new Uri("/VMBaseControls;component/Themes/ROIColors.xaml", UriKind.Relative) };
                return themeResources;
            }
        }
    }
}
