using System.Collections.Generic;

namespace DirectoryBrowser
{
    /// <summary>
    /// Folders visited, in order; an item equal to the last one is not added again.
    /// </summary>
    public class BrowserHistory
    {
        private readonly List<DirectoryItemBase> _items = new List<DirectoryItemBase>();

        public void Add(DirectoryItemBase item)
        {
            if (_items.Count == 0 || _items[_items.Count - 1] != item)
                _items.Add(item);
        }
    }
}
