/*
 * Returns a ListViewItem's row position plus an integer offset taken from the converter parameter,
 * for numbering rows in a ListView; it converts in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace LanvoTo.Commom
{
    using ListView = System.Windows.Controls.ListView;

    public class IndexConverter : IValueConverter
    {
        public object Convert(object value, Type TargetType, object parameter,
            CultureInfo culture)
        {
            int length=0;
            // A parameter that does not parse leaves the offset at 0; with "1", the first row
            // shows 1.
            int.TryParse(parameter.ToString(), out length);
            ListViewItem lvi = (ListViewItem)value;
            ListView listView = ItemsControl.ItemsControlFromItemContainer(lvi) as ListView;
            // IndexFromContainer returns -1 for a container that the generator does not own.
            int index = listView.ItemContainerGenerator.IndexFromContainer(lvi);
            return (index + length);
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
