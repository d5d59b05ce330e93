/*
 * Lazily builds one shared CombinRoot on the first GetInstance call by loading
 * Module(sp)\Combination.xml under the current path; later calls return that same object.
 */
using System.Collections.Generic;
using System.Xml;
using Dorderix.Xml;
using VM.Utility;
using VM.Utility.SingleInstance;

namespace Apps.XmlParser
{
    public class CombinRoot : BaseNode
    {
        public List<object> Items;

        private static CombinRoot instance = null;

        public static CombinRoot GetInstance()
        {
            if (instance == null)
            {
                instance=new CombinRoot();
                instance.loadXml(CurrentPathHelper.Instance.GetCurrentPath() + "\\Module(sp)\\Combination.xml", false);
            }
            return instance;
        }

        public override  BaseNode Init(XmlNode node)
        {
            // base.Init runs with defaultNameSpace set to Apps.XmlParser, and the previous value
            // is put back afterwards.
            string defaultNameSpaceSave = defaultNameSpace;
            defaultNameSpace = "Apps.XmlParser";
            base.Init(node);
            defaultNameSpace = defaultNameSpaceSave;
            return this;
        }
        
    }
}
