/*
 * Extension helpers that read and write public properties by name through reflection, walking
 * dotted paths such as "Group.GroupName" one level at a time, plus a visual-tree search for an
 * ancestor of a given type. The public by-name methods split the path and call the private
 * single-level helpers. Those helpers match a public property by exact, case-sensitive name, and
 * do nothing or return null when no property matches.
 */
using System;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Apps.Data
{
    public static class CommonLibExtensions
    {
        /// <summary>
        /// Win32 imports exposed publicly so callers can re-parent, move, show or message native
        /// windows by handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetParent")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", EntryPoint = "MoveWindow", CharSet = CharSet.Auto)]
        public static extern int MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool BRePaint);

        [DllImport("user32.dll", EntryPoint = "ShowWindow", CharSet = CharSet.Auto)]
        public static extern int ShowWindow(IntPtr hwnd, int nCmdShow);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        public static void SetPropertyValueByName(this object target, string PropertyName, object value)
        {
            if (!PropertyName.Contains("."))
            {
                SetPropertyValue(target, PropertyName, value);
            }
            else
            {
                // The loop reads each segment before the last, so for "Group.GroupName" it reads
                // Group from target and then sets GroupName on that object; a null intermediate
                // makes the next lookup throw, unwrapped.
                string[] names = PropertyName.Split('.');

                object v = target;
                foreach (string name in names)
                {
                    if (names.Last() == name)
                    {
                        continue;
                    }

                    v = GetPropertyValue(v, name);
                }

                SetPropertyValue(v, names.Last(), value);
            }
        }
        private static void SetPropertyValue(object target, string PropertyName, object value)
        {
            // A DynamicObject first receives the value through TrySetMember; the reflection lookup
            // below still runs, and has an effect only if the runtime type declares a matching
            // public property.
            if (target is DynamicObject)
            {
                (target as DynamicObject).TrySetMember(new VmSetMemberBinder(PropertyName, false), value);
            }

            var properties = target.GetType().GetProperties();
            var type = properties.FirstOrDefault(p => p.Name == PropertyName);
            if (type != null)
            {
                // A string is parsed with the property type's converter in the invariant culture,
                // so "1.5" becomes 1.5 for a double property under any current culture; other
                // values are assigned as they are.
                if (value is string strValue)
                {
                    var converter = TypeDescriptor.GetConverter(type.PropertyType);
                    if (converter.CanConvertFrom(typeof(string)))
                    {
                        var common = converter.ConvertFromInvariantString(strValue);
                        type.SetValue(target, common);
                    }
                    else
                    {
                        type.SetValue(target, value);
                    }

                }
                else
                {
                    type.SetValue(target, value);
                }
            }

        }

        /// <summary>
        /// 获取属性值
        /// </summary>
        /// <param name="target">对象</param>
        /// <param name="PropertyName">属性名称,可以通过"."一次获取内部信息，例如：Group.GroupName表示获取Group类中GroupName属性的信息</param>
        /// <returns></returns>
        public static object GetPropertyValueByName(this object target, string PropertyName)
        {
            // Any failure, such as a null object partway along the path, is rethrown as a plain
            // Exception carrying the path and the inner error text.
            try
            {
                if (!PropertyName.Contains("."))
                {
                    return GetPropertyValue(target, PropertyName);
                }
                else
                {
                    string[] names = PropertyName.Split('.');

                    object v = target;
                    foreach (string name in names)
                    {
                        if (name == names.Last())
                        {
                            return GetPropertyValue(v, name);
                        }

                        v = GetPropertyValue(v, name);
                    }

                    return v;
                }

            }
            catch (Exception ex)
            {
                throw new Exception("获取属性值：" + PropertyName + "失败,原因" + ex.ToString());
            }

        }
        private static object GetPropertyValue(object target, string PropertyName)
        {
            var properties = target.GetType().GetProperties();
            var type = properties.FirstOrDefault(p => p.Name == PropertyName);
            if (type != null)
            {
                return type.GetValue(target);
            }

            return null;
        }
        /// <summary>
        /// Starts at the parent of obj, not obj itself, and climbs until an element of type T is
        /// found; returns null after reaching the root.
        /// </summary>
        public static T GetParentObject<T>(DependencyObject obj) where T : FrameworkElement
        {
            DependencyObject parent = VisualTreeHelper.GetParent(obj);

            while (parent != null)
            {
                if (parent is T)
                {
                    return (T)parent;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

    }
}
