/*
 * Code-behind for a user control that only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Apps.XmlUI.ParamTabControl
{
    /// <summary>
    /// RoiSelecterCombine.xaml 的交互逻辑
    /// </summary>
    public partial class RoiSelecterCombine : UserControl
    {
        public RoiSelecterCombine()
        {
            InitializeComponent();
        }
    }
}
