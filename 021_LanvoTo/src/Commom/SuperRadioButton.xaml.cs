/*
 * Wraps content in a UserControl with four object-typed content properties, a nullable IsChecked
 * flag and a GroupName that reads and writes rb.GroupName. The two private handlers re-raise
 * incoming checked and unchecked notifications as this control's own bubbling Checked and
 * UnChecked routed events, so listeners can attach to SuperRadioButton itself. GroupName touches
 * rb directly, so it depends on InitializeComponent having run in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanvoTo.Commom
{
    /// <summary>
    /// SuperRadioButton.xaml 的交互逻辑
    /// </summary>
    public partial class SuperRadioButton : UserControl
    {
        #region 单选持久化
        //事件的持久化
        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SuperRadioButton));
        //这个事件是用于向XAML公开的CLR事件包装器
        public event RoutedEventHandler Checked
        {
            // The CLR event has no backing delegate field; handlers are kept in the element's
            // routed-handler store under CheckedEvent, which is also what XAML attaches to.
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }



        //事件的持久化
        public static readonly RoutedEvent UnCheckedEvent = EventManager.RegisterRoutedEvent("UnChecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SuperRadioButton));
        //这个事件是用于向XAML公开的CLR事件包装器
        public event RoutedEventHandler UnChecked
        {
            add { AddHandler(UnCheckedEvent, value); }
            remove { RemoveHandler(UnCheckedEvent, value); }
        }
        #endregion

        #region 属性依赖项

        /// <summary>
        /// The metadata is empty, so the default value is null and no change callback runs when the
        /// value is set.
        /// </summary>
        public static readonly DependencyProperty NormalConnentProperty =
            DependencyProperty.Register("NormalConnent", typeof(object), typeof(SuperRadioButton), new PropertyMetadata());
        public object NormalConnent
        {
            get { return (object)GetValue(NormalConnentProperty); }
            set { SetValue(NormalConnentProperty, value); }
        }




        public static readonly DependencyProperty PressedConnentProperty =
                    DependencyProperty.Register("PressedConnent", typeof(object), typeof(SuperRadioButton), new PropertyMetadata());
        public object PressedConnent
        {
            get { return (object)GetValue(PressedConnentProperty); }
            set { SetValue(PressedConnentProperty, value); }
        }


        public static readonly DependencyProperty MOverConnentProperty =
                   DependencyProperty.Register("MOverConnent", typeof(object), typeof(SuperRadioButton), new PropertyMetadata());
        public object MOverConnent
        {
            get { return (object)GetValue(MOverConnentProperty); }
            set { SetValue(MOverConnentProperty, value); }
        }

        public static readonly DependencyProperty DisableConnentProperty =
                   DependencyProperty.Register("DisableConnent", typeof(object), typeof(SuperRadioButton), new PropertyMetadata());
        public object DisableConnent
        {
            get { return (object)GetValue(DisableConnentProperty); }
            set { SetValue(DisableConnentProperty, value); }
        }
        /// <summary>
        /// The default is false rather than null, though the bool? type still accepts null.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
                   DependencyProperty.Register("IsChecked",typeof(bool?), typeof(SuperRadioButton), new PropertyMetadata(false));
        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        /// <summary>
        /// This is a plain CLR property rather than a dependency property, so it cannot be a
        /// binding or style target, and its value is stored on rb rather than on this control.
        /// </summary>
        public string GroupName
        {
            get{return this.rb.GroupName;}
            set { this.rb.GroupName = value;}
        }
        #endregion
        public SuperRadioButton()
        {
            InitializeComponent();
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // A fresh args object is built instead of forwarding e, so handlers see this control
            // as the source of the event.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(SuperRadioButton.CheckedEvent);
            RaiseEvent(newEventArgs);
        }

        private void RadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // This mirrors RadioButton_Checked, but raises UnCheckedEvent.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(SuperRadioButton.UnCheckedEvent);
            RaiseEvent(newEventArgs);
        }
    }
}
