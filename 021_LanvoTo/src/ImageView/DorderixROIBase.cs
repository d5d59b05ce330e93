using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Bitmap = System.Drawing.Bitmap;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Base of the region editors shown on a DorderixImageView: the view (owner) or ROIContainer
    /// (ownerCanvas) they sit on, the drag state, and the selection, sign, visibility and label
    /// that DrawRoi binds to the region's parameter.
    /// </summary>
    public class DorderixROIBase : UserControl
    {
        private static ResourceDictionary roiDictionary;

        /// <summary>
        /// The sizes, brushes, styles and converters the editors look up (ROIDictionary.xaml).
        /// </summary>
        internal static ResourceDictionary RoiDictionary
        {
            get
            {
                if (roiDictionary == null)
                    roiDictionary = (ResourceDictionary)Application.LoadComponent(new Uri("/VM.PcUI;component/ImageView/ROIDictionary.xaml", UriKind.Relative));
                return roiDictionary;
            }
        }

        public DorderixROIBase()
        {
            Resources.MergedDictionaries.Add(RoiDictionary);
        }

        public DorderixImageView owner { get; set; }

        public Canvas ownerCanvas { get; set; }

        public FrameworkElement parent { get; set; }

        protected bool isDragging = false;

        public bool IsParamChanged { get; set; }

        /// <summary>
        /// Smallest handle move, in view units, that counts as a change (half a pixel).
        /// </summary>
        public double MinMoveDistance { get; set; } = 0.5;

        /// <summary>
        /// Stroke of the rubber-band shape shown while a new region is drawn.
        /// </summary>
        public static Brush SubstituteBrush { get; set; } = Brushes.LawnGreen;

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DorderixROIBase), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty SignProperty =
            DependencyProperty.Register("Sign", typeof(bool), typeof(DorderixROIBase), new PropertyMetadata(true));
        public bool Sign
        {
            get { return (bool)GetValue(SignProperty); }
            set { SetValue(SignProperty, value); }
        }

        public static readonly DependencyProperty TIsVisibleProperty =
            DependencyProperty.Register("TIsVisible", typeof(bool), typeof(DorderixROIBase), new PropertyMetadata(true, OnTIsVisibleChanged));
        public bool TIsVisible
        {
            get { return (bool)GetValue(TIsVisibleProperty); }
            set { SetValue(TIsVisibleProperty, value); }
        }

        private static void OnTIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var roi = (DorderixROIBase)d;
            roi.Visibility = roi.TIsVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        public static readonly DependencyProperty LableTextProperty =
            DependencyProperty.Register("LableText", typeof(string), typeof(DorderixROIBase), new PropertyMetadata(null));
        public string LableText
        {
            get { return (string)GetValue(LableTextProperty); }
            set { SetValue(LableTextProperty, value); }
        }

        public static readonly DependencyProperty ROITypeUIProperty =
            DependencyProperty.Register("ROITypeUI", typeof(ROITypeUIEnum), typeof(DorderixROIBase), new PropertyMetadata(ROITypeUIEnum.Cover));
        public ROITypeUIEnum ROITypeUI
        {
            get { return (ROITypeUIEnum)GetValue(ROITypeUIProperty); }
            set { SetValue(ROITypeUIProperty, value); }
        }

        /// <summary>
        /// Takes the view's region style (level, cover, circular defect).
        /// </summary>
        public void SetROITypeUI(ROITypeUIEnum roiTypeUI)
        {
            ROITypeUI = roiTypeUI;
        }

        /// <summary>
        /// When the view allows drag-copy, a press starts dragging a copy of this region: the drop
        /// (DorderixImageView VGrid_Drop) receives a Button whose Tag is { parameter, grab point }.
        /// Returns true when the press was taken for that.
        /// </summary>
        public bool DoDragROI(MouseButtonEventArgs e)
        {
            if (owner == null || !owner.DragCopyEanble || DataContext == null)
                return false;
            var carrier = new Button { Tag = new object[] { DataContext, e.GetPosition(this) } };
            DragDrop.DoDragDrop(this, new DataObject(typeof(Button), carrier), DragDropEffects.Copy);
            e.Handled = true;
            return true;
        }

        public static Bitmap GetRotateImage(Bitmap sr, int angle)
        {
            return VMBaseControls.Base.ImageView.ROI.ROIControlFrame.GetRotateImage(sr, angle);
        }
    }
}
