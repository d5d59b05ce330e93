/*
 * Base class for image-view toolbar buttons, built on a radio button. Its Checked and Unchecked
 * events call the virtual PrepareRawRoi and UnPrepareRawRoi, which subclasses override to switch
 * the view's ROI mode, but only once ImageView has been set. Assigning ImageView also subscribes
 * to the view's ROI-count event. While the button is checked, each new tagged ROI is stamped with
 * ItemGroupName, older ROIs with the same tag are removed, and AfterRoiCountChanged is raised.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LanvoTo.ImageView;
using Apps.Interface;

namespace LanvoTo.Common
{
    public class ImageViewControlButton : RadioButton
    {
        public static readonly DependencyProperty ToolTipStringProperty =
            DependencyProperty.Register("ToolTipString", typeof(string), typeof(ImageViewControlButton), new PropertyMetadata(""));

        public virtual ImageViewController.BarItemenum Itemenum
        {
            get
            {
                // Subclasses must override this; reading it on the base type throws.
                throw new NotSupportedException();
            }
        }

        public event EventHandler AfterRoiCountChanged;

        private DorderixImageView imageView = null;

        public string ToolTipString
        {
            get
            {
                return (string)GetValue(ToolTipStringProperty);
            }
            set
            {
                SetValue(ToolTipStringProperty, value);
            }
        }

        public DorderixImageView ImageView
        {
            get
            {
                return imageView;
            }
            set
            {
                if (imageView != value)
                {
                    imageView = value;
                    OnImageViewChanged();
                }
            }
        }

        public virtual bool IsSimpleButton
        {
            get
            {
                return false;
            }
        }

        public string ItemGroupName { get; set; }

        public ImageViewControlButton()
        {
            Checked += ImageViewControlButton_Checked;
            Unchecked += ImageViewControlButton_Unchecked;
        }

        private void OnImageViewChanged()
        {
            if(ImageView != null)
            {
                ImageView.OnRoiCountChanged += OnRoiCountChanged;
            }
        }

        protected virtual void OnRoiCountChanged(object Roi, EventArgs e = null)
        {
            // A button that is not checked ignores ROI changes, so only the active tool tags and
            // prunes ROIs.
            if(IsChecked == true)
            {
                var roiParameter = Roi as ITag;
                if(roiParameter != null)
                {
                    // The tag is written even when ItemGroupName is null or empty, but pruning
                    // only happens for a non-empty name. For example, with the name "A", a new ROI
                    // replaces the earlier "A" ROI, leaving one per group.
                    roiParameter.Tag = ItemGroupName;
                    if(!string.IsNullOrEmpty(ItemGroupName))
                    {
                        if(ImageView != null)
                        {
                            var RoiList = ImageView.RoiList.OfType<ITag>();
                            // ToList collects the matches before removal, so RoiList is not
                            // changed while the query over it is still being enumerated.
                            var DeleteRois = RoiList.Where(p => p != Roi && p.Tag == roiParameter.Tag).ToList();
                            foreach(var item in DeleteRois)
                            {
                                ImageView.RoiList.Remove(item);
                            }
                        }
                    }
                }

                // Raised for each ROI change while checked, even when the ROI does not implement
                // ITag.
                if(AfterRoiCountChanged != null)
                {
                    AfterRoiCountChanged(this, null);
                }
            }
        }

        private void ImageViewControlButton_Unchecked(object sender, RoutedEventArgs e)
        {
            if(ImageView != null)
            {
                UnPrepareRawRoi();
            }
        }

        private void ImageViewControlButton_Checked(object sender, RoutedEventArgs e)
        {
            if(ImageView != null)
            {
                PrepareRawRoi();
            }
        }

        protected virtual void UnPrepareRawRoi()
        {
            ImageView.UnPrepareRawRoi();
        }

        protected virtual void PrepareRawRoi()
        {
            ImageView.UnPrepareRawRoi();
        }
    }
}
