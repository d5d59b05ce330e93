using System.Windows;

namespace LanvoTo.ListView
{
    /// <summary>
    /// SliderArrangeDictionary.xaml 的交互逻辑
    /// </summary>
    public partial class SliderArrangeDictionary : ResourceDictionary
    {
    }
}
