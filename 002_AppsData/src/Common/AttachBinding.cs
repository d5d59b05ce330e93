/*
 * Lets XAML bind a dependency property by name through one attached string of the form
 * "Property:Path". When that string changes, the callback splits it, appends "Property" to the
 * first part, finds that static DependencyProperty field by reflection on the element's type and
 * its base classes, and sets a two-way binding to the path in the second part.
 */
using Apps.Localization;
using System;
using System.Linq;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Data;

namespace Apps.Data.Common
{
    /// <summary>
    /// 用于解析高级附加属性
    /// 绑定高级附加属性的数组
    /// </summary>
    public class AttachBinding : DependencyObject
    {
        //带有:的字符串绑定         
        public static readonly DependencyProperty BindingStringProperty =
      DependencyProperty.RegisterAttached("BindingString", typeof(string), typeof(AttachBinding), new PropertyMetadata(new PropertyChangedCallback(DoChangeColorBinding)));


        /// <summary>
        /// Runs whenever BindingString changes. For example, "Text:UserName" on a TextBox looks up
        /// TextProperty and binds it two-way to UserName on the current DataContext.
        /// </summary>
        private static void DoChangeColorBinding(
    DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) return;
            //获取字符串
            string[] items = e.NewValue.ToString().Split(':');
            // Any other split count leaves the element unchanged, such as a value with no colon or
            // "A:B:C".
            if (items.Length == 2)
            {
                //创建绑定              
                var property = GetFieldByName(d, items[0] + "Property") as DependencyProperty;
                // No binding is made if neither the type nor any base type has a matching public
                // static field.
                if (property != null)
                {
                    (d as FrameworkElement).SetBinding(property, new Binding(items[1]) { Mode = BindingMode.TwoWay });

                }


            }


        }

        /// <summary>
        /// Searches only public static fields, through the extension method, starting at the
        /// runtime type of obj.
        /// </summary>
        public static object GetFieldByName(object obj, string Name)
        {
            return obj.GetDependencyProperty(Name);
        }


        //反射获取dp 自动调用控件的反射方式
        public static object GetFieldByName(Type type, string Name)
        {
            //查找匹配的字段
            var field = type.GetFields(System.Reflection.BindingFlags.Instance |               // 实例
                                    System.Reflection.BindingFlags.Static |                  // 静态
                                    System.Reflection.BindingFlags.Public |                  // public
                                    System.Reflection.BindingFlags.NonPublic)                 // 非public
                                    .SingleOrDefault(P => P.Name.Equals(Name));
            // Unlike the instance overload, this search also covers non-public and instance fields
            // of the given type. A matched field is read with a null target.
            var dp = field != null ? (DependencyProperty)field.GetValue(null) : null;

            if (dp != null)
            {
                return dp;
            }
            else
            {
                //反射不到往基类里面看看
                if (type.BaseType == null)
                {
                    return null;
                }
                else
                {
                    // Walks up the inheritance chain until a match is found or object is reached,
                    // whose BaseType is null.
                    return GetFieldByName(type.BaseType, Name);
                }
            }

        }


        /// <summary>
        /// The getter always returns 0 and the setter stores nothing, so the string reaches this
        /// class only through the change callback.
        /// </summary>
        public static double GetBindingString(DependencyObject obj)
        {
            return 0d;
        }

        public static void SetBindingString(DependencyObject obj, double value)
        {
        }
    }


    public static class DependencyPropertyExtensions
    {
        /// <summary>從依賴屬性的所屬類別取得執行個體</summary>
        /// <typeparam name="T">依賴屬性的所屬類別</typeparam>
        /// <param name="source">依賴屬性的所屬類別</param>
        /// <param name="dpName">依賴屬性的名字</param>
        /// <returns>定義好的依賴屬性執行個體</returns>
        public static DependencyProperty GetDependencyProperty<T>(
            this T source,
            string dpName) where T : class
        {
            return GetDependencyProperty(source.GetType(), dpName);

        }

        /// <summary>利用 Reflection 取得執行個體</summary>
        private static DependencyProperty GetDependencyProperty(Type type, string name)
        {
            var field = type.GetField(
                name,
                System.Reflection.BindingFlags.Static
                | System.Reflection.BindingFlags.Public);
            var dp = field != null ? (DependencyProperty)field.GetValue(null) : null;

            if (dp != null) return dp;
            else
            {
                if (type.BaseType == null) return null;
                else
                    return GetDependencyProperty(type.BaseType, name);
            }
        }
    }
}
