/*
 * Lets XAML set up a binding through one attached string property written as "property:path". When
 * the string changes, "Property" is appended to the property name. The matching static
 * DependencyProperty field is then found by reflection on the element's runtime type, climbing
 * base types if needed. A two-way binding to the path is set on that element.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace VMBaseControls
{
    /// <summary>
    /// 通过字符串设置Binding。格式为"属性名:绑定路径",冒号前表示设置的那个属性,冒号后表示所绑定的字段。
    /// </summary>
    public class AttachBinding : DependencyObject
    {
        public static readonly DependencyProperty BindingStringProperty =
          DependencyProperty.RegisterAttached("BindingString",
          typeof(string), typeof(AttachBinding), new PropertyMetadata(DoChangeColorBinding));
        static void DoChangeColorBinding(DependencyObject d,
          DependencyPropertyChangedEventArgs e)
        {
            //设置那个属性 设置属性字段
            if (e.NewValue == null) return;
            // Example: "Text:UserName" splits into "Text" and "UserName". With more colons, any
            // parts after the second are dropped. A null value returns early above, so clearing
            // the string keeps any binding already set.
            string[] str = e.NewValue.ToString().Split(':');
            // A string with no colon gives one part and is ignored.
            if (str.Length > 1)
            {
                // "Text" becomes "TextProperty", which is looked up on the runtime type of d and
                // then its base types.
                DependencyProperty gssx = GetFieldByName(d, str[0] + "Property") as DependencyProperty;
                // An unknown property name resolves to null, so nothing is bound.
                if (gssx != null)
                {
                    (d as FrameworkElement).SetBinding(gssx, new Binding(str[1]) { Mode = BindingMode.TwoWay });
                }
            }
        }
        /// <summary>
        /// 获取某个对象上的某个依赖属性
        /// </summary>
        /// <param name="obj">对象</param>
        /// <param name="Name">字段</param>
        /// <returns></returns>
        public static object GetFieldByName(object obj, string Name)
        {
            return obj.GetDependencyProperty<object>(Name);
        }
        /// <summary>
        /// Unlike the object overload, this searches public and non-public fields of the given type
        /// and then its bases. It stops at the first non-null DependencyProperty and returns null
        /// once a type has no base.
        /// </summary>
        public static object GetFieldByName(Type type, string Name)
        {
            while (true)
            {
                FieldInfo cs = type.GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance |
                 BindingFlags.Public).SingleOrDefault(P => P.Name.Equals(Name));
                DependencyProperty dp = cs != null ? (DependencyProperty)cs.GetValue(null) : null;
                if (dp != null) return dp;

                if (type.BaseType == null) return null;
                type = type.BaseType;
            }
        }


        public static double GetBindingString(DependencyObject obj)
        {
            return 0;
        }

        public static void SetBindingString(DependencyObject obj, double value)
        {

        }
    }

    //支持扩展属性
    public static class DependencyPropertyExtensions
    {
        public static DependencyProperty GetDependencyProperty<T>(this T source, string dpName)
            where T : class
        {
            Type sourceType = source.GetType();
            return GetDependencyProperty(sourceType, dpName);

        }

        private static DependencyProperty GetDependencyProperty(Type type, string name)
        {
            while (true)
            {
                // Only public static fields match, by exact case-sensitive name. The loop climbs
                // base types until one has no base, then gives null.
                FieldInfo fieldInfo = type.GetField(name, BindingFlags.Public | BindingFlags.Static);
                var dependencyProperty = fieldInfo != null ? (DependencyProperty)fieldInfo.GetValue(null) : null;
                if (dependencyProperty != null) return dependencyProperty;
                if (type.BaseType == null) return null;
                type = type.BaseType;
            }
        }
    }
}
