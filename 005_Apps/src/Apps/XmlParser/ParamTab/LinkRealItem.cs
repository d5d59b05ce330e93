/*
 * Binds a property of the enclosing NameValueItem to another NameValueItem found by name. Init
 * subscribes to the root's XmlLoaded event. When that fires, the handler unsubscribes, looks up
 * LinkName and sets the target property on the parent.
 */
using System.Xml;
using Dorderix.Xml;
namespace Apps.XmlParser.ParamTab
{
    public class LinkRealItem:BaseNode
    {
        public string LinkName;
        public string TargetPropertyName;

        public override BaseNode Init(XmlNode node)
        {
            base.Init(node);
            var root = GetTopBaseNode() as AlgorithmTabRoot;
            if (root != null)
            {
                root.XmlLoaded += root_XmlLoaded;
            }
            return this;
        }

        private void root_XmlLoaded(object sender, System.EventArgs e)
        {
            var root = sender as AlgorithmTabRoot;
            if(root!=null)
            {
                root.XmlLoaded -= root_XmlLoaded;
                NameValueItem item = root.FindBaseNodeByName(LinkName) as NameValueItem;
                NameValueItem parent = GetParentNode<NameValueItem>();
                if(item != null && parent!=null)
                {
                    // The property name gets "A" appended: TargetPropertyName "Gain" sets the
                    // property "GainA" to the found item.
                    parent.SetPropertyValueByName(TargetPropertyName + "A", item);
                }
            }
        }
    }
}
