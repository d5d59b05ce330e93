/*
 * A WPF DataGrid subclass that builds its columns from a list of dynamic column descriptions and
 * binds its rows to a property of the DataContext of the nearest BaseWindow ancestor. Setting
 * Views runs GetColumnsData, which turns each description into a read-only text, editable text,
 * checkbox or combo box column. It then adds a leading row-number column and, when IsDelEnable is
 * true, a trailing delete column. Row headers hold 1-based row numbers, set when a row loads and
 * renumbered when item containers change, and the number column shows them by binding to its row's
 * Header. IsDelEnable is read only while columns are built, so it must be set before Views.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Apps.Localization;
using VM.Controls;

namespace Apps.XmlUI.ParamTabControl
{
    public class DataGridControl : DataGrid
    {
        public DataGridControl()
        {
            // LoadingRow numbers each row as its container is created or reused by virtualization,
            // so index 0 shows 1.
            this.LoadingRow += new EventHandler<DataGridRowEventArgs>(DataGridControl_LoadingRow);
            // After items are inserted or removed, rows already loaded would keep stale headers,
            // so every realized row is renumbered.
            this.ItemContainerGenerator.ItemsChanged += (s, args) => RenumberRows();
        }

        /// <summary>
        /// Walks every item, but ContainerFromIndex returns null for rows not realized, which are
        /// skipped and numbered by LoadingRow when they appear. For example, removing item 2 of 5
        /// makes the former third row show 2.
        /// </summary>
        private void RenumberRows()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                DataGridRow row = ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                if (row != null)
                    row.Header = i + 1;
            }
        }

        private void DataGridControl_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Header = e.Row.GetIndex() + 1;
        }

        /// <summary>
        /// Defaults to true, so the delete column is added unless this is turned off before Views
        /// is set.
        /// </summary>
        public static readonly DependencyProperty IsDelEnableProperty = DependencyProperty.Register(
             "IsDelEnable", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(true, null));

        public bool IsDelEnable
        {
            get { return (bool)GetValue(IsDelEnableProperty); }
            set { SetValue(IsDelEnableProperty, value); }
        }


        public static readonly DependencyProperty DataNameProperty =
                                DependencyProperty.Register("DataName", typeof(string), typeof(DataGridControl),
                                new UIPropertyMetadata(null, new PropertyChangedCallback(OnDataNamePropertyChanged)));

        public string DataName
        {
            get { return (string)GetValue(DataNameProperty); }
            set { SetValue(DataNameProperty, value); }
        }

      
        /// <summary>
        /// Replaces ItemsSource with a binding to DataContext.&lt;name&gt; on the first BaseWindow
        /// ancestor; for example, DataName "Rows" binds to DataContext.Rows. The name is placed in
        /// the path without any checks.
        /// </summary>
        private static void OnDataNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGridControl dataGrid = d as DataGridControl;
            Binding binding = new Binding();

            binding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(BaseWindow), 1);
            binding.Path = new PropertyPath("DataContext." + e.NewValue.ToString());

            dataGrid.SetBinding(DataGrid.ItemsSourceProperty, binding);

        }

        /// <summary>
        /// Setting a new collection rebuilds all columns through OnDataGridColumnsPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ViewsProperty =
                           DependencyProperty.Register("Views", typeof(ObservableCollection<object>), typeof(DataGridControl),
                           new UIPropertyMetadata(null,
                           new PropertyChangedCallback(OnDataGridColumnsPropertyChanged)));

        public ObservableCollection<object> Views
        {
            get
            {
                return (ObservableCollection<object>)GetValue(ViewsProperty);
            }
            set
            {
                SetValue(ViewsProperty, value);
            }
        }

        /// <summary>
        /// A null or empty list returns early and leaves the current columns in place. Otherwise
        /// the grid's columns are cleared and replaced by the generated set.
        /// </summary>
        private static void OnDataGridColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGridControl myGrid = d as DataGridControl;
            ObservableCollection<object> list = (ObservableCollection<object>)e.NewValue;

            if (list == null || list.Count < 1)
                return;

            ObservableCollection<DataGridColumn> columns = GetColumnsData(list,myGrid);

            if (columns != null)
            {
                myGrid.Columns.Clear();

                if (columns != null && columns.Count > 0)
                {
                    foreach (var item in columns)
                    {
                        myGrid.Columns.Add(item);
                    }
                }


                columns.CollectionChanged += (object sender, NotifyCollectionChangedEventArgs args) =>
                {
                    if (args.OldItems != null)
                    {
                        foreach (DataGridColumn newColumn in args.OldItems.Cast<DataGridColumn>())
                        {
                            myGrid.Columns.Remove(newColumn);
                        }
                    }

                    if (args.NewItems != null)
                    {
                        foreach (DataGridColumn newColumn in args.NewItems.Cast<DataGridColumn>())
                        {
                            myGrid.Columns.Add(newColumn);
                        }
                    }

                };

            }
        }

        /// <summary>
        /// Each item is read dynamically. It must expose ElementTypeA, WidthA, DisplayNameA and
        /// BindNameA, and also EnumEntrysA with Name members for combox; a missing member throws at
        /// runtime. Type names are matched in lowercase, so "TextBox" works, and unknown types add
        /// no column.
        /// </summary>
        private static ObservableCollection<DataGridColumn> GetColumnsData(ObservableCollection<object> list,
            DataGridControl myGrid)
        {
            ObservableCollection<DataGridColumn> gridColumns = new ObservableCollection<DataGridColumn>();

            foreach (dynamic item in list)
            {
                switch (item.ElementTypeA.ToLower())
                {
                    case "text":
                        DataGridTextColumn textcolumn = new DataGridTextColumn();
                        SetWidth(item.WidthA, textcolumn);
                        // The "text" type differs from "textbox" only in this flag, which blocks
                        // cell editing.
                        textcolumn.IsReadOnly = true;
                        textcolumn.Header = AppLocalizationService.GetLang(item.DisplayNameA);
                        textcolumn.Binding = new System.Windows.Data.Binding(item.BindNameA);
                        gridColumns.Add((DataGridColumn)textcolumn);
                        break;

                    case "textbox":
                        DataGridTextColumn texteditcolumn = new DataGridTextColumn();
                        SetWidth(item.WidthA, texteditcolumn);

                        texteditcolumn.Header = AppLocalizationService.GetLang(item.DisplayNameA);
                        texteditcolumn.Binding = new System.Windows.Data.Binding(item.BindNameA);
                        gridColumns.Add((DataGridColumn)texteditcolumn);
                        break;


                    case "checkbox":
                        DataGridCheckBoxColumn checkboxcolumn = new DataGridCheckBoxColumn();

                        SetWidth(item.WidthA, checkboxcolumn);
                        checkboxcolumn.Header = AppLocalizationService.GetLang(item.DisplayNameA);
                        checkboxcolumn.Binding = new System.Windows.Data.Binding(item.BindNameA);
                        gridColumns.Add((DataGridColumn)checkboxcolumn);
                        break;

                    // The choices are the Name of each EnumEntrysA entry, and the selected string
                    // is written to the item's BindNameA property.
                    case "combox":
                        DataGridComboBoxColumn combocolumn = new DataGridComboBoxColumn();

                        SetWidth(item.WidthA, combocolumn);
                        combocolumn.Header = AppLocalizationService.GetLang(item.DisplayNameA);
                        List<string> enumList = new List<string>();
                        foreach (var entry in item.EnumEntrysA)
                        {
                            enumList.Add(entry.Name);
                        }
                        combocolumn.ItemsSource = enumList;
                        combocolumn.SelectedValueBinding = new System.Windows.Data.Binding(item.BindNameA);
                        gridColumns.Add((DataGridColumn)combocolumn);
                        break;


                    default:
                        break;
                }
            }



            // The number and delete columns are added only when at least one description produced
            // a column. A list of unknown types therefore returns an empty collection, which
            // leaves the grid with no columns.
            if (gridColumns.Count > 0)
            {

                DataGridTextColumn numcolumn = new DataGridTextColumn();

                numcolumn.Width = 55;
                numcolumn.IsReadOnly = true;
                numcolumn.Header = AppLocalizationService.GetLang("Lang_Num");
                // Shows the containing row's Header, the number set by LoadingRow or RenumberRows,
                // instead of a value from the item.
                numcolumn.Binding = new Binding("Header") { RelativeSource = new RelativeSource { Mode = RelativeSourceMode.FindAncestor, AncestorType = typeof(DataGridRow) } };
                // Inserted at index 0 so it comes before every generated column; the delete column
                // is appended after them.
                gridColumns.Insert(0, (DataGridColumn)numcolumn);

                if (myGrid.IsDelEnable)
                {
                    UserTempConverter converter = new UserTempConverter();
                    DataGridTemplateColumn tempcolumn = new DataGridTemplateColumn();
                    tempcolumn.Width = 55;
                    tempcolumn.Header = AppLocalizationService.GetLang("Lang_Delet");
                    // The cell template is the delDataTemplate entry of UserTempConverter's
                    // ResourceDictionary; the as cast gives null if that entry is not a
                    // DataTemplate.
                    tempcolumn.CellTemplate = converter.ResourceDictionary["delDataTemplate"] as DataTemplate;
                    gridColumns.Add((DataGridColumn)tempcolumn);
                }
            }
            return gridColumns;
        }

        /// <summary>
        /// DataGrid设置宽度
        /// </summary>
        private static void SetWidth(string width, DataGridColumn control)
        {
            // Accepts a number in pixels, "*" for a single star share, or lowercase "auto". Any
            // other string, including "Auto", leaves the column's default width. For example,
            // "120" gives 120 and "*" gives 1*. The number is parsed with the current culture.
            double value = 0;

            if (Double.TryParse(width, out value))
                control.Width = value;
            else if (width == "*")
                control.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            else if (width == "auto")
                control.Width = DataGridLength.Auto;
        }
    }
}
