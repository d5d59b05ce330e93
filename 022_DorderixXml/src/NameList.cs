/*
 * A non-generic, unsynchronized collection of IName items backed by a list, allowing only adding,
 * counting, copying and enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dorderix.Xml
{
    /// <summary>
    /// 带名字节点的集合（BaseNode.PraPropertys）
    /// </summary>
    public class NameList : ICollection
    {
        private readonly List<IName> items = new List<IName>();

        public void Add(IName item)
        {
            items.Add(item);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            // SyncRoot is the inner list, so callers that lock on it share one lock object per
            // NameList.
            get { return items; }
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)items).CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
