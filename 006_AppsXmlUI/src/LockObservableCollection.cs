using System.Collections.ObjectModel;

namespace Apps.XmlUI
{
    /// <summary>
    /// An ObservableCollection whose changes are made under one lock, so that threads logging at
    /// the same time do not corrupt it.
    /// </summary>
    public class LockObservableCollection<T> : ObservableCollection<T>
    {
        private readonly object _lock = new object();

        protected override void InsertItem(int index, T item)
        {
            lock (_lock)
            {
                base.InsertItem(index, item);
            }
        }

        protected override void RemoveItem(int index)
        {
            lock (_lock)
            {
                base.RemoveItem(index);
            }
        }
    }
}
