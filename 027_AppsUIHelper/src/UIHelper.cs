using System.Windows;
using System.Windows.Media;

namespace Apps.UIHelper.Extern
{
    /// <summary>
    /// Tree helpers for controls that look up the element hosting them.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Nearest ancestor of type T, walking the visual tree (the logical tree where an element
        /// has no visual parent); null when there is none.
        /// </summary>
        public static T GetParent<T>(this DependencyObject obj) where T : DependencyObject
        {
            DependencyObject current = obj;
            while (current != null)
            {
                DependencyObject next = current is Visual || current is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(current) : null;
                current = next ?? LogicalTreeHelper.GetParent(current);
                if (current is T found)
                    return found;
            }
            return null;
        }
    }
}
