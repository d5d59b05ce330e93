/*
 * Turns a ListViewItem into its position in the owning ListView plus an optional integer offset
 * taken from the converter parameter, for showing row numbers. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;



namespace VMBaseControls
{
    public class IndexConverter : IValueConverter
    {

        public object Convert(object value, Type TargetType, object parameter,
                              CultureInfo culture)
        {
            int offset = 0;

            // A missing parameter, or one that is not a whole number, leaves the offset at 0.
            int.TryParse(parameter?.ToString(), out offset);

            ListViewItem item = (ListViewItem)value;

            ListView listView =
              ItemsControl.ItemsControlFromItemContainer(item) as ListView;

            // IndexFromContainer gives -1 when the item is not a container of that list.
            int index =
              listView.ItemContainerGenerator.IndexFromContainer(item);

            // With parameter "1", the first row gives 0 + 1 = 1, so rows count from one.
            return index + offset;

        }

        public object ConvertBack(object value, Type targetType, object parameter,
                         System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
