/*
 * Looks up a dependency property by the name of its public static field on an object's runtime
 * type and its base types, returning null if none is found. BindingHelper uses it to resolve names
 * such as "IsEnabledProperty".
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace LanvoTo.Controls
{
    /// <summary>
    /// 依赖项桩扩展类
    /// </summary>
    public static class DependencyPropertyExtensions
    {
        /// <summary>
        /// 获取依赖项
        /// </summary>
        public static DependencyProperty GetDependencyProperty<T>(this T source, string dpName) where T : class
        {
            return GetDependencyProperty(source.GetType(), dpName);
        }

        private static DependencyProperty GetDependencyProperty(Type type, string name)
        {
            // GetField without FlattenHierarchy does not see static fields of base classes, so the
            // loop climbs the chain. For example, IsEnabledProperty on a ZoomInButton is found
            // only once the loop reaches UIElement.
            while (true)
            {
                //取对象属性的依赖项
                var finf = type.GetField(name, BindingFlags.Static | BindingFlags.Public);

                DependencyProperty p = finf != null ? (DependencyProperty)finf.GetValue(null) : null;

                if (p != null) return p;

                if (type.BaseType == null) return null;

                type = type.BaseType;
            }
        }
    }
}
