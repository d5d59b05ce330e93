/*
 * ShapeItem is a DynamicItem that adds the pixel width and height of a source image as integer
 * dependency properties. Its constructor only loads the XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace VMBaseControls.Base.ImageView
{
    /// <summary>
    /// ShapeItem.xaml 的交互逻辑
    /// </summary>
    public partial class ShapeItem : DynamicItem
    {
        /// <summary>
        /// Defaults to 0 and has no change callback, so the value is only stored. A size of 0 is
        /// the case in which AnnularSectorShape.GetSegmentData returns null.
        /// </summary>
        public static readonly DependencyProperty ImageSourceWidthProperty =
             DependencyProperty.Register("ImageSourceWidth", typeof(int), typeof(ShapeItem), new PropertyMetadata(0));

        public int ImageSourceWidth
        {
            get
            {
                return (int)GetValue(ImageSourceWidthProperty);
            }
            set
            {
                SetValue(ImageSourceWidthProperty, value);
            }
        }

        /// <summary>
        /// Same default and behaviour as ImageSourceWidth, for the height.
        /// </summary>
        public static readonly DependencyProperty ImageSourceHeightProperty =
             DependencyProperty.Register("ImageSourceHeight", typeof(int), typeof(ShapeItem), new PropertyMetadata(0));

        public int ImageSourceHeight
        {
            get
            {
                return (int)GetValue(ImageSourceHeightProperty);
            }
            set
            {
                SetValue(ImageSourceHeightProperty, value);
            }
        }

        public ShapeItem()
        {
            InitializeComponent();
        }
    }
}
