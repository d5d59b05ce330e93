using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// ROIDictionary.xaml: the vertex menu hands its commands to the polyline editor whose handle
    /// was right-clicked.
    /// </summary>
    public partial class ROIDictionary : ResourceDictionary
    {
        /// <summary>
        /// Left empty: the dictionary is read with Application.LoadComponent on its pack URI,
        /// which creates it through this constructor and fills it once.
        /// </summary>
        public ROIDictionary()
        {
        }

        private static DorderixPath PathOf(object sender)
        {
            DependencyObject target = ((sender as MenuItem)?.Parent as ContextMenu)?.PlacementTarget;
            while (target != null && !(target is SquareArea))
                target = VisualTreeHelper.GetParent(target);
            return (target as SquareArea)?.Container as DorderixPath;
        }

        private void DeletePoint_Click(object sender, RoutedEventArgs e) => PathOf(sender)?.DeletePoint();

        private void InsertPoint_Click(object sender, RoutedEventArgs e) => PathOf(sender)?.InsertPoint();

        private void CloseTraj_Click(object sender, RoutedEventArgs e) => PathOf(sender)?.CloseTraj();
    }
}
