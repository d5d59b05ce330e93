/*
 * Extension helpers for WPF element trees. GetParentObject returns the logical parent where there
 * is one and otherwise falls back to the visual parent. TryFindParent repeats that step until it
 * meets an element of the requested type or runs out of parents. FindPointProperty and
 * GetDataContext hit-test a point and map the hit element to a typed ancestor or to its data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanvoTo.Controls
{
    /// <summary>
    /// 封装树形控件处理功能
    /// </summary>
    public static class TreeHelper
    {
        /// <summary>
        /// Starts from the parent, so the child itself is never returned even when it is a T. The
        /// recursion depth equals the number of ancestors climbed, and it returns null at the root.
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            // 尝试获取父元素 
            var parentObject = GetParentObject(child);
            // 没找到父元素 
            if (parentObject == null) return (default(T));
            // 是指定父元素类型 
            var parent = parentObject as T;
            if (parent != null)
            {
                return (parent);
            }
            // 递归向上寻找
            return (TryFindParent<T>(parentObject));
        }
        /// <summary>
        /// The nearest ancestor of type T, or null.
        /// </summary>
        public static T GetParentObject<T>(this DependencyObject child) where T : DependencyObject
        {
            return child.TryFindParent<T>();
        }


        /// <summary>
        /// Null in gives null out, so callers can chain the call freely.
        /// </summary>
        public static DependencyObject GetParentObject(this DependencyObject child)
        {
            if (child == null) return (null);

            //handle content element first
            var contentElement = child as ContentElement;
            // A content element is not a Visual, so it never falls through to VisualTreeHelper,
            // which accepts only visuals.
            if (contentElement != null)
            {
                var parent = ContentOperations.GetParent(contentElement);
                if (parent != null) return (parent);

                var fce = contentElement as FrameworkContentElement;
                return fce != null ? fce.Parent : (null);
            }

            //also try searching for parent in framework elements (such as DockPanel, etc)
            var fe = child as FrameworkElement;
            if (fe != null)
            {
                // A null logical parent, such as for an element inside a template, falls back to
                // the visual parent.
                var parent = fe.Parent;
                if (parent != null) return parent;
            }

            return (VisualTreeHelper.GetParent(child));
        }

        /// <summary>
        /// 根据位置找到指定控件的子项
        /// <typeparam name="T">控件类型 </typeparam>
        /// </summary>
        public static T FindPointProperty<T>(UIElement reference, Point point) where T : DependencyObject
        {
            // The point is relative to reference. The topmost hit is often a template part, so the
            // search walks up from it.
            var element = reference.InputHitTest(point) as DependencyObject;
            if (element == null) return (null);
            // Unlike TryFindParent, the hit element itself counts when it is already a T.
            if (element is T) return (T)element;
            return (TryFindParent<T>(element));
        }

        /// <summary>
        /// 根据位置获取节点数据 
        /// </summary>
        public static object GetDataContext(ItemsControl itemsControl, Point p)
        {
            object data = null;
            // DataContext is inherited, so a hit anywhere inside an item's template yields that
            // item's data. Nothing hit gives null.
            var element = itemsControl.InputHitTest(p) as FrameworkElement;
            if (element != null)
                data = element.DataContext;
            return data;
        }
    }
}
