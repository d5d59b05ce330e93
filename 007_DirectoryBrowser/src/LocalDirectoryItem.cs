/*
 * Represents one node of a tree that mirrors the local file system, on top of DirectoryItemBase.
 * GetHome builds a root node with one child per ready drive. RefreshChildren reloads a node from
 * disk under lockObj: directories go into both Children and DirChildren, and files go only into
 * Children. SearchRelativePath walks a slash-separated path downward and refreshes each level
 * before it matches. ModifyNameCmdExecute reads a ModifyName window to rename this item or create
 * a directory or file inside it, and reports each rejected input with a message box.
 */
using System;
using System.Windows;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;

namespace DirectoryBrowser
{
    public class LocalDirectoryItem : DirectoryItemBase
    {
        /// <summary>
        /// 所在系统的类型，指明是本地系统还是远程系统
        /// </summary>
        public override SystemType SysType { get; } = SystemType.Local;

        public LocalDirectoryItem(string name, DirectoryItemBase parent, DirectoryItemBase.ItemType type, bool canOperate = true) : base(name, parent, type, canOperate)
        {
            // A node with no parent is the root, so it starts expanded.
            if (parent == null)
                this.IsExpanded = true;
        }

        /// <summary>
        /// 获取本地文件树的根目录
        /// </summary>
        /// <returns></returns>
        public static DirectoryItemBase GetHome()
        {
            // The root is built with canOperate false, and so is each drive entry below.
            LocalDirectoryItem root = new LocalDirectoryItem(HOME_NAME, null, DirectoryItemBase.ItemType.Root, false);
            root.Children.Clear();
            root.DirChildren.Clear();

            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady)
                {
                    // Children and DirChildren get separate instances for the same drive, so state
                    // set on one object does not appear on the other. Forward slashes are stripped
                    // from the name, so a drive named "/" gets an empty name.
                    root.Children.Add(new LocalDirectoryItem(drive.Name.Replace("/", string.Empty), root, DirectoryItemBase.ItemType.Directory, false));
                    root.DirChildren.Add(new LocalDirectoryItem(drive.Name.Replace("/", string.Empty), root, DirectoryItemBase.ItemType.Directory, false));
                }
            }

            return root;
        }

        /// <summary>
        /// 刷新子文件(夹)，包括子文件夹和所有子文件
        /// </summary>
        public override void RefreshChildren()
        {
            // Refreshes that share lockObj run one at a time, so two threads cannot interleave
            // their Clear and Add calls.
            lock (lockObj)
            {
                // The check is by name, so any node whose Name equals HOME_NAME is skipped.
                if (this.Name == HOME_NAME)     //根目录不需要刷新
                    return;

                if (this.Type == ItemType.LocalFile)    //文件不需要刷新
                    return;

                try
                {
                    // Both listings are read before anything is cleared, so if either read throws,
                    // the old children stay in place.
                    string[] ChildDirs = System.IO.Directory.GetDirectories(this.GetFullPath());
                    string[] ChildFiles = System.IO.Directory.GetFiles(this.GetFullPath());

                    Children.Clear();                   //清除所有子目录
                    DirChildren.Clear();

                    foreach (string dir in ChildDirs)       //构造子目录结构
                    {
                        // Hidden directories are left out, tested by the text of their attributes.
                        // Files are not filtered this way.
                        if (new System.IO.DirectoryInfo(dir).Attributes.ToString().Contains("Hidden") == false)
                        {
                            // The child name is the listed path with the parent's full path text
                            // removed. For example, with a parent path of "C:\data\" and an entry
                            // "C:\data\logs", the name becomes "logs".
                            Children.Add(new LocalDirectoryItem(dir.Replace(this.GetFullPath(), string.Empty), this, DirectoryItemBase.ItemType.Directory, true));
                            DirChildren.Add(new LocalDirectoryItem(dir.Replace(this.GetFullPath(), string.Empty), this, DirectoryItemBase.ItemType.Directory, true));
                        }
                    }

                    foreach (string file in ChildFiles)     //构造子文件结构
                    {
                        Children.Add(new LocalDirectoryItem(file.Replace(this.GetFullPath(), string.Empty), this, DirectoryItemBase.ItemType.LocalFile, true));
                    }
                }
                catch(Exception ex)
                {
                    // The error is only shown, and the method returns normally to its caller.
                    MessageBox.Show(ex.Message);
                    
                }
                
            }

        }

        public override DirectoryItemBase SearchRelativePath(string path)
        {
            DirectoryItemBase searchItem = this;
            // Splitting on slash yields empty segments for leading, trailing or doubled
            // separators; they are skipped.
            foreach (string dirName in path.Split('/'))
            {
                if (string.IsNullOrEmpty(dirName))
                    continue;

                // Each level is reloaded from disk before matching, so the walk sees current
                // contents. For "a/b" the walk refreshes this node, picks child "a", refreshes
                // "a", then picks "b".
                searchItem.RefreshChildren();
                if (dirName == string.Empty)     //顶层目录的名称要特殊处理，顶层目录的Name在查找时是空字符串
                    continue;

                // A path segment equal to HOME_NAME returns the root only when the search starts
                // at the root.
                if (dirName == HOME_NAME && this.Name == HOME_NAME)
                    return this;

                // Files can match as well as directories. The comparison is exact, and the first
                // match wins. A segment with no match makes the whole search return null.
                var result = from child in searchItem.Children where child.Name == dirName select child;
                if (result.Count() <= 0)
                    return null;
                else
                    searchItem = result.First();

            }

            return searchItem;
        }

        /// <summary>
        /// The parameter must be the ModifyName window that holds the typed name and the operation.
        /// </summary>
        protected override void ModifyNameCmdExecute(object parameter)
        {
            //检测待修改名称的文件名是否为空
            //文件还要添加后缀名
            string strName = this.Type == ItemType.Directory ? (parameter as ModifyName).txtBox_name.Text : (parameter as ModifyName).txtBox_name.Text + System.IO.Path.GetExtension(this.GetFullPath());
            if (string.IsNullOrEmpty((parameter as ModifyName).txtBox_name.Text))
            {
                MessageBox.Show("名称不能为空！");
                return;
            }

            if (!CheckName(strName))
            {
                MessageBox.Show("含有非法字符！");
                return;
            }

            ModifyName.OperationType OpeType = (parameter as ModifyName).OpeType;
            // A rename targets the parent's path and a create targets this item's path. The name
            // is appended with no separator added.
            string fullPath = (OpeType == ModifyName.OperationType.Rename) ? this.Parent.GetFullPath() + strName : this.GetFullPath() + strName;
            // A rename only conflicts with an existing item of the same kind, while a create
            // conflicts with any file or directory.
            bool flag = (OpeType == ModifyName.OperationType.Rename) ? (this.Type == ItemType.Directory ? System.IO.Directory.Exists(fullPath) : System.IO.File.Exists(fullPath))
                                                                    : (System.IO.Directory.Exists(fullPath) || System.IO.File.Exists(fullPath)) ? (true) : (false);
            //检测是否已有相同的目录
            if (flag)
            {
                MessageBox.Show("名称重复！" + fullPath);
                return;
            }

            //都通过了以后
            switch (OpeType)
            {
                case ModifyName.OperationType.Rename:
                    if (this.Type == ItemType.Directory)
                    {
                        if(fullPath.Length <= 248)
                        {
                            System.IO.Directory.Move(this.GetFullPath(), fullPath);
                        }
                        else
                        {
                            MessageBox.Show("文件名过长");
                            return;
                        }
                        
                    }
                    else
                    {
                        try
                        {
                            System.IO.File.Move(this.GetFullPath(), fullPath);
                        }
                        catch
                        {
                            MessageBox.Show("重命名失败");
                            return;
                        }
                        
                    }

                    // The Name changes only after the move on disk has succeeded.
                    this.Name = strName;
                    break;
                case ModifyName.OperationType.CreatDirectory:
                    if(fullPath.Length <= 248)
                    {
                        System.IO.Directory.CreateDirectory(fullPath);
                    }
                    else
                    {
                        MessageBox.Show("文件名过长");
                    }
                    
                    break;
                default:
                    if(fullPath.Length <= 248)
                    {
                        // File.Create returns an open stream, and disposing it releases the handle
                        // so the new file is not left open.
                        System.IO.File.Create(fullPath).Dispose();
                    }
                    else
                    {
                        MessageBox.Show("文件名过长");
                    }
                  
                    break;

            }
            (parameter as ModifyName).Close();
        }
    }
}
