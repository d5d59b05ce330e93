/*
 * Binding helpers. A template selector picks one of two data templates from an item's Type
 * property. Two multi-value converters turn doubles into whole-number display values and map edits
 * back. Each converter stores the inputs of its last Convert call in fields. ConvertBack uses them
 * to hand back the original unrounded inputs when the edited value still truncates to the same
 * integer, so an instance carries state between calls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Apps.XmlUI
{
    public class MyDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            object obj = item as object;
            DataTemplate dt = null;
            if (obj != null && element != null)
            {
                // Every item must expose a public property named Type with a non-null value, read
                // by reflection. Only the text "PointF" selects the PointFParam resource; anything
                // else selects ParamObject, and FindResource throws if the key is missing.
                if (obj.GetType().GetProperty("Type").GetValue(obj).ToString() == "PointF")
                    dt = element.FindResource("PointFParam") as DataTemplate;
                else
                    dt = element.FindResource("ParamObject") as DataTemplate;
            }
            return dt;
        }
    }


    public class RadiusConverter : IMultiValueConverter
    {
        private double radius = 0;
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // While the bound source is still unset, a plain 0 is returned instead of a converted
            // value.
            if (values[0] == DependencyProperty.UnsetValue)
                return 0;
            else
            {
                radius = System.Convert.ToDouble(values[0]);
                // Convert.ToInt32 rounds to the nearest integer, with halves going to even. For
                // example, a radius of 2.3 doubles to 4.6 and is shown as 5.
                int value = System.Convert.ToInt32(radius * 2);
                return (double)value;
            }

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            double doubleValue = System.Convert.ToDouble(value);
            // Compares truncated integers against the radius cached by Convert. With a cached
            // radius of 2.3, an incoming 4 matches (4 == 4) and returns 2.3 unchanged, while an
            // incoming 7 returns 3.5.
            int intNum = (int)(radius * 2);
            if (intNum == (int)doubleValue)
            {
                return new object[] { radius };
            }
            else
            {
                return new object[] { doubleValue / 2 };
            }
        }
    }

    public class CircleSpaceConverter : IMultiValueConverter
    {
        private double radius = 0;
        private double minRadius = 0;
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
                return 0;
            else
            {
                radius = System.Convert.ToDouble(values[0]);
                minRadius = System.Convert.ToDouble(values[1]);
                // For example, radius 10.4 and minRadius 3 give 7.4, which is shown as 7.
                int intNum = System.Convert.ToInt32(radius - minRadius);
                return (double)intNum;
            }
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            double doubleValue = System.Convert.ToDouble(value);
            int intNum = (int)(radius - minRadius);
            // With the cached 10.4 and 3, an incoming 7 truncates to match and returns {10.4, 3},
            // while 9 returns {12, 3}. The second value is always passed back unchanged.
            if (intNum == (int)doubleValue)
            {
                return new object[] { radius, minRadius };
            }
            else
            {
                return new object[] { doubleValue + minRadius, minRadius };
            }
        }
    }
}
