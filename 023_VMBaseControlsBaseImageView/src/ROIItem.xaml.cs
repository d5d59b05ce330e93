/*
 * A DynamicItem whose constructor only loads its XAML content. It adds no members of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace VMBaseControls.Base.ImageView
{
    /// <summary>
    /// ROIItem.xaml 的交互逻辑
    /// </summary>
    public partial class ROIItem : DynamicItem
    {
        public ROIItem()
        {
            this.InitializeComponent();
        }
    }
}
