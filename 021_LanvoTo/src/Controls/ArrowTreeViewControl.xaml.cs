/*
 * Shows a tree view and draws elbow lines on the shared grid beside it, each joining two nodes.
 * SubContainersGenerate walks the generated containers, expanding every node that has children. It
 * records item to container in hashTable and tags each container with its data and parent.
 * PathsItemControl instances inside node templates report added and removed path items. Each added
 * item gets an ArrowLineH in ViewGrid, recorded in mapHashTable under that item. Once the root
 * containers exist, FreshLine places every line to the right of the widest node between its two
 * ends. Focus changes recolour the lines that start at the focused node.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanvoTo.Controls
{
    /// <summary>
    /// ArrowTreeViewControl.xaml 的交互逻辑
    /// </summary>
    public partial class ArrowTreeViewControl
    {
        //定义
        public static readonly DependencyProperty ScrollViewerStyleProperty =
            DependencyProperty.Register("ScrollViewerStyle", typeof (Style), typeof (ArrowTreeViewControl), new PropertyMetadata(null));

        public Style ScrollViewerStyle
        {
            get { return (Style) GetValue(ScrollViewerStyleProperty); }
            set { SetValue(ScrollViewerStyleProperty, value); }
        }

        /// <summary>
        /// TheGrid, captured once the control is built. Lines are added to it beside the tree, so
        /// their points are in the grid's coordinates.
        /// </summary>
        private Grid ViewGrid;
        /// <summary>
        /// Maps a data item to its TreeViewItem. It is filled by SubContainersGenerate, and an item
        /// already present keeps its first entry. GetShownItem and the focus handlers depend on
        /// each recorded container carrying a treeViewItemInfo in its Tag.
        /// </summary>
        private System.Collections.Hashtable hashTable;
        /// <summary>
        /// Maps a path item to the ArrowLineH drawn for it. IniteLineData adds entries, and
        /// RemoveLine deletes them through the line's Tag.
        /// </summary>
        private System.Collections.Hashtable mapHashTable;
        private AutoResetEvent waitGenerator;
        private AutoResetEvent are;
        private int needGenerateCount;
        private int alreadyGenerateCount;
        private bool needFlash;

        public ArrowTreeViewControl()
        {
                hashTable = new System.Collections.Hashtable();
                mapHashTable = new System.Collections.Hashtable();
                waitGenerator = new AutoResetEvent(false);
                are = new AutoResetEvent(false);

            InitializeComponent();
            // TheGrid is assigned inside InitializeComponent, so it can only be captured after
            // that call.
            ViewGrid = TheGrid;
        }

        public object SelectedItem
        {
            get { return treeView.SelectedItem; }
        }

        public TreeView InnerTree
        {
            get { return treeView; }
        }

        private TreeViewItem GetContainerFromNode(object node)
        {
            return hashTable[node] as TreeViewItem;
        }

        private ArrowLineH GetArrowContainerFromNode(object node)
        {
            return mapHashTable[node] as ArrowLineH;

        }

        /// <summary>
        /// A tree filled before it was shown has its containers already: its lines are placed now.
        /// </summary>
        private void treeView_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is subscribed for later regenerations and also called once now, because
            // the containers may already exist before Loaded fires.
            treeView.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            ItemContainerGenerator_StatusChanged(sender, e);
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {

            // Placement needs all the root containers, so other generator states are ignored.
            if (treeView.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                this.SubContainersGenerate(treeView);

                // Placing the lines is queued on the dispatcher, so it runs after this handler
                // returns rather than during the walk.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    foreach (ArrowLineH line in mapHashTable.Values)
                    {
                        // Placement stops at the first line that cannot be placed. Lines later in
                        // the table's order keep their previous points.
                        if (FreshLine(line) < 0) break;
                    }
                }));

            }

        }

        /// <summary>
        /// The line is bound to the path item and tagged with it, so RemoveLine can find the map
        /// entry later. A path item that is already mapped keeps its first line in the table.
        /// </summary>
        private void IniteLineData(ArrowLineH line, object mapNode)
        {
            if (mapNode != null)
            {
                line.BindingDataContext(mapNode);
                line.Tag = mapNode;
                if (!mapHashTable.Contains(mapNode))
                {
                    mapHashTable.Add(mapNode, line);
                }
            }

        }

        /// <summary>
        /// The new line has no points yet. They are set when FreshLine next runs over mapHashTable.
        /// </summary>
        private ArrowLineH DrawLine()
        {
            ArrowLineH line = new ArrowLineH();
            ViewGrid.Children.Add(line);
            line.Focus();
            return line;
        }

        /// <summary>
        /// Returns 0 once all four points are set. It returns -1 when the line is null, when either
        /// end has no visible container, when the end node's text contains "Disconnect", or when
        /// the transform to ViewGrid throws.
        /// </summary>
        private int FreshLine(ArrowLineH line)
        {
            if (line == null) return -1;
            //找到当前可显示的节点，即其父节点列表中 IsExpanded=true， 判断树全部节点
            var startObj = GetShownItem(GetContainerByItem(line.StartObj));
            var endObj = GetShownItem(GetContainerByItem(line.EndObj));
            if (startObj == null || endObj == null) return -1;

            var startObjWidth = startObj.DesiredSize.Width;
            var startObjHeight = startObj.DesiredSize.Height;
            Point startObjSize = new Point();
            try
            {
                //树展开与收缩时，会出现一个节点关联两路loop，导致连接线奇怪BUG
                String endTest = endObj.ToString();
                if (endTest.IndexOf("Disconnect") < 0)
                {
                    // This is the top-left corner of the start node, in ViewGrid coordinates.
                    startObjSize = startObj.TransformToVisual(ViewGrid).Transform(new Point(0, 0));
                }
                else return -1;


            }
            catch (Exception ex)
            {

                return -1;
            }


            var endObjWidth = endObj.DesiredSize.Width;
            var endObjHeight = endObj.DesiredSize.Height;

            Point endObjSize = new Point();
            try
            {
                //树展开与收缩时，会出现一个节点关联两路loop，导致连接线奇怪BUG
                String endTest = endObj.ToString();
                if (endTest.IndexOf("Disconnect") < 0)
                {
                    // This is the same corner for the end node. Both corners are needed for the
                    // vertical order test and for the x base below.
                    endObjSize = endObj.TransformToVisual(ViewGrid).Transform(new Point(0, 0));
                }
                else return -1;


            }
            catch (Exception ex)
            {

                return -1;
            }

            double treeWidth = 0;
            // FindTreeViewMaxWidth scans in tree order, so the upper node is passed first.
            // Example: end at (40,40), start at (20,100), widest node between them 120 wide. The
            // result is -120, so treeWidth = 40 + 120 = 160.
            if (startObjSize.Y > endObjSize.Y)
            {
                treeWidth = (Math.Abs(FindTreeViewMaxWidth(treeView, endObj, startObj, 0)));
                treeWidth = (endObjSize.X + treeWidth);
            }
            else
            {
                treeWidth = (Math.Abs(FindTreeViewMaxWidth(treeView, startObj, endObj, 0)));
                treeWidth = (startObjSize.X + treeWidth);

            }

            // Each end attaches at the right edge of its node, halfway down. Example: start at
            // (20,100), size 80x20, gives StartPoint (100,110). With treeWidth 160, MidStartPoint
            // is (198,110).
            line.StartPoint = new Point(startObjSize.X + startObjWidth, startObjSize.Y + startObjHeight / 2);
            line.EndPoint = new Point(endObjSize.X + endObjWidth, endObjSize.Y + endObjHeight / 2);
            line.MidStartPoint = new Point(treeWidth + 38, startObjSize.Y + startObjHeight / 2);
            line.MidEndPoint = new Point(treeWidth + 38, endObjSize.Y + endObjHeight / 2);
            line.BaseX = line.MidStartPoint.X;
            // LineSpan is the vertical distance between the tops of the two nodes.
            line.LineSpan = Math.Abs(endObjSize.Y - startObjSize.Y);
            return 0;
        }

        /// <summary>
        /// Recursive. Every node with children is expanded so that its containers get generated. If
        /// a node's generator is not ready, a one-shot StatusChanged handler waits for
        /// ContainersGenerated, recurses, and then unsubscribes itself.
        /// </summary>
        private void SubContainersGenerate(ItemsControl parentContainer)
        {
            foreach (var item in parentContainer.Items)
            {
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(
                      item) as TreeViewItem;
                if (currentContainer != null)
                {
                    // The parent stored here is what GetShownItem climbs. For a top-level item it
                    // is the TreeView itself, which stops the climb.
                    currentContainer.Tag = new treeViewItemInfo(item, parentContainer);
                }

                //保存item与TreeViewItem关系
                if (!hashTable.Contains(item))
                    hashTable.Add(item, currentContainer);
                // 递归
                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    // Expanding the node makes its generator create the child containers that the
                    // recursion needs.
                    currentContainer.IsExpanded = true;
                    if (currentContainer.ItemContainerGenerator.Status !=
                        System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        EventHandler eh = null;
                        eh = (a, b) =>
                        {

                            if (currentContainer.ItemContainerGenerator.Status ==
                                            System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                            {
                                this.SubContainersGenerate(currentContainer);
                                alreadyGenerateCount++;
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }

                        };
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                        needGenerateCount++;
                    }
                    else
                    {
                        this.SubContainersGenerate(currentContainer);
                    }

                }

            }

        }

        private void treeView_LayoutUpdated(object sender, EventArgs e)
        {
            // needFlash is reset after signalling, so each request releases the AutoResetEvent
            // once.
            if (needFlash)
            {
                are.Set();
                needFlash = false;
            }

        }

        /// <summary>
        /// Climbs the parents through their Tags until it reaches one that is not a TreeViewItem.
        /// It keeps the highest collapsed ancestor. Example: A &gt; B &gt; C with only B collapsed
        /// gives B. If A is collapsed too, it gives A.
        /// </summary>
        private TreeViewItem GetShownItem(TreeViewItem treeViewItem)
        {
            if (treeViewItem != null)
            {
                //找到当前可显示的节点，即其父节点列表中 IsExpanded=true
                TreeViewItem parend = ((treeViewItemInfo)treeViewItem.Tag).parent as TreeViewItem;
                while (parend != null)
                {
                    if (!parend.IsExpanded)
                    {
                        treeViewItem = parend;
                    }

                    parend = ((treeViewItemInfo)parend.Tag).parent as TreeViewItem;
                }
            }

            return treeViewItem;
        }

        private TreeViewItem GetContainerByItem(object data)
        {
            TreeViewItem result = null;
            // A null item, or one not yet recorded, yields null. FreshLine then skips the line.
            if (data != null) result = hashTable[data] as TreeViewItem;
            return result;
        }

        /// <summary>
        /// The Tag of every walked container: its data item and the ItemsControl that holds it.
        /// </summary>
        private struct treeViewItemInfo
        {
            public treeViewItemInfo(object d, ItemsControl p)
            {
                data = d;
                parent = p;
            }

            public object data;
            public ItemsControl parent;
        }

        /// <summary>
        /// Takes either the line itself or the path item it was drawn for. Both the grid child and
        /// the map entry are removed.
        /// </summary>
        private void RemoveLine(Object data)
        {
            ArrowLineH line;
            if (data is ArrowLineH)
            {
                line = data as ArrowLineH;
            }
            else
            {
                line = GetArrowContainerFromNode(data);
            }

            if (line == null) return;
            ViewGrid.Children.Remove(line);
            mapHashTable.Remove(line.Tag);
        }

        /// <summary>
        /// 获取两节点之间，树的宽度
        /// </summary>
        /// <param name="container"></param>
        /// <param name="startItem"></param>
        /// <param name="endItem"></param>
        /// <returns></returns>
        private double FindTreeViewMaxWidth(ItemsControl container, TreeViewItem startItem, TreeViewItem endItem, double maxWidth)
        {
            // A negative result means endItem was reached, and its size is the widest node seen
            // from startItem on. A positive result is a running maximum still waiting for the end.
            // Example: start 80 wide, a sibling 120, end 60 gives -120.
            if (container == null || endItem == null || startItem == null )
            {
                return maxWidth;
            }
            int itemCount = container.Items.Count;
            for (int i = 0; i < itemCount; i++)
            {
                TreeViewItem node = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);
                if (node == null) continue;
                // Until startItem is seen, maxWidth stays 0. The `!= 0` test below then ignores
                // the nodes above the start.
                if (node == startItem)
                {
                    maxWidth = node.DesiredSize.Width;
                }
                if (node == endItem)
                {
                    if(maxWidth < node.DesiredSize.Width)
                    {
                        maxWidth = node.DesiredSize.Width;
                    }
                    maxWidth = -maxWidth;
                    break;
                }

                if (maxWidth < node.DesiredSize.Width && maxWidth != 0)
                {
                    maxWidth = node.DesiredSize.Width;
                }
                double value = FindTreeViewMaxWidth( node, startItem, endItem, maxWidth);
                // A negative result from a subtree means the end was found inside it. The sign is
                // passed upward with the larger size, and the scan stops.
                if (value < 0)
                {
                    if (maxWidth < -value)
                    {
                        maxWidth = value;
                    }
                    else
                    {
                        maxWidth = -maxWidth;
                    }
                    break;
                }
                // A subtree that did not reach the end can still raise the running maximum.
                if (maxWidth < value) maxWidth = value;
            }

            return maxWidth;
        }

        /// <summary>
        /// Highlights the lines whose StartObj is the focused node's data in orange. Z-index 99
        /// draws them above the other lines.
        /// </summary>
        private void TheTreeView_GotFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.TreeViewItem focusItem = e.OriginalSource as TreeViewItem;
            if (focusItem != null)
            {
                foreach (var element in ViewGrid.Children)
                {
                    if (element is ArrowLineH)
                    {
                        if ((element as ArrowLineH).StartObj == ((treeViewItemInfo)focusItem.Tag).data)
                        {
                            (element as ArrowLineH).Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF67C2A"));
                            (element as ArrowLineH).SetValue(Panel.ZIndexProperty, 99);
                        }


                    }
                }
            }
        }

        /// <summary>
        /// Undoes the highlight: the matching lines go back to gray at z-index 0.
        /// </summary>
        private void TheTreeView_LostFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.TreeViewItem focusItem = e.OriginalSource as TreeViewItem;
            if (focusItem != null)
            {
                foreach (var element in ViewGrid.Children)
                {
                    if (element is ArrowLine)
                    {
                        if ((element as ArrowLineH).StartObj == ((treeViewItemInfo)focusItem.Tag).data)
                        {
                            (element as ArrowLineH).Stroke = Brushes.Gray;
                            (element as ArrowLineH).SetValue(Panel.ZIndexProperty, 0);
                        }
                    }
                }
            }
        }

        private void treeView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           

            // New data means new items, so the item maps are emptied. The next container walk
            // records the items again.
            hashTable.Clear();
            mapHashTable.Clear();
        }

        /// <summary>
        /// Joins the PathsItemControl of a node's template to PathsItemControl_OnPathCountChange.
        /// The markup compiler cannot join an event of this assembly's own type in a template, so
        /// it is done here, when the node's panel is built and before its Paths binding is
        /// resolved.
        /// </summary>
        private void PathsItemPanel_Initialized(object sender, EventArgs e)
        {
            // Only direct children of the panel are checked.
            foreach (var child in ((Panel)sender).Children)
            {
                if (child is PathsItemControl pathsItem)
                    pathsItem.OnPathCountChange += PathsItemControl_OnPathCountChange;
            }
        }

        /// <summary>
        /// Each added path item gets a line, and each removed one loses its line. New lines stay
        /// unplaced until FreshLine next runs.
        /// </summary>
        private void PathsItemControl_OnPathCountChange(object itemInfo, IList newItem, IList oldItem)
        {
            if (newItem != null)
            {
                foreach (var item in newItem)
                {

                    ArrowLineH line = DrawLine();
                    IniteLineData(line, item);
                }
            }

            if (oldItem != null)
            {
                foreach (var item in oldItem)
                {
                    RemoveLine(item);
                }
            }

        }
    }
}
