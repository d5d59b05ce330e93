/*
 * Defines an attached integer property that any dependency object can carry, read and written
 * through the static get and set pair.
 */
using System.Windows;

namespace VMBaseControls.Base.ImageView.ROI
{
    public class PolygonROIAttach
    {
        /// <summary>
        /// Defaults to -1 on objects where it was never set.
        /// </summary>
        public static readonly DependencyProperty CustomMaxPointNumProperty
               = DependencyProperty.RegisterAttached("CustomMaxPointNum", typeof(int), typeof(PolygonROIAttach), new PropertyMetadata(-1));

        public static int GetCustomMaxPointNum(DependencyObject obj)
        {
            return (int)obj.GetValue(CustomMaxPointNumProperty);
        }

        public static void SetCustomMaxPointNum(DependencyObject obj, int value)
        {
            obj.SetValue(CustomMaxPointNumProperty, value);
        }
    }
}
