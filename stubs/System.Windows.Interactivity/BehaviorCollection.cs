// Stand-in for System.Windows.Interactivity.BehaviorCollection (Blend SDK, not served): the
// behaviours of one element; each added behaviour is attached to that element.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        internal BehaviorCollection(DependencyObject owner)
        {
            Owner = owner;
        }

        public DependencyObject Owner { get; }

        /// <summary>
        /// Accepts a behaviour already in the collection, where the Blend SDK collection throws
        /// InvalidOperationException for duplicate items.
        /// </summary>
        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(Owner);
        }

        protected override void SetItem(int index, Behavior item)
        {
            this[index].Detach();
            base.SetItem(index, item);
            item.Attach(Owner);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                item.Detach();
            base.ClearItems();
        }
    }
}
