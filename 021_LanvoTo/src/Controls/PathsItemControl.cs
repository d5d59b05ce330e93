/*
 * Watches a list of path items and reports changes to it through OnPathCountChange, passing
 * ItemInfo along unchanged. Replacing Paths reports the whole new list as added and the previous
 * list as removed. Changes made inside a list that raises CollectionChanged are reported item by
 * item. The control holds only one subscription, to the current list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;


namespace LanvoTo.Controls
{
    /// <summary>
    /// 监视箭头线数据的变化
    /// </summary>
    public class PathsItemControl : Control
    {
        /// <summary>
        /// Passed unchanged as the first argument of every OnPathCountChange call.
        /// </summary>
        public static readonly DependencyProperty ItemInfoProperty =
            DependencyProperty.Register("ItemInfo", typeof(object), typeof(PathsItemControl), new PropertyMetadata(null));

        public object ItemInfo
        {
            get { return GetValue(ItemInfoProperty); }
            set { SetValue(ItemInfoProperty, value); }
        }

        /// <summary>
        /// OnPathsChanged runs on every new value, including null. A null value reports the old
        /// items as removed and nothing as added.
        /// </summary>
        public static readonly DependencyProperty PathsProperty =
            DependencyProperty.Register("Paths", typeof(IList), typeof(PathsItemControl), new PropertyMetadata(null, OnPathsChanged));

        public IList Paths
        {
            get { return (IList)GetValue(PathsProperty); }
            set { SetValue(PathsProperty, value); }
        }

        /// <summary>
        /// The list currently subscribed to, kept so its handler can be removed when Paths changes.
        /// </summary>
        private INotifyCollectionChanged obsPaths;

        public event PathCountChange OnPathCountChange;

        /// <summary>
        /// The static callback forwards to the instance along with the old value, which is needed
        /// to report removals.
        /// </summary>
        private static void OnPathsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as PathsItemControl;
            control.DoPathsChange(e.OldValue as IList);
        }

        /// <summary>
        /// A new list is reported as all-added, with the previous list's items as removed. The
        /// subscription goes through the weak CollectionChangedEventManager, so the list does not keep
        /// this control alive. The handler on a previous list is removed.
        /// </summary>
        private void DoPathsChange(IList oldPaths)
        {
            if (obsPaths != null) CollectionChangedEventManager.RemoveHandler(obsPaths, obsPaths_CollectionChanged);
            obsPaths = Paths as INotifyCollectionChanged;
            // The event is raised before the new subscription. A list set while no handler is
            // attached is not reported again later.
            if (OnPathCountChange != null) OnPathCountChange.Invoke(ItemInfo, Paths, oldPaths);
            if (obsPaths != null)
            {
                CollectionChangedEventManager.AddHandler(obsPaths, obsPaths_CollectionChanged);
            }
        }

        /// <summary>
        /// On a Reset, NewItems and OldItems are both null, so handlers receive two nulls.
        /// </summary>
        private void obsPaths_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (OnPathCountChange != null) OnPathCountChange.Invoke(ItemInfo, e.NewItems, e.OldItems);
        }


        /// <summary>
        /// newItem and oldItem can each be null. Handlers must check them before enumerating.
        /// </summary>
        public delegate void PathCountChange(object itemInfo, IList newItem, IList oldItem);

    }
}
