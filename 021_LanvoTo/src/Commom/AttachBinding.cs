/*
 * Turns an attached string of the form "Property:Path" into a two-way binding on the element it is
 * set on. When the attached value changes, the callback splits it at the colon. It resolves the
 * first part plus "Property" to a dependency property through DependencyPropertyExtensions, then
 * binds that property to the path in the second part. A second GetFieldByName overload walks a
 * type and its base types by reflection for any field with the given name.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace LanvoTo.Commom
{
    public class AttachBinding : DependencyObject
    {
        /// <summary>
        /// Setting this attached value is what creates the binding; the stored string has no other
        /// effect.
        /// </summary>
        public static readonly DependencyProperty BindingStringProperty = DependencyProperty
                                                                            .RegisterAttached("BindingString", typeof(string),
                                                                            typeof(AttachBinding), new PropertyMetadata(DoChangeColorBinding));

        /// <summary>
        /// Example: "Text:UserName" looks up TextProperty on d's type or a base type and binds it
        /// two-way to the path UserName on the element's data context. Null values and strings
        /// without a colon are ignored, and any parts after a second colon are dropped.
        /// </summary>
        private static void DoChangeColorBinding(
      DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) return;
            var strs = e.NewValue.ToString().Split(':');
            if (strs.Length > 1)
            {
                var dp = GetFieldByName(d, strs[0] + "Property") as DependencyProperty;
                if (dp != null)
                {
                    (d as FrameworkElement).SetBinding(dp, new Binding(strs[1]) { Mode = BindingMode.TwoWay });
                }
            }
        }


        public static object GetFieldByName(object obj, string Name)
        {
           return  DependencyPropertyExtensions.GetDependencyProperty(obj, Name);
        }

        public static object GetFieldByName(System.Type type, string Name)
        {


            // GetFields without FlattenHierarchy leaves out static fields declared on base
            // classes, so the loop climbs BaseType until it finds one or reaches a type with no
            // base.
            while (true)
            {
                var finf = type.GetFields(
                    BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .SingleOrDefault(P => P.Name.Equals(Name));

                DependencyProperty p = finf != null ? (DependencyProperty)finf.GetValue(null) : null;

                if (p != null) return p;

                if (type.BaseType == null) return null;

                type = type.BaseType;
            }


        }

        public static string GetBindingString(DependencyObject obj)
        {
            return (string)obj.GetValue(BindingStringProperty);
        }

        public static void SetBindingString(DependencyObject obj, string value)
        {
            obj.SetValue(BindingStringProperty, value);
        }
    }
}
