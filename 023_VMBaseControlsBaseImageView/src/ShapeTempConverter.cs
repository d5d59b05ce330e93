/*
 * Creates the display control for shape data. It matches the one IShape-derived interface the data
 * implements against classes marked with ShapeDisplayForInterfaceTypeAttribute, found by a cached
 * scan of the assembly that defines ROIItem. Any failure yields null instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using VMBaseControls.Base.ImageView.Shape;

namespace VMBaseControls.Base.ImageView
{
    public class ShapeTempConverter : IValueConverter
    {
        private static List<Tuple<Type, Type>> _ControlTypeAndInterfaceDic = null;
        private static List<Tuple<Type, Type>> ControlTypeAndInterfaceDic
        {
            get
            {
                if (_ControlTypeAndInterfaceDic == null)
                {
                    _ControlTypeAndInterfaceDic = typeof(ROIItem).Assembly.GetTypes()
                        .Select(p => new Tuple<Type, Type>(p, p.GetCustomAttribute<ShapeDisplayForInterfaceTypeAttribute>()?.InterfaceType))
                        .Where(p => p.Item2 != null).ToList();
                }
                return _ControlTypeAndInterfaceDic;
            }
        }

        public static Type GetControlTypeByInterfaceType(Type dataType)
        {
            // SingleOrDefault throws when the data implements more than one IShape-derived
            // interface and yields null when it implements none; both cases end as a null result
            // in Convert.
            Type interfaceType = dataType.GetInterfaces().SingleOrDefault(p => typeof(VMControls.RenderInterface.IShape).IsAssignableFrom(p) && p != typeof(VMControls.RenderInterface.IShape));
            if (interfaceType != null)
            {
                var t = ControlTypeAndInterfaceDic.FirstOrDefault(p => p.Item2.Equals(interfaceType))?.Item1;
                if (t != null)
                    return t;
                else
                    return null;
            }
            else
            {
                return null;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return null;

                if (value.ToString() == "{DisconnectedItem}")
                    return null;

                Type controlType = GetControlTypeByInterfaceType(value.GetType());
                // A null control type makes CreateInstance throw, and the catch below turns that
                // into a null result, as it does for any other failure in building the control.
                return Activator.CreateInstance(controlType);
            }
            catch  { }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one-way only.
            throw new NotImplementedException();
        }
    }
}
