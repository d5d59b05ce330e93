/*
 * Models one node of a bindable tree. A node holds a display name, a held target object, a
 * selection flag and two guid strings, and raises PropertyChanged for the bound values. Nodes link
 * only upward through ParentNode, and GetTopNode follows those links.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Apps.Data.Common
{
    public class SubTreeNode : INotifyPropertyChanged
    {

        /// <summary>
        /// Static and writable, so all nodes share one value, resolved through the resource helper
        /// when the class is first used.
        /// </summary>
        public static string NullName
            = VM.Utility.ResourceHelper.FindResoure("RunParam_None", "无");//全局参数有None和复位功能，保留None，把None名称默认改为"无";
        private bool _bIsSelected = false;
        private string _DisplayName;
        private object _HolderTarget;
        /// <summary>
        /// 模板主键guid
        /// </summary>
        private string _ownerGuid;
        /// <summary>
        /// 父级模板guid
        /// </summary>
        private string _parentGuid;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public object ParentNode { get; set; }

        public string DisplayNameA
        {
            get => _DisplayName;
            set
            {
                if (_DisplayName != value)
                {
                    _DisplayName = value;
                    OnPropertyChanged("DisplayNameA");
                }
            }
        }

        public object HolderTarget
        {
            get => _HolderTarget;
            set
            {
                // The object comparison is by reference, so two separately boxed equal numbers
                // still count as a change and raise the event.
                if (_HolderTarget != value)
                {
                    _HolderTarget = value;
                    OnPropertyChanged("HolderTarget");
                }
            }
        }

        public virtual IList EnumEntrysA { get; set; }

        /// <summary>
        /// Recurses while the parent is a SubTreeNode. For leaf→B→host it returns host, and a null
        /// parent returns null. The parent chain must not loop.
        /// </summary>
        public object GetTopNode()
        {
            if (ParentNode is SubTreeNode)
            {
                return (ParentNode as SubTreeNode).GetTopNode();
            }
            else
            {
                return ParentNode;
            }
        }

        public bool IsSelected
        {
            get { return _bIsSelected; }
            // Raises IsSelected on every assignment, even when the value is unchanged.
            set { _bIsSelected = value; OnPropertyChanged("IsSelected"); }
        }

        /// <summary>
        /// 模板主键guid
        /// </summary>
        public string OwnerGuid
        {
            get => _ownerGuid;
            set { _ownerGuid = value; }
        }

        /// <summary>
        /// 父级模板guid
        /// </summary>
        public string ParentGuid
        {
            get => _parentGuid;
            set { _parentGuid = value; }
        }
    }
}
