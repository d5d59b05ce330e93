/*
 * A toggle switch control: a click flips a boolean IsChecked dependency property, and each change
 * raises a bubbling IsCheckedChanged routed event and swaps the displayed picture between an "on"
 * and an "off" image. A change flows from the mouse handler through the property setter to the
 * static property callback, which builds routed event arguments and calls OnValueChanged on the
 * instance. A second dependency property holds the label text, and an IsEnabled change recolours
 * the main grid.
 */
namespace LanvoTo.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// DorderixCheckBox.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixCheckBox : UserControl
    {
        /// <summary>
        /// Value依赖属性
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool), typeof(DorderixCheckBox), new FrameworkPropertyMetadata(OnIsCheckedChanged));

        /// <summary>
        /// Pack URIs of the pictures for the checked and unchecked states; UrlToImage loads one of
        /// them again on every state change.
        /// </summary>
        private string strON = "pack://application:,,,/VM.PcUI;component/Resources/swith_on_dark.png";
        private string strOFF = "pack://application:,,,/VM.PcUI;component/Resources/swith_off_dark.png";

        /// <summary>
        /// 构造函数
        /// </summary>
        public DorderixCheckBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选中状态
        /// </summary>
        public bool IsChecked
        {
            // The value is stored under the registered name "IsChecked", so code, XAML and
            // bindings all go through the same callback.
            set => SetValue(ValueProperty, value);
            get => (bool)GetValue(ValueProperty);
        }

        /// <summary>
        /// Value值改变回调函数
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private static void OnIsCheckedChanged(
            DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // WPF runs this callback only when the stored value actually changes, so with the
            // default of false this code first sets the image when IsChecked changes, not at
            // construction.
            DorderixCheckBox ud = (DorderixCheckBox)obj;
            RoutedPropertyChangedEventArgs<bool> e = new RoutedPropertyChangedEventArgs<bool>(
                (bool)args.OldValue, (bool)args.NewValue, ValueChangedEvent);
            ud.OnValueChanged(e);
        }

        /// <summary>
        /// value改变事件
        /// </summary>
        public event RoutedPropertyChangedEventHandler<bool> IsCheckedChanged
        {
            // Handlers are kept by the routed event system, so because the event bubbles, ancestor
            // elements can also listen for it.
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        /// <summary>
        /// 激发value改变事件
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<bool> args)
        {
            // The event is raised before the image swap, so handlers run while the old picture is
            // still shown; if loading fails, UrlToImage returns null and the image is cleared.
            RaiseEvent(args);
            BitmapImage bit = new BitmapImage();
            bit = IsChecked ? UrlToImage(strON) : UrlToImage(strOFF);
            imgName.Source = bit;
        }

        /// <summary>
        /// Value改变路由事件
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "IsCheckedChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<bool>), typeof(DorderixCheckBox));

        /// <summary>
        /// 标签文本
        /// </summary>
        public string LblText
        {
            get { return (string)GetValue(_context); }
            set { SetValue(_context, value); }
        }

        /// <summary>
        /// 依赖属性，标签文本
        /// </summary>
        public static readonly DependencyProperty _context =
            DependencyProperty.Register("LblText", typeof(string), typeof(DorderixCheckBox), new PropertyMetadata("名称"));

        /// <summary>
        /// url转BitmapImage
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private BitmapImage UrlToImage(string path)
        {
            // Any exception while setting the source or finishing initialisation returns null
            // instead of propagating to the caller.
            BitmapImage bit = new BitmapImage();
            try
            {
                bit.BeginInit();
                bit.UriSource = new Uri(path);
                bit.EndInit();
            }
            catch (Exception)
            {
                return null;
            }

            return bit;
        }

        /// <summary>
        /// 状态置反
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseLeftButtonClick(object sender, MouseButtonEventArgs e)
        {
            // Each click goes through the property setter, so the callback, the event and the
            // image swap all follow from it.
            if (this.IsChecked == false)
            {
                IsChecked = true;
            }
            else
            {
                IsChecked = false;
            }
        }

        /// <summary>
        /// Enable改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The same light grey brush is applied whether the control became enabled or disabled.
            SolidColorBrush brush = new SolidColorBrush(Color.FromRgb(0xf0, 0xf0, 0xf0));
            mainGrid.Background = brush;
        }
    }
}
