/*
 * Replaces a link placeholder with a copy of the NameValueItem it names, once the whole XML has
 * loaded. When added to a list, it remembers that list and subscribes to the root's XmlLoaded
 * event. The handler then looks up LinkName and clones the match, carrying over CustomVisible. It
 * swaps the clone into this node's position in the remembered list and in the parent Tab's
 * Collection.
 */
using System.Collections;
using Dorderix.Xml;

namespace Apps.XmlParser.ParamTab
{
    public class LinkItem : BaseNode
    {
        [XmlMark(true)]
        public string LinkName;
        [XmlMark(true)]
        public bool CustomVisible = true;
        /// <summary>
        /// Holds the list this node was added to until XmlLoaded fires; it is cleared once the
        /// clone has replaced this node there.
        /// </summary>
        private IList tempList;

        public override void AfterAddedToArray(IList list)
        {
            if (list == null)
            {
                return;
            }
            base.AfterAddedToArray(list);
            tempList = list;
            var root = GetTopBaseNode() as AlgorithmTabRoot;
            if (root != null)
            {
                root.XmlLoaded += root_XmlLoaded;
            }
        }

        private void root_XmlLoaded(object sender, System.EventArgs e)
        {
            var root = sender as AlgorithmTabRoot;
            if (root != null)
            {
                // Unsubscribes first so the replacement runs once and the handler is not left
                // attached to the root.
                root.XmlLoaded -= root_XmlLoaded;
                NameValueItem item = root.FindBaseNodeByName(LinkName) as NameValueItem;
                if (item != null && tempList != null)
                {
                    NameValueItem item2 = item.Clone() as NameValueItem;
                    if (item2 != null)
                    {
                        // The clone takes this node's index: a link at index 2 is removed and the
                        // clone inserted at index 2, keeping sibling order.
                        int i = tempList.IndexOf(this);
                        if (i >= 0)
                        {
                            tempList.Remove(this);
                            item2.CustomVisible = CustomVisible;
                            tempList.Insert(i, item2);
                            tempList = null;
                            item2.SetParentNode(GetParentNode());
                        }

                        // The parent Tab's Collection gets the same in-place swap, using the clone
                        // built above.
                        var parent = GetParentNode<Tab>();
                        if (parent != null)
                        {
                            i = parent.Collection.IndexOf(this);
                            if (i >= 0)
                            {
                                parent.Collection.Remove(this);
                                parent.Collection.Insert(i, item2);
                            }
                        }
                    }
                }
            }
        }
    }
}
