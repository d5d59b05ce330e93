using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Apps.XmlUI.ParamTabControl
{
    public partial class ParamGroup: ListBox
    {
        /// <summary>
        /// Default is null; the callback fires only when the whole collection is replaced, not when
        /// items are added or removed.
        /// </summary>
        public static readonly DependencyProperty ViewsProperty =
            DependencyProperty.Register("Views", typeof(ObservableCollection<object>), typeof(ParamGroup), new UIPropertyMetadata(null, new PropertyChangedCallback(OnDataGridColumnsPropertyChanged)));

        public ObservableCollection<object> Views { set; get; }

        public ParamGroup() { }

    }
}
