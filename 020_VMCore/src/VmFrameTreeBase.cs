/*
 * An abstract tree node that builds a dotted full name by walking up its ancestors, and resolves
 * dotted path strings downward through GetNode, nested nodes, IO collections and lists. Subclasses
 * supply GetNode to resolve one path segment. The indexer recurses on the rest of the path, while
 * FullName and GetParent follow Parent links, or Root for VmIO nodes, toward the top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VMControls.Interface;

namespace VM.Core
{
    public abstract class VmFrameTreeBase : ModelBase, IVmFrameBase, IParent, IVmFullPath
    {
        public virtual object Parent { get; set; }
        protected string name = "";
        public virtual string Name
        {
            get { return name; }
            set { this.SetProperty(ref name, value, "Name"); }
        }
        public virtual string UniqueName { get; }
        public string FullName
        {
            get
            {
                string fullName = "";
                var temp = this;
                // The walk stops at a null node or at an ancestor with an empty Name, so an
                // unnamed root is left out; each segment is prepended with a trailing dot.
                while (temp != null && !string.IsNullOrEmpty(temp.Name))
                {
                    // A VmIO segment is wrapped in parentheses when it has a Parent, and the walk
                    // continues from its Root instead of its Parent.
                    if (temp is VmIO)
                    {
                        if (temp.Parent != null)
                            fullName = $"({temp.UniqueName}).{fullName}";
                        else
                            fullName = $"{temp.UniqueName}.{fullName}";
                        temp = (temp as VmIO).Root;
                    }
                    else
                    {
                        fullName = $"{temp.UniqueName}.{fullName}";
                        temp = temp.Parent as VmFrameTreeBase;
                    }
                }
                // Strips the one trailing dot: a child B under a named root A builds "A.B." and
                // returns "A.B"; an empty result is returned unchanged.
                if (fullName.Contains('.'))
                    fullName = fullName.Remove(fullName.LastIndexOf('.'));
                return fullName;
            }
        }
        string IVmFullPath.FullPath => FullName;

        public virtual object this[string sub]
        {
            get
            {
                if (sub == null || sub.Length == 0)
                {
                    return this;
                }
                var path = sub.Split('.');
                object node = null;
                IVmExternPath externPath;
                // When the first segment is enclosed in square brackets and this node implements
                // IVmExternPath, the whole path goes to GetExternNode.
                if (path[0].First() == '[' && path[0].Last() == ']' && (externPath = this as IVmExternPath) != null)
                {
                    return externPath.GetExternNode(sub);
                }
                node = GetNode(path[0]);
                // If the plain key finds nothing, the segment is retried wrapped in percent signs.
                if (node == null)
                    node = GetNode($"%{path[0]}%");
                // IndexOf returns -1 when the path has no dot, so index is 0 and the
                // single-segment node is returned directly.
                var index = sub.IndexOf('.') + 1;
                if (index != 0)
                {
                    var nextNode = sub.Substring(index);
                    var nextSplit = nextNode.Split('.');
                    string nextSplit2 = nextSplit.Length > 1 ? nextSplit[1] : null;
                    if (node is VmFrameTreeBase)
                    {
                        return (node as VmFrameTreeBase)?[nextNode];
                    }
                    else if (node is VmIOCollection)
                    {
                        // For "A.B.C", the IO named B is looked up and indexed with "C" only;
                        // segments after the third are not passed on.
                        return (node as VmIOCollection).GetIO(nextSplit[0])?[nextSplit2];
                    }
                    else if (node is System.Collections.IList)
                    {
                        // List items are cast to VmFrameTreeBase and matched by Name against the
                        // second segment, and the match is then indexed with the third segment.
                        return (node as System.Collections.IList)
                                        .Cast<VmFrameTreeBase>()
                                        .FirstOrDefault(p => p.Name == nextSplit[0])?[nextSplit2];
                    }
                }
                return node;
            }
        }
        public abstract object GetNode(string key);
        /// <summary>
        /// Returns the nearest node that is a T, starting with this one and recursing through
        /// Parent; returns default when the chain ends without one.
        /// </summary>
        T IVmFrameBase.GetParent<T>()
        {
            if (this is T)
            {
                return this as T;
            }
            else if (Parent != null)
            {
                return (Parent as IVmFrameBase).GetParent<T>();
            }
            return default(T);
        }
    }
}
