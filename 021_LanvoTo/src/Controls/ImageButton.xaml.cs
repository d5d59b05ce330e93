/*
 * A Button code-behind that loads its XAML and adds a Source string dependency property, empty by
 * default, which that XAML can bind to.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanvoTo.Controls
{
    /// <summary>
    /// ImageButton.xaml 的交互逻辑
    /// </summary>
    public partial class ImageButton : Button
    {
        public ImageButton()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(string), typeof(ImageButton), new PropertyMetadata(""));
        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }
}
