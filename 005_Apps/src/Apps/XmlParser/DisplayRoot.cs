/*
 * Loads Module(sp)\Display.xml under the current path into a DisplayRoot whose Items collection is
 * observable; Init swaps defaultNameSpace to Apps.XmlParser around base.Init and then restores it.
 */
using System.Xml;
using Dorderix.Xml;
using System.Collections.ObjectModel;
using VM.Utility;
using VM.Utility.SingleInstance;

namespace Apps.XmlParser
{
    public class DisplayRoot : BaseNode
    {
        public ObservableCollection<object> Items = new ObservableCollection<object>();

        static object syncObj = new object();
        public static DisplayRoot instance = null;

        public static DisplayRoot GetInstance()
        {
            lock (syncObj)
            {
                // Each call builds and loads a fresh instance and overwrites the static field, so
                // callers holding an earlier instance keep the old tree.
                instance = new DisplayRoot();
                instance.loadXml(CurrentPathHelper.Instance.GetCurrentPath() + "\\Module(sp)\\Display.xml", false);
            }
            return instance;
        }

        public override  BaseNode Init(XmlNode node)
        {
            string defaultNameSpaceSave = defaultNameSpace;
            defaultNameSpace = "Apps.XmlParser";
            base.Init(node);
            defaultNameSpace = defaultNameSpaceSave;
            return this;
        }
    }
}
