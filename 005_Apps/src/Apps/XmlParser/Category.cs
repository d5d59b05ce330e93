/*
 * Represents one category node whose Items list holds filters, combinations, objects and
 * name-value items, and gives searches over that tree. Init runs the base initialisation and then
 * links Items back to this category as parent. The filter and combination searches recurse into
 * each Combination's Filters list, while the object search reads only the top level. Properties
 * ending in A wrap the plain fields and raise PropertyChanged, though some setters do not.
 * IsVisible is kept in step by VisibleChanged, which counts the visible name-value items at the
 * top level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Dorderix.Xml;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using System.Collections;
using Apps.UIHelper.Extern;
using Apps.XmlParser.ParamTab;
using Apps.Interface;



namespace Apps.XmlParser
{
    public class Category : BaseNode, IItemsRoot, INotifyPropertyChanged, IName
    {
        
        /// <summary>
        /// Root list of this category; entries are told apart by type checks below, and only
        /// Combination entries are searched further down.
        /// </summary>
        public ObjectCollection Items = new ObjectCollection();



        [XmlMarkAttribute(true)]  public string EHelp = null;
        [XmlMarkAttribute(true)]  public string CHelp = null;
        [XmlMarkAttribute(true)]  public string okcolor = null;
        [XmlMarkAttribute(true)]  public string ngcolor = null;
        [XmlMarkAttribute(true)] public string Name = null;
        [XmlMarkAttribute(true)] public string Description = null;

        public const string arriveTimeLow = "fArrivalTimeStampLow";
        public const string arriveTimeHigh = "fArrivalTimeStampHigh";
        public const string leaveTimeLow = "fLeaveTimeStampLow";
        public const string leaveTimeHigh = "fLeaveTimeStampHigh";
        public const int Out_HiddenFilterCount_Shell = 6;
        public const int Out_HiddenFilterCount_ReadData = 5;
        public const int In_HiddenFilterCount_Shell = 0;
        public const int In_HiddenFilterCount_ReadData = 0;
        /// <summary>
        /// 允许一次添加的最大输入筛选条件控件
        /// </summary>
        public int MaxAddInputFilterCount { get { return 32; } }
        /// <summary>
        /// 最大输入筛选条件控件
        /// </summary>
        public int MaxInputFilterCount { get { return 32; } }

        /// <summary>
        /// Backing field for CustomVisibleA; writing it directly raises no change notification and
        /// does not refresh any item.
        /// </summary>
        public bool CustomVisible = true;

        [XmlMarkAttribute(true)] public bool IsDeleteSubscribe = true;

        /// <summary>
        /// Plain wrapper over the field that raises no PropertyChanged.
        /// </summary>
        public bool IsDeleteSubscribeA { get { return IsDeleteSubscribe; } set { IsDeleteSubscribe = value; } }

        public override BaseNode Init(XmlNode node)
        {
            // The base initialisation runs first, then the parent link is set; the method returns
            // this so the caller receives the node.
            base.Init(node);

			Items.Parent = this;


            return this;
        }

        /// <summary>
        /// The notification is raised even when the same collection is assigned again.
        /// </summary>
        public ObjectCollection ItemsA { get { return Items; } set { if (Items != value) { Items = value; } OnPropertyChanged("ItemsA"); } }

        /// <summary>
        /// 根据style属性查找控件
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        internal List<Filter> GetAllFilterByStyle(string ValueType)
        {
            List<Filter> list = new List<Filter>();
            // Despite its name, this matches on ValueType and not on Style; it starts from the
            // top-level Items and returns an empty list when Items is null.
            GetFilterByValueType(Items, ValueType, list);
            return list;
        }

        /// <summary>
        /// 查找属性值为name的筛选条件控件
        /// </summary>
        /// <param name="name">属性值</param>
        /// <param name="subList">查找的控件列表</param>
        /// <param name="allList">返回的列表</param>
        public void GetFilterByValueType(IList subList, string ValueType, List<Filter> allList)
        {
            if (subList == null || allList == null) return;
            foreach (object o in subList)
            {
                if (o is Filter)
                {
                    Filter tempC = o as Filter;
                    // Only visible filters with an exact, case-sensitive ValueType match are
                    // added.
                    if (tempC.ValueType == ValueType  && tempC.Visible)
                    {
                        allList.Add(tempC);
                    }
                }
                if (o is Combination)
                {
                    Combination tempE = o as Combination;
                    if (tempE.Filters != null)
                    {
                        // Recursion enters a nested combination whether or not that combination is
                        // visible, so visible filters inside hidden groups are still returned.
                        GetFilterByValueType(tempE.Filters, ValueType, allList);
                    }
                }
            }
        }

        /// <summary>
        /// 根据style属性查找控件
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<Combination> GetAllCombinationByStyle(string name)
        {
            // Only Combination entries in Items start a search; filters at the top level are
            // ignored.
            List<Combination> list = new List<Combination>();      
            if (Items != null)
            {
                foreach (object o in Items)
                {
                    if (o is Combination)
                    {
                        GetCombinationByStyle(o as Combination, name, list);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// 查找属性值为name的筛选条件控件
        /// </summary>
        /// <param name="name">属性值</param>
        /// <param name="subList">查找的控件列表</param>
        /// <param name="allList">返回的列表</param>
        public void GetCombinationByStyle(Combination combination, string name, List<Combination> allList)
        {
            // A matching visible combination is added and its children are not searched, so if A
            // (Style x) contains B (Style x), only A is returned; a combination that matches but
            // is hidden still has its children searched.
            if (combination.Style == name && combination.Visible)
            {
                allList.Add(combination);
                return;
            }
            if (combination.Filters != null)
            {
                foreach (object o in combination.Filters)
                {
                    if (o is Combination)
                    {
                        GetCombinationByStyle(o as Combination, name, allList);
                    }
                }
            }
        }
  
        /// <summary>
        /// Checks only the top level of Items and returns the first entry whose Name matches, or
        /// null if none does.
        /// </summary>
        public Object GetObjectByName(string name)
        {
            if (Items != null)
            {
                foreach (object o in Items)
                {
                    if (o is Object)
                    {
                        if ((o as Object).Name == name)
                        {
                            return o as Object;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Depth-first, pre-order search: the first match wins, and a combination is tested before
        /// its children.
        /// </summary>
        public Combination GetCombinationByName(string name, bool LanguageEnable = true)
        {
            if (Items != null)
            {
                foreach (object o in Items)
                {
                    if (o is Combination)
                    {
                        Combination combination = GetCombinationByName(o as Combination, name, LanguageEnable);
                        if (combination != null) return combination;
                    }
                }
            }
            return null;
        }
        public Combination GetCombinationByName(Combination combination, string name, bool LanguageEnable)
        {
            string itemName = combination.Name;

            if (LanguageEnable)
            {
                // With LanguageEnable true, the localized text of the name is compared, so the
                // caller must pass the translated name.
                itemName = Apps.Localization.AppLocalizationService.GetLang(combination.Name);
            }

            if (itemName == name)
            {
                return combination;
            }
            if (combination.Filters != null)
            {
                foreach (object o in combination.Filters)
                {
                    if (o is Combination)
                    {
                        Combination temp = GetCombinationByName(o as Combination, name, LanguageEnable);
                        if (temp != null) return temp;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 返回所有筛选条件控件（递归进入结合搜寻筛选条件）
        /// </summary>
        /// <returns></returns>
        public IList<Filter> GetAllFilters()
        {
            List<Filter> allFilters = new List<Filter>();
            // Unlike GetFilterByValueType, this collects every filter with no Visible or type
            // check.
            GetFilters(this.Items, allFilters);
            return allFilters;
        }

        private void GetFilters(IList srcList, List<Filter> retList)
        {
            if (srcList == null || retList == null) return;
            foreach (object o in srcList)
            {
                // Because of the else if, only an entry that is not a Filter is treated as a
                // combination container.
                if (o is Filter )
                {
                    Filter filter = o as Filter;                                        
                    retList.Add(filter);
                }
                else if (o is Combination)
                {
                    Combination combination = o as Combination;
                    if (combination.Filters != null)
                    {
                        GetFilters(combination.Filters, retList);
                    }
                }
            }
        }

        object IItemsRoot.GetItemByName(string name)
        {
            // A category named "display" (in any letter case) looks up top-level Object entries;
            // any other category searches all filters, including those nested in combinations.
            if (NameA.ToLower() == "display")
                return ItemsA.OfType<Object>().FirstOrDefault(p => p.NameA == name);
            else
                return GetAllFilters().FirstOrDefault(p => p.NameA == name);

        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// field: puts XmlIgnore on the event's compiler-made backing field, keeping subscribers
        /// out of XML serialization.
        /// </summary>
        [field: XmlIgnore]
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion






        #region IName Members

        /// <summary>
        /// Through the IName interface the name can be read but not changed; the setter drops the
        /// value.
        /// </summary>
        string IName.Name
        {
            get
            {
                return Name;
            }
            set
            {
                
            }
        }

        #endregion

        /// <summary>
        /// Both setters raise the notification even when the value does not change.
        /// </summary>
        public string NameA { get { return Name; } set { Name = value; OnPropertyChanged("NameA"); } }
        public string DescriptionA { get { return Description; } set { Description = value; OnPropertyChanged("DescriptionA"); } }

        virtual public bool CustomVisibleA
        {
            get { return CustomVisible; }
            set
            {
                if (CustomVisible != value)
                {
                    CustomVisible = value;
                    OnPropertyChanged("CustomVisibleA");


                     // After a real change, each top-level NameValueItem raises a GroupName change
                     // so that bindings read that value again.
                     ItemsA.OfType<NameValueItem>()
                                .ToList().ForEach(p => p.OnPropertyChanged("GroupName"));
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }


        public bool LinePartVisible
        {
            get
            {
                // False only for the first category in the parent Tab's Categorys list; the parent
                // node is expected to be a Tab.
                return (GetParentNode() as Tab).Categorys.IndexOf(this)!=0;
            }
        }


        /// <summary>
        /// Returns the runtime type name, so a subclass reports its own name.
        /// </summary>
        public virtual string DisplayType
        {
            get { return this.GetType().Name; }
        }

        /// <summary>
        /// 是否完全隐藏了  当规则属性全部不可用时,整个项隐藏
        /// </summary>
       private bool isVisible = true;
        /// <summary>
        /// The setter raises no PropertyChanged, so bindings are not told about a change.
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;

            }
        }

        /// <summary>
        /// Returns true only when IsVisible flips; for example, with IsVisible true and no
        /// top-level NameValueItem custom-visible, IsVisible becomes false and true is returned.
        /// </summary>
        internal bool VisibleChanged()
        {
            bool oldVisible = IsVisible;

            int visibleCount = 0;
            foreach (object o in ItemsA)
            {
                if (o is NameValueItem)
                {
                    if (o is NameValueItem && (o as NameValueItem).CustomVisibleA) visibleCount++;
                }
            }

            // These are the two cases where there is no change: some items are visible and the
            // category is already visible, or none are visible and it is already hidden.
            if ((visibleCount > 0 && oldVisible) || (visibleCount == 0 && !oldVisible))
            {
                return false;
            }

            IsVisible = (visibleCount > 0);


            return true;

        }

    }
   

}
