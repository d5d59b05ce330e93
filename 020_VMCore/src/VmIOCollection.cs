using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VM.Core
{
    /// <summary>
    /// The inputs or outputs of a module, or the parts of a composite IO. Adding an IO tells it
    /// its collection; removing one tells it that it left.
    /// </summary>
    public class VmIOCollection : ObservableCollection<VmIO>
    {
        public VmIOCollection()
        {
        }

        public VmIOCollection(object parent)
        {
            Parent = parent;
        }

        /// <summary>A copy holding the same IOs, with the same parent; the IOs keep their own collection.</summary>
        public VmIOCollection(VmIOCollection source) : base(source.ToList())
        {
            Parent = source.Parent;
        }

        public VmIOCollection(IEnumerable<VmIO> ios) : base(ios.ToList())
        {
        }

        /// <summary>The module or the composite IO that owns this collection.</summary>
        public object Parent { get; set; }

        protected override void InsertItem(int index, VmIO item)
        {
            base.InsertItem(index, item);
            item.OnAddCollection(this);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            item.OnRemoveCollection();
        }

        /// <summary>The IO of this name; a name without percent signs also finds "%name%".</summary>
        public VmIO GetIO(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            return this.FirstOrDefault(p => p.Name == name) ?? this.FirstOrDefault(p => p.Name == $"%{name}%");
        }

        /// <summary>The leaf IO of this name at any depth.</summary>
        public VmIO GetLeafIO(string name)
        {
            return GetAllLeafIO().FirstOrDefault(p => p.Name == name) ?? GetAllLeafIO().FirstOrDefault(p => p.Name == $"%{name}%");
        }

        public List<VmIO> GetAllIO()
        {
            var list = new List<VmIO>();
            foreach (var io in this)
            {
                list.Add(io);
                list.AddRange(io.Children.GetAllIO());
            }
            return list;
        }

        /// <summary>All leaf IOs in depth-first order, those matching the predicate when one is given.</summary>
        public IEnumerable<VmIO> GetAllLeafIO(System.Func<VmIO, bool> predicate = null)
        {
            return GetAllIO().Where(p => p.IsLeafNode && (predicate == null || predicate(p))).ToList();
        }

        /// <summary>All composite IOs at any depth.</summary>
        public IEnumerable<VmIO> GetAllTrunkIO()
        {
            return GetAllIO().Where(p => !p.IsLeafNode).ToList();
        }

        public void SetExecuteCount(uint executeCount)
        {
            foreach (var io in GetAllIO())
                io.ExecuteCount = executeCount;
        }
    }
}
