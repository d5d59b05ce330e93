/*
 * Shows each list item as a horizontal row of bound controls, one per field description in Views.
 * Assigning Views runs the change callback, which hands the new collection to SetTemple. SetTemple
 * builds the row template and sets it as ItemTemplate. Errors raised while building are shown in a
 * message box rather than thrown.
 */
using Apps.XmlUI.ParamTabControl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using VM.Controls;

namespace Apps.XmlUI.ParamTabControl
{
    public partial class ParamGroup : ListBox
    {
        #region Views DependencyProperty
        /// <summary>
        /// The change callback runs only when Views is given a new value, so the default collection
        /// builds no template.
        /// </summary>
        public static readonly DependencyProperty ViewsProperty = DependencyProperty.Register(
            "Views", typeof(ObservableCollection<object>), typeof(ParamGroup), new FrameworkPropertyMetadata(new ObservableCollection<object>(), OnDataGridColumnsPropertyChanged));


        public ObservableCollection<object> Views
        {
            get { return (ObservableCollection<object>)GetValue(ViewsProperty); }
            set { SetValue(ViewsProperty, value); }
        }


        /// <summary>
        /// Adding or removing fields inside the current collection does not rebuild the template;
        /// Views must be replaced.
        /// </summary>
        private static void OnDataGridColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                ParamGroup _this = d as ParamGroup;
                ObservableCollection<object> views = (ObservableCollection<object>)e.NewValue;

                // A null Views keeps whatever ItemTemplate was built before.
                if (views == null)
                {
                    return;
                }

                _this.SetTemple(views);
            }
            catch(Exception ex)
            {
                // Member lookups on the dynamic field items fail at run time, for example when a
                // field lacks WidthA; such errors land here.
                DorderixMessageBox.Show(ex.Message, MessageButtons.OK, MessageIcons.Error);
            }
        }
        #endregion

        /// <summary>
        /// Builds the item template from the field views: one row per item, one element per
        /// field, of the same kinds DataGridControl makes columns of ("text", "textbox",
        /// "checkbox", "combox"), bound to BindNameA and as wide as a numeric WidthA. Fields of any
        /// other kind get no element.
        /// </summary>
        private void SetTemple(ObservableCollection<object> views)
        {
            FrameworkElementFactory row = new FrameworkElementFactory(typeof(StackPanel));
            row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            foreach (dynamic item in views)
            {
                FrameworkElementFactory element;
                DependencyProperty property;
                // Matching ignores case, so "CheckBox" and "checkbox" both give a CheckBox.
                switch (((string)item.ElementTypeA).ToLower())
                {
                    case "text":
                        element = new FrameworkElementFactory(typeof(TextBlock));
                        property = TextBlock.TextProperty;
                        break;
                    case "textbox":
                        element = new FrameworkElementFactory(typeof(TextBox));
                        property = TextBox.TextProperty;
                        break;
                    case "checkbox":
                        element = new FrameworkElementFactory(typeof(CheckBox));
                        property = CheckBox.IsCheckedProperty;
                        break;
                    case "combox":
                        element = new FrameworkElementFactory(typeof(ComboBox));
                        List<string> enumList = new List<string>();
                        // The choices are fixed when the template is built. A selected value
                        // matches a choice only if it equals one of these Name strings.
                        foreach (var entry in item.EnumEntrysA)
                        {
                            enumList.Add(entry.Name);
                        }
                        element.SetValue(ComboBox.ItemsSourceProperty, enumList);
                        property = ComboBox.SelectedValueProperty;
                        break;
                    default:
                        // Skips to the next field, so the row has no element for it.
                        continue;
                }
                double width;
                // A value of "120" gives a width of 120. A non-numeric or null WidthA leaves the
                // element sized to its content.
                if (double.TryParse((string)item.WidthA, out width))
                    element.SetValue(FrameworkElement.WidthProperty, width);
                // The path is resolved against each list item, which is the row's DataContext.
                element.SetBinding(property, new Binding((string)item.BindNameA));
                row.AppendChild(element);
            }
            ItemTemplate = new DataTemplate { VisualTree = row };
        }
    }
}
