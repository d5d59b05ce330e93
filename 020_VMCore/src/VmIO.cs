using System;
using System.Collections.Generic;
using System.Linq;
using VMControls.Interface;

namespace VM.Core
{
    /// <summary>
    /// An input or output of a module. Composite IOs (IMAGE, POINT, ...) hold their parts in
    /// Children; a leaf holds the value of the latest result. An input is linked to the output
    /// it reads through RelateIO, and an index IO through RelateIndex.
    /// </summary>
    public class VmIO : VmFrameTreeBase, IVmIO, IDisposable
    {
        protected string typeName;
        protected bool visible = true;
        private VmIO relateIO;
        private VmIO relateIndex;
        // IOs whose RelateIO or RelateIndex point at this one.
        private readonly List<VmIO> relatedBy = new List<VmIO>();

        public VmIO()
        {
            children = new VmIOCollection(this);
        }

        public virtual string TypeName
        {
            get => typeName;
            set => this.SetProperty(ref typeName, value, "TypeName");
        }

        public virtual bool Visible
        {
            get => visible;
            set => this.SetProperty(ref visible, value, "Visible");
        }

        /// <summary>The module this IO belongs to.</summary>
        public VmModule Root { get; set; }

        IVmModule IVmIO.Owner => Root;

        public object Tag { get; set; }

        public string CustomName { get; set; }

        public override string UniqueName => Name;

        /// <summary>The collection this IO is in (a module's Inputs/Outputs, or a parent IO's Children).</summary>
        public VmIOCollection CollectionParent { get; private set; }

        private VmIOCollection children;

        public VmIOCollection Children => children;

        /// <summary>The parts of a composite IO; a new collection set here becomes this IO's.</summary>
        public VmIOCollection Childs
        {
            get => children;
            set
            {
                children = value ?? new VmIOCollection();
                children.Parent = this;
            }
        }

        public bool IsLeafNode => Children.Count == 0;

        /// <summary>Number of this IO among its module's IOs (set when the list is numbered).</summary>
        public int Index { get; set; }

        public bool IsOutput
        {
            get
            {
                var collection = CollectionParent;
                while (collection?.Parent is VmIO parentIO)
                    collection = parentIO.CollectionParent;
                return collection != null && Root != null && collection == Root.Outputs;
            }
        }

        /// <summary>The module name and IO name, such as "Blob1.Count".</summary>
        public string ModulePathName => Root == null ? Name : $"{Root.Name}.{Name}";

        #region 标志
        public bool IsForce { get; protected set; }
        public bool CustomVisibleA { get; set; } = true;
        public bool CanSubscribeA { get; set; } = true;
        public bool IsPrefer { get; set; }
        public bool VisibleInResultTree { get; set; } = true;
        public bool IsPrivate { get; set; }
        public bool IsReturnRelateValue { get; set; }
        public bool AutoSubscribe { get; set; }
        public bool AutoSubscribeByOther { get; set; }
        public bool IsResultShow { get; set; }
        #endregion

        /// <summary>Index of the value type in the server's output type list (int, float, string, image, pointset, byte).</summary>
        public uint ValueTypeIndex
        {
            get
            {
                switch (TypeName)
                {
                    case "int": return 1;
                    case "float": return 2;
                    case "string": return 3;
                    case "image": return 4;
                    case "pointset": return 5;
                    case "byte": return 6;
                    default: return 0;
                }
            }
        }

        #region 值
        private object value;

        /// <summary>Execution count of the result the value comes from.</summary>
        public uint ExecuteCount { get; set; }

        /// <summary>Value of the latest result (an array of int, float, string or byte[]).</summary>
        public object Value => value;

        internal void SetValue(object newValue, uint executeCount)
        {
            value = newValue;
            ExecuteCount = executeCount;
            OnPropertyChanged("Value");
        }

        /// <summary>The value when it belongs to the given execution (0: any), else null.</summary>
        public object GetValue(uint executeCount)
        {
            if (executeCount == 0 || executeCount == ExecuteCount)
                return value;
            return null;
        }
        #endregion

        #region 关联
        public VmIO RelateIO
        {
            get => relateIO;
            set
            {
                if (relateIO == value) return;
                relateIO?.RemoveRelatedBy(this);
                relateIO = value;
                relateIO?.relatedBy.Add(this);
                OnPropertyChanged("RelateIO");
            }
        }

        public VmIO RelateIndex
        {
            get => relateIndex;
            set
            {
                if (relateIndex == value) return;
                relateIndex?.RemoveRelatedBy(this);
                relateIndex = value;
                relateIndex?.relatedBy.Add(this);
                OnPropertyChanged("RelateIndex");
            }
        }

        private void RemoveRelatedBy(VmIO io)
        {
            if (io.relateIO != this && io.relateIndex != this)
                relatedBy.Remove(io);
        }

        /// <summary>
        /// Drops this IO's own links and the links of the IOs that point at it. Returns those IOs
        /// with how they pointed here: 0 RelateIO here and RelateIndex elsewhere (Item3), 1 only
        /// RelateIndex here, 2 both here.
        /// </summary>
        internal List<Tuple<int, VmIO, VmIO>> ClearRelation()
        {
            var result = new List<Tuple<int, VmIO, VmIO>>();
            foreach (var io in relatedBy.ToList())
            {
                if (io.relateIO == this && io.relateIndex == this)
                    result.Add(Tuple.Create(2, io, (VmIO)null));
                else if (io.relateIO == this)
                    result.Add(Tuple.Create(0, io, io.relateIndex));
                else
                    result.Add(Tuple.Create(1, io, (VmIO)null));
                if (io.relateIO == this) io.RelateIO = null;
                if (io.relateIndex == this) io.RelateIndex = null;
            }
            RelateIO = null;
            RelateIndex = null;
            return result;
        }

        /// <summary>Unbinds the global variable this IO is bound to; returns the variable's path, or "".</summary>
        public string UnBindingGlobalVariable()
        {
            var old = RelateIO;
            if (old == null || old.Root == null || old.Root.ID != 13000)
                return "";
            RelateIO = null;
            return old.ModulePathName;
        }
        #endregion

        #region 集合
        internal virtual void OnAddCollection(VmIOCollection vmIOCollection)
        {
            CollectionParent = vmIOCollection;
            Parent = vmIOCollection.Parent as VmIO;
        }

        internal virtual void OnRemoveCollection()
        {
            ClearRelation();
            CollectionParent = null;
        }
        #endregion

        /// <summary>All leaf IOs below this one, or this one when it is a leaf.</summary>
        public IEnumerable<VmIO> GetAllLeafIO()
        {
            if (IsLeafNode)
                return new[] { this };
            return Children.GetAllLeafIO();
        }

        public override object GetNode(string key)
        {
            return Children.GetIO(key);
        }

        #region 订阅撤销
        internal void Subscribe_Redo(UnRedo_SubscribeData data, IUnRedoParams unRedoParams)
        {
            ApplySubscribe(data.ModuleFullName, data.NewSubList);
        }

        internal void Subscribe_Undo(UnRedo_SubscribeData data, IUnRedoParams unRedoParams)
        {
            ApplySubscribe(data.ModuleFullName, EvaluateSubList(data.OldSubList));
        }

        /// <summary>Completes the record with the subscriptions the module has now.</summary>
        internal void Subscribe_Update(UnRedo_SubscribeData data)
        {
            data.OldSubList = EvaluateSubList(data.OldSubList);
            data.NewSubList = (VmSolution.Instance[data.ModuleFullName] as VmModule)?.GetModuleAllSubscribe();
        }

        private static object EvaluateSubList(object subList)
        {
            return subList is System.Linq.Expressions.Expression<Func<object>> exp ? exp.Compile()() : subList;
        }

        private static void ApplySubscribe(string moduleFullName, object subList)
        {
            (VmSolution.Instance[moduleFullName] as VmModule)?.SetModuleAllSubscribe(subList as List<Tuple<string, VmIO, VmIO>>);
        }

        /// <summary>
        /// A module's subscription record is registered once per step: refused when the latest
        /// step already holds one for the same module.
        /// </summary>
        internal bool CanRegisterSubscribe(IBuilder builder, IUnRedoOperation operation)
        {
            var name = (operation as SubscribeUnRedoAction)?.Data?.ModuleFullName;
            return builder == null || !builder.Actions.OfType<SubscribeUnRedoAction>().Any(p => p.Data?.ModuleFullName == name);
        }
        #endregion

        public virtual void Dispose()
        {
            ClearRelation();
            foreach (var child in Children.ToList())
                child.Dispose();
        }
    }
}
