using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using Apps.Interface;
using Dorderix.Xml;

namespace Apps.XmlParser
{
    /// <summary>
    /// Root of a module's display page (&lt;Type&gt;Display.xml): categories of display objects.
    /// The first category holds the objects shown for the module.
    /// </summary>
    public class ParamRoot : BaseNode, IOwner
    {
        public ObservableCollection<object> Categorys;

        public object Owner { get; set; }

        public ObservableCollection<object> CategorysA
        {
            get { return Categorys; }
            set { Categorys = value; }
        }

        public override BaseNode Init(XmlNode node)
        {
            string defaultNameSpaceSave = defaultNameSpace;
            defaultNameSpace = "Apps.XmlParser";
            base.Init(node);
            defaultNameSpace = defaultNameSpaceSave;
            return this;
        }

        /// <summary>The display objects: the items of the first category, or an empty list.</summary>
        public IList<object> GetDisplayList()
        {
            return (Categorys?.OfType<Category>().FirstOrDefault()?.ItemsA as IList<object>) ?? new List<object>();
        }

        public Category GetParamCategoryByName(string name)
        {
            return Categorys?.OfType<Category>().FirstOrDefault(p => p.Name == name);
        }
    }
}
