using System.Collections.ObjectModel;
using Apps.Interface;

namespace Apps.XmlParser
{
    /// <summary>
    /// The items of a category. An item that implements IObjectCollection is told when it enters
    /// or leaves the collection.
    /// </summary>
    public class ObjectCollection : ObservableCollection<object>
    {
        public object Parent { get; set; }

        protected override void InsertItem(int index, object item)
        {
            base.InsertItem(index, item);
            (item as IObjectCollection)?.OnAddCollection(this);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            (item as IObjectCollection)?.OnRemoveCollection();
        }

        protected override void SetItem(int index, object item)
        {
            var old = this[index];
            base.SetItem(index, item);
            (old as IObjectCollection)?.OnRemoveCollection();
            (item as IObjectCollection)?.OnAddCollection(this);
        }
    }
}
