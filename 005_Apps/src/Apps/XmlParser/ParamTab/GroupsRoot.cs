/*
 * Lazily created singleton, guarded by a lock, that holds the group definitions from
 * Module(sp)\Group.xml under the current path. Init indexes each named item by name so
 * GroupLinkItem can fetch it through the indexer.
 */
using System;
using System.Linq;
using Dorderix.Xml;
using System.Xml;
using System.Collections.ObjectModel;
using Apps.Data;
using VM.Utility.SingleInstance;
using System.Collections;

namespace Apps.XmlParser.ParamTab
{
	public class GroupsRoot : BaseNode
    {
        
        public ObservableCollection<object> Items;
        private static object syncObj = new object();
        public static GroupsRoot instance = null;

        public static GroupsRoot GetInstance()
        {
            lock (syncObj)
            {
                if (instance == null)
                {
                    instance = new GroupsRoot();
                }

                return instance;
            }
        }
        private Hashtable hashtable = new Hashtable();

        private GroupsRoot()
        {
            defaultNameSpace = "Apps.XmlParser.ParamTab";

            defaultFileName = CurrentPathHelper.Instance.GetCurrentPath() + "\\Module(sp)\\Group.xml";

            // Load errors are swallowed, so the singleton is still created and lookups find only
            // what was indexed before the failure.
            try
            {
                loadXml();
            }
            catch 
            {
            }
        }

        public override BaseNode Init(XmlNode node)
        {
            base.Init(node);

            InitItems();
            return this;
        }

        private void InitItems()
        {
            if (Items != null)
            {
                foreach (var p in Items)
                {
                    // The first item with a given name is kept; later items with the same name and
                    // items without a name are not indexed.
                    if (p is IName && (p as IName).Name != null && !hashtable.Contains((p as IName).Name))
                    {
                        hashtable.Add((p as IName).Name, p);
                    }
                }
            }
        }

        public BaseNode this[string name]
        {
            get
            {
                return FindNode(name);
            }
        }

        /// <summary>
        /// Returns null for unknown names; a null name makes Hashtable.ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        private BaseNode FindNode(string name)
        {
            if (hashtable.ContainsKey(name))
            {
                return hashtable[name] as BaseNode;
            }
            return null;
        }
	}
}
