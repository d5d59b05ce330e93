using System.Windows;
using System.Windows.Controls;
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
