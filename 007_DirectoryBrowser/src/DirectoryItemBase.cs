/*
 * Models one node of a file tree (the root, a directory or a file) with bindable name, selection
 * and expansion state, and raises change notification through SetProperty. GetFullPath builds the
 * node's path by walking its Parent links. The constructor reads modification time and size
 * through the virtual GetFileInfo, so RemoteDirectoryItem can supply its own file data. Root and
 * directory nodes start with a "...loading..." placeholder in both child collections.
 * RefreshChildren and ModifyNameCmdExecute do nothing here and SearchRelativePath returns null;
 * subclasses override them, and GetHome builds the local root with one directory per ready drive.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Principal;
using System.Windows.Input;
using System.Windows.Media;
using DirectoryBrowser.Util;
using System.Windows;
using FTPClientSdkServer;

namespace DirectoryBrowser
{
    public class DirectoryItemBase : NotifyPropertyChanged
    {

        #region proterty

        /// <summary>
        /// Root covers top nodes such as the local or FTP root. Only Root and Directory get child
        /// collections in the constructor, so for the two file kinds Children and DirChildren stay
        /// null.
        /// </summary>
        public enum ItemType
        {
            /// <summary>
            /// 此电脑之类的根节点
            /// </summary>
            Root,

            /// <summary>
            /// 路径
            /// </summary>
            Directory,

            /// <summary>
            /// 本地文件
            /// </summary>
            LocalFile,
            /// <summary>
            /// 远程文件
            /// </summary>
            RemoteFile
        }

        public enum SystemType { Local, Remote }






        private bool _isExpanded = false;
        private bool _isSelected = false;

        /// <summary>
        /// 父对象
        /// </summary>
        public DirectoryItemBase Parent { get; private set; }

        /// <summary>
        /// RemoteDirectoryItem overrides this to Remote; base nodes report Local.
        /// </summary>
        public virtual SystemType SysType { get; } = SystemType.Local;
        /// <summary>s
        /// 节点是否展开
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        private string _name;

        /// <summary>
        /// 显示的名称
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// 是否节点被选中，注意，选中的并不是IsExpanded。
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// 重命名/新建文件夹
        /// </summary>
        public ICommand ModifyCommand { get; set; } 
        /// <summary>
        /// 重命名/新建文件夹 子类重写
        /// </summary>
        /// <param name="parameter"></param>
        protected virtual void ModifyNameCmdExecute(object parameter)
        {             
            
        }

        /// <summary>
        /// 文件拓展名  这里获取的是当前节点的ftppath来转换显示不同的图标
        /// </summary>
        public string Extension
        {
            get
            {
                if (Type == ItemType.Root) 
                    return "root";
                if (Type == ItemType.Directory) 
                    return "dir";
                // For file types this is the text after the last dot, with the dot kept:
                // "a.tar.gz" gives ".gz", ".bashrc" gives ".bashrc" and "README" gives "default".
                // The values "root" and "dir" match the keys ExtensionImageConvert tests.
                var str = Name.Split('.');
                return str.Length > 1 ? "." + str[str.Length-1] : "default";               
            }
        }

        /// <summary>
        /// 添加路径时转换后显示在路径输入框中的节点字符串
        /// </summary>
        public string NameInPath
        {
            // Only Directory names get a trailing slash; Root and file names stay bare, and
            // GetFullPath relies on this when it joins ancestors.
            get => Name + (Type== ItemType.Directory?"/":string.Empty);
        }

        /// <summary>
        /// 如果是路径，需要内部对象
        /// </summary>
        public ObservableCollection<DirectoryItemBase> Children { get; }

        /// <summary>
        /// 如果是路径，只显示文件夹类型的内部保存的 即Children中文件夹类型列表
        /// </summary>
        public ObservableCollection<DirectoryItemBase> DirChildren { get; }

        public ItemType Type { get; }

        public string Size { get; set; }
        public DateTime DateCreated { get; }
        public DateTime DateModified { get;  }

        public ImageSource ItemIcon { get; }

        public bool IsVisible { get => Type != ItemType.LocalFile; }

        /// <summary>
        /// 此处用于判断后从上次路径中删去本地文件的内容
        /// </summary>
        public bool CanOperate { get; set; } = true;

        /// <summary>
        /// 此处用于在无法获取文件夹信息时仍creat新建 CanCreatNew的文件夹 
        /// </summary>
        public bool CanCreatNew { get; set; } = true;
        #endregion

        #region function

        /// <summary>
        /// Static, so it is shared by every node of every subclass, and RemoteDirectoryItem
        /// refreshes that lock it run one at a time across the whole tree.
        /// </summary>
        internal static readonly object lockObj = new object();
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="name">显示的名称</param>
        /// <param name="parent">父对象</param>
        /// <param name="type">文件类型</param>
        public DirectoryItemBase(string name, DirectoryItemBase parent, ItemType type,bool canOperate = true)
        {
            Parent = parent;
            Name = name;
            Type = type;          
            var fullpath = string.Empty;
            //获取文件路径
            fullpath = GetFullPath();
            //获取文件情报
            if (this is LocalDirectoryItem)
            {
                var local = new FileInfo(fullpath);
            }

            // GetFileInfo is virtual, so for a subclass the override runs here, before the
            // subclass constructor body. For RemoteDirectoryItem this means every new node queries
            // the FTP server.
            var info1 = GetFileInfo();
            DateModified = info1.tFileMTime;
            Size = info1.strFileSize;
                      
            CanOperate = canOperate;
            ModifyCommand = new DelegateCommand(ModifyNameCmdExecute);
            switch (Type)
            {
                case ItemType.Root:
                    Children = new ObservableCollection<DirectoryItemBase>();
                    DirChildren = new ObservableCollection<DirectoryItemBase>();
                    // The placeholder is itself a Directory, so skipping this step when the name
                    // is LOADING_STR keeps each placeholder from building another one without end.
                    if (name != LOADING_STR)
                    {
                        // Children and DirChildren each get their own placeholder object, and that
                        // object has no parent.
                        Children.Add(new DirectoryItemBase(LOADING_STR, null, ItemType.Directory,true));
                        DirChildren.Add(new DirectoryItemBase(LOADING_STR, null, ItemType.Directory, true));
                    }
                        
                    break;
                case ItemType.Directory:
                    Children = new ObservableCollection<DirectoryItemBase>();
                    DirChildren = new ObservableCollection<DirectoryItemBase>();
                    if (name != LOADING_STR){
                        Children.Add(new DirectoryItemBase(LOADING_STR, null, ItemType.Directory, true));
                        DirChildren.Add(new DirectoryItemBase(LOADING_STR, null, ItemType.Directory, true));
                    }
                       
                    

                    break;

            }

        }

        public const string LOADING_STR = "...loading...";
        public const string HOME_NAME = "此电脑";

        /// <summary>
        /// Clears the constructor's placeholders, then adds each drive that reports IsReady as a
        /// Directory with canOperate false. Drives that are not ready are skipped.
        /// </summary>
        public static DirectoryItemBase GetHome()
        {
            DirectoryItemBase home = new DirectoryItemBase(HOME_NAME, null, ItemType.Root,false);
            home.Children.Clear();
            home.DirChildren.Clear();
            foreach (System.IO.DriveInfo f in System.IO.DriveInfo.GetDrives())
            {                 
                if (f.IsReady)
                {
                    // Two separate node objects are made per drive, one for Children and one for
                    // DirChildren, so changing one leaves the other unchanged.
                    home.Children.Add(new DirectoryItemBase(f.Name.Replace("/", string.Empty), home, ItemType.Directory,false));
                    home.DirChildren.Add(new DirectoryItemBase(f.Name.Replace("/", string.Empty), home, ItemType.Directory, false));
                }
                    
            }

            return home;
        }

        /// <summary>
        /// 获取对象的绝对路径
        /// </summary>
        /// <returns>路径</returns>
        public string GetFullPath()
        {
            
            // Each ancestor's NameInPath is put in front of the path. For example, FTP root
            // "FTP根目录" holding directory "x" holding "y.txt" gives "FTP根目录x/y.txt", since Root
            // names get no slash.
            string path = NameInPath;
            DirectoryItemBase current = this;
            while (current.Parent!=null)
            {              
                current = current.Parent;
                // This compares with this class's HOME_NAME, so only an ancestor named like the
                // local root is dropped; a directory "a" under it with file "b.txt" gives
                // "a/b.txt".
                if (current.Name != HOME_NAME)
                    path = current.NameInPath + path;
            }
            return path;
        }

        /// <summary>
        /// 刷新属性与内部集合，如果是目录且已经展开，内部的集合可能不会更新
        /// </summary>
        public virtual void RefreshChildren()
        {

        }

        public virtual DirectoryItemBase SearchRelativePath(string path)
        {
            return null;
        }
        #region 属性获取方法

        /// <summary>
        /// Uses FileInfo on the full path, so a directory's path ends in a slash. Size is filled
        /// only for LocalFile, formatted by FileUtil.StringifyShort; other types get an empty
        /// string.
        /// </summary>
        protected virtual FTPClientData.FTP_FILE_INFO_DISPLAY GetFileInfo() {
            var dirInfo= new FileInfo(GetFullPath());
            return new FTPClientData.FTP_FILE_INFO_DISPLAY()
            {
                tFileMTime = dirInfo.LastWriteTime,
                strFileSize = Type == ItemType.LocalFile ? FileUtil.StringifyShort(dirInfo.Length) : string.Empty
            };
            
        }

        /// <summary>
        /// 检查文件或文件夹命名
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns></returns>
        protected bool CheckName(string name)
        {
            // Returns true when the name has none of the invalid file-name characters. An empty
            // string passes, so callers test for empty names themselves; null throws.
            int idx = name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars());
            return idx < 0;
        }
        #endregion

        #endregion


    }

}
