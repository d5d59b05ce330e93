using Apps.XmlUI.ParamTabControl;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using VM.Controls;

namespace Apps.XmlUI.ParamTabControl
{
    public partial class ParamGroup : ListBox
    {
        #region Views DependencyProperty
        /// <summary>
        /// The default collection is one instance shared by every ParamGroup that never assigns
        /// Views. Because it is the default, its contents are never passed to the callback and
        /// never become templates.
        /// </summary>
        public static readonly DependencyProperty ViewsProperty = DependencyProperty.Register(
            "Views", typeof(ObservableCollection<object>), typeof(ParamGroup), new FrameworkPropertyMetadata(new ObservableCollection<object>(), OnDataGridColumnsPropertyChanged));


        public ObservableCollection<object> Views
        {
            get { return (ObservableCollection<object>)GetValue(ViewsProperty); }
            set { SetValue(ViewsProperty, value); }
        }


        private static void OnDataGridColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                ParamGroup _this = d as ParamGroup;
                ObservableCollection<object> views = (ObservableCollection<object>)e.NewValue;

                // A null assignment leaves the current templates in place.
                if (views == null)
                {
                    return;
                }

                // SetTemple runs only when the whole collection is replaced, not when items are
                // added to it.
                _this.SetTemple(views);
            }
            catch(Exception ex)
            {
                // Any exception from the rebuild is shown to the user and not rethrown.
                DorderixMessageBox.Show(ex.Message, MessageButtons.OK, MessageIcons.Error);
            }
        }
        #endregion

    }
}
