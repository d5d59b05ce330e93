/*
 * Collects bulk adds, inserts and removals into one change event. Each range method sets a flag
 * that mutes the per-item events from the base Add, Insert and RemoveAt, then clears the flag and
 * raises one event listing all affected items and their start index. The dispatch override
 * refreshes any CollectionView listener instead of passing it those arguments.
 */
using System;
using System.Windows.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;

namespace Apps.BaseData
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// While true, OnCollectionChanged raises nothing; the range methods set it only around
        /// their loops.
        /// </summary>
        private bool _suppressNotification;
        public override event NotifyCollectionChangedEventHandler CollectionChanged;
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (!_suppressNotification)
            {
                var handler = CollectionChanged;
                if (handler != null)
                {
                    // Handlers are called one at a time so that a WPF CollectionView subscriber
                    // can be refreshed instead of receiving multi-item arguments, which it does
                    // not accept.
                    foreach (var h in handler.GetInvocationList().Cast<NotifyCollectionChangedEventHandler>())
                    {
                        CollectionView viewCollection = h.Target as CollectionView;
                        if (viewCollection != null)
                        {
                            viewCollection.Refresh();
                        }
                        else
                        {
                            h(this ,args);
                        }
                    }
                }
            }
        }

        public virtual void AddRange(IEnumerable<T> items)
        {
            this._suppressNotification = true;
            // The old count marks where the appended items begin, so the event lists only them.
            int i = this.Count;
            foreach (T item in items)
            {
                Add(item);
            }
            this._suppressNotification = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.Skip(i).ToList(), i));
        }

        public void InsertRange(int index, IEnumerable<T> items)
        {
            this._suppressNotification = true;
            int insertIndex = index;
            foreach (T item in items)
            {
                Insert(insertIndex, item);
                // Each item goes after the previous one, keeping order; e.g. index 2 with three
                // items fills slots 2, 3 and 4, and Take(3) reports them.
                insertIndex++;
            }
            this._suppressNotification = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.Skip(index).Take(insertIndex - index).ToList(), index));
        }

        public void RemoveRange(int start, int count)
        {
            // A start at or past the end removes nothing and raises no event.
            if (Count <= start)
            {
                return;
            }
            this._suppressNotification = true;
            List<Object> removeItems = new List<object>();
            if (start + count > Count)
            {
                // Clips count to the items that exist; e.g. start 3 and count 5 on six items
                // removes three.
                count = Count - start;
            }
            for (int i = 0; i < count; i++)
            {
                removeItems.Add(this[start]);
                // Removing at the same index each time works because every removal shifts the next
                // item into that slot.
                RemoveAt(start);
            }
            this._suppressNotification = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removeItems ,start));
        }
    }
}
