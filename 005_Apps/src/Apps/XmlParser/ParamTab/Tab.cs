using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using Dorderix.Xml;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// One page of a parameter page root: its categories, and Collection, the items of all of
    /// them in order.
    /// </summary>
    public class Tab : BaseParamNode
    {
        [XmlMark(true)]
        public int TabType;

        [XmlMark(true)]
        public bool IsVisible = true;

        public ObservableCollection<object> Categorys;

        private ObservableCollection<object> collection;

        /// <summary>
        /// The items of all categories, in order, gathered on first use (not a field, so that a
        /// clone or a save of the tab does not hold a second copy of the items).
        /// </summary>
        public ObservableCollection<object> Collection
        {
            get
            {
                if (collection == null)
                {
                    collection = new ObservableCollection<object>();
                    foreach (var category in (Categorys ?? new ObservableCollection<object>()).OfType<Category>())
                    {
                        if (category.ItemsA == null)
                            continue;
                        foreach (var item in category.ItemsA)
                        {
                            collection.Add(item);
                        }
                    }
                }
                return collection;
            }
        }

        public ObservableCollection<object> CategorysA
        {
            get { return Categorys; }
            set
            {
                Categorys = value;
                collection = null;
                OnPropertyChanged("CategorysA");
            }
        }

        public override BaseNode Init(XmlNode node)
        {
            base.Init(node);
            collection = null;
            return this;
        }

        public void OnXmlLoaded()
        {
            foreach (var item in Collection.OfType<NameValueItem>().ToList())
            {
                item.XmlLoadedTask();
            }
        }

        /// <summary>Reads every item that needs it; false at the first failure.</summary>
        public bool InitItemsValueUnit()
        {
            foreach (var item in Collection.OfType<NameValueItem>().ToList())
            {
                if (item.NeedInit && item.GetParamUnit() == -1)
                    return false;
            }
            return true;
        }

        /// <summary>Reads every item that needs it; false when one of them failed.</summary>
        public bool GetItemsValueUnit(bool isGetFromModule = false)
        {
            bool ok = true;
            foreach (var item in Collection.OfType<NameValueItem>().ToList())
            {
                if (!item.NeedInit)
                    continue;
                item.IsGetFromModule = isGetFromModule;
                if (item.GetParamUnit() == -1)
                    ok = false;
                item.IsGetFromModule = false;
            }
            return ok;
        }

        public void DoIniter()
        {
            foreach (var item in Collection.OfType<NameValueItem>().ToList())
            {
                item.InniterBusiness();
            }
        }

        public void DoFinish()
        {
            foreach (var item in Collection.OfType<NameValueItem>().ToList())
            {
                item.OnInniterBusinessFinish();
            }
        }

        /// <summary>The first item of this tab with that name.</summary>
        public BaseNode FindBaseNodeByName(string name)
        {
            return Collection.OfType<NameValueItem>().FirstOrDefault(p => p.Name == name);
        }

        public Category FindCategoryByName(string name)
        {
            return Categorys?.OfType<Category>().FirstOrDefault(p => p.Name == name);
        }

        /// <summary>The items of the tab, each followed by the children of a container item.</summary>
        public IEnumerable<BaseNode> AllNodes()
        {
            foreach (var item in Collection.OfType<BaseNode>().ToList())
            {
                yield return item;
                var children = (item as ISubChild)?.SubChildren;
                if (children == null)
                    continue;
                foreach (var child in children.OfType<BaseNode>())
                {
                    yield return child;
                }
            }
        }
    }
}
