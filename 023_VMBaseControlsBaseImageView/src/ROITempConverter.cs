/*
 * Maps a bound ROI data object to the control type that displays it and creates that control with
 * the data as its DataContext. The mapping comes from scanning one assembly for classes marked
 * with ROIDisplayForInterfaceTypeAttribute, which is done once and cached. The converter picks the
 * most specific IROI-derived interface the data implements before matching it to a control.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using VMBaseControls.Base.ImageView.ROI;

namespace VMBaseControls.Base.ImageView
{
    public class ROITempConverter : IValueConverter
    {
        /// <summary>
        /// Pairs of (control type, interface type) in the order GetTypes returns them; only types
        /// carrying the attribute are kept, so FirstOrDefault lookups take the earliest match in
        /// that order.
        /// </summary>
        private static List<Tuple<Type, Type>> _ControlTypeAndInterfaceDic = null;
        private static List<Tuple<Type, Type>> ControlTypeAndInterfaceDic
        {
            get
            {
                if (_ControlTypeAndInterfaceDic == null)
                {
                    _ControlTypeAndInterfaceDic = typeof(ROIItem).Assembly.GetTypes()
                        .Select(p => new Tuple<Type, Type>(p, p.GetCustomAttribute<ROIDisplayForInterfaceTypeAttribute>()?.InterfaceType))
                        .Where(p => p.Item2 != null).ToList();
                }
                return _ControlTypeAndInterfaceDic;
            }
        }

        public static Type GetControlTypeByInterfaceType(Type dataType)
        {
            Type interfaceType = null;
            var r = dataType.GetInterfaces().Where(p => typeof(VMControls.RenderInterface.IROI).IsAssignableFrom(p) && p != typeof(VMControls.RenderInterface.IROI));

            var nn = r.Count();
            if (nn == 1)
            {
                interfaceType = r.First();
            }
            else if (nn > 1)
            {
                // Picks the interface that inherits all the others, because its own interface list
                // holds IROI plus the other nn - 1 candidates. For data implementing IA : IROI and
                // IB : IA, r is {IA, IB} and nn is 2; IB's interfaces {IA, IROI} also count 2, so
                // IB is chosen.
                foreach (var i in r)
                {
                    var b = i.GetInterfaces().Where(p => typeof(VMControls.RenderInterface.IROI).IsAssignableFrom(p)).Count();
                    if (b == nn)
                    {
                        interfaceType = i;
                        break;
                    }

                }
            }

            // No single interface found, so the first control whose interface the data type
            // implements is taken.
            if (interfaceType != null)
            {
                var t = ControlTypeAndInterfaceDic.FirstOrDefault(p => p.Item2.Equals(interfaceType))?.Item1;
                if (t != null)
                    return t;
                else
                    throw new ArgumentNullException("Can't Find Display ROI Control Type");
            }
            else
            {
                var t = ControlTypeAndInterfaceDic.FirstOrDefault(p => p.Item2.IsAssignableFrom(dataType))?.Item1;
                if (t != null)
                    return t;
                else
                    throw new ArgumentNullException("Can't Find Display ROI Control Type");
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // WPF passes this placeholder item when a container is detached from its data, and no
            // control is built for it.
            if (value.ToString() == "{DisconnectedItem}")
                return null;

            Type controlType = GetControlTypeByInterfaceType(value.GetType());
            ROIControlBase n = Activator.CreateInstance(controlType) as ROIControlBase;

            (n as ROIControlBase).DataContext = value;

            return n;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
