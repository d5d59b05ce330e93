using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Apps.UIHelper.Extern;
using Apps.XmlParser.ParamTab;
using VMControls.Interface;

namespace Apps.XmlUI
{
    /// <summary>
    /// The parameter page of a module (DataContext: its AlgorithmTabRoot): the visible tabs, each
    /// a list of categories, each a list of items, and the bottom command buttons. Every node is
    /// shown through the DataTemplate keyed by its DisplayType.
    /// </summary>
    public partial class ParamsTabUserControl : UserControl
    {
        public ParamsTabUserControl()
        {
            InitializeComponent();
            // The items of the page log their changes through the registered ILogManager.
            if (Ioc.Get<ILogManager>() == null)
            {
                Ioc.Register<ILogManager>(new UILogManager(false));
            }
        }

        /// <summary>
        /// An edit has reached the item: it goes to the module through the item's own command, held
        /// in the element's Tag, or through SetParamUnit when the item has none.
        /// </summary>
        private void Item_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            ICommand command = element.Tag as ICommand;
            if (command != null)
                command.Execute(null);
            else
                (element.DataContext as NameValueItem)?.SetParamUnit();
        }

        /// <summary>An entry of a selector's drop-down was picked: the selector (Tag) takes it.</summary>
        private void Entry_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement entry = (FrameworkElement)sender;
            (entry.Tag as ButtonSelecter)?.ClickCommand.Execute(new ObjectEventArgs { Param = entry.DataContext });
        }

        /// <summary>The add button of a list: a new empty row (DoAdd).</summary>
        private void AddList_Add(object sender, RoutedEventArgs e)
        {
            ((sender as FrameworkElement)?.DataContext as AddList)?.DoAdd();
        }
    }

    /// <summary>
    /// Picks the template whose resource key is the item's DisplayType, found from the container
    /// upwards; DefaultTemplate when there is none.
    /// </summary>
    public class DisplayTypeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            object displayType = item?.GetType().GetProperty("DisplayType")?.GetValue(item);
            DataTemplate dt = null;
            if (element != null && displayType != null)
            {
                dt = element.TryFindResource(displayType.ToString()) as DataTemplate;
            }
            return dt ?? DefaultTemplate;
        }
    }
}
