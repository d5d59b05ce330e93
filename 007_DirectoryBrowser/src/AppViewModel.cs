/*
 * View model for a two-pane file manager with the local file system on one side and a remote FTP
 * server on the other. Each pane's selection, path text, child list and counts live in properties.
 * The constructor wires five commands to private handlers through DelegateCommand. Uploads and
 * downloads walk folders recursively and call FTPClientSdkManager.Instance, passing back an int: 0
 * for success, -1 when the run ended, was skipped or failed without a code, and any other value as
 * a device error code shown in hex. The isDuplicate and result fields carry the answer to the
 * replace prompt from one DownloadFile call to the next within a batch.
 */
using DirectoryBrowser.Model;
using FTPClientSdkServer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace DirectoryBrowser
{
    public class AppViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// When true, DownloadFile asks the user at the next name clash. After "Yes" (replace all)
        /// or Cancel it becomes false, so later clashes in the same batch reuse the stored result
        /// and are not asked again.
        /// </summary>
        private bool isDuplicate = true;
        /// <summary>
        /// Remote file paths picked as a group. When this list is non-empty, file delete and file
        /// download act on every entry instead of on CurrentRemoteItem alone.
        /// </summary>
        private List<string> _downloadList = new List<string>();
        /// <summary>
        /// Remote folder paths picked as a group. When non-empty, folder delete and folder download
        /// loop over these instead of using the single current item.
        /// </summary>
        private List<string> _downloadDirsList = new List<string>();
        #region 本地
        /// <summary>
        /// Every property in these regions writes its backing field through SetProperty from
        /// NotifyPropertyChanged. The constructor sets some fields directly and so skips that call.
        /// </summary>
        private ObservableCollection<string> _localRecent;
        public ObservableCollection<string> LocalRecent
        {
            get => _localRecent;
            set
            {
                SetProperty(ref _localRecent, value);
            }
        }
        private ObservableCollection<DirectoryItemBase> _localCurrentChildren;
        public ObservableCollection<DirectoryItemBase> LocalCurrentChildren
        {
            get => _localCurrentChildren;
            set
            {
                SetProperty(ref _localCurrentChildren, value);
            }
        }
        /// <summary>
        /// Source path for uploads and target folder for downloads. DownloadFile and DownloadDir
        /// append a name to it with no separator, so the result lands inside the folder only when
        /// this ends with one, e.g. "D:/dl/" + "a.txt".
        /// </summary>
        private string _localCurrentPath;
        public string LocalCurrentPath
        {
            get => _localCurrentPath;
            set
            {
                SetProperty(ref _localCurrentPath, value);
            }
        }
        /// <summary>
        /// Recomputed by DeleteLocalOperate as the number of Directory children of the item it
        /// moves to.
        /// </summary>
        private int _localDirectoryCount;
        public int LocalDirectoryCount
        {
            get => _localDirectoryCount;
            set
            {
                SetProperty(ref _localDirectoryCount, value);
            }
        }
        private int _localFileCount;
        public int LocalFileCount
        {
            get => _localFileCount;
            set
            {
                SetProperty(ref _localFileCount, value);
            }
        }
        /// <summary>
        /// Cleared to an empty string after a local delete.
        /// </summary>
        private string _localFileSize;
        public string LocalFileSize
        {
            get => _localFileSize;
            set => SetProperty(ref _localFileSize, value);
           
        }
        /// <summary>
        /// Backing field of LocalHomeDirectory. The constructor fills it from
        /// LocalDirectoryItem.GetHome, and its NameInPath seeds LocalCurrentPath.
        /// </summary>
        private DirectoryItemBase _localDirItems;
        public DirectoryItemBase LocalHomeDirectory
        {
            get => _localDirItems;
            set => SetProperty(ref _localDirItems, value);
        }
        /// <summary>
        /// Local item used as the upload source and the download target. A delete replaces it with
        /// its parent.
        /// </summary>
        private LocalDirectoryItem _currentLocalItem;
        public LocalDirectoryItem CurrentLocalItem
        {
            get => _currentLocalItem;
            set
            {
                SetProperty(ref _currentLocalItem, value);
            }
        }
        #endregion
        #region 远程
        /// <summary>
        /// Item that rename, delete and create act on. Each of them picks the local or remote path
        /// by testing whether this is a LocalDirectoryItem. CanOperate and CanCreatNew read through
        /// it.
        /// </summary>
        private DirectoryItemBase _currentItem;
        public DirectoryItemBase CurrentItem
        {
            get => _currentItem ;
            set => SetProperty (ref _currentItem, value);
        }
        private DirectoryItemBase _remoteHomeDirectory;
        public DirectoryItemBase RemoteHomeDirectory
        {
            get => _remoteHomeDirectory;
            set => SetProperty(ref _remoteHomeDirectory, value);
        }
        /// <summary>
        /// FTP path used as the upload target and the download source. UploadFile appends the local
        /// file name only when this ends with '/'.
        /// </summary>
        private string _remoteCurrentPath;
        public string RemoteCurrentPath
        {
            get => _remoteCurrentPath;
            set => SetProperty(ref _remoteCurrentPath, value);
        }
        private ObservableCollection<string> _remoteRecent;
        public ObservableCollection<string> RemoteRecent
        {
            get => _remoteRecent;
            set => SetProperty(ref _remoteRecent, value);
        }
        private int _remoteDirectoryCount;
        public int RemoteDirectoryCount
        {
            get => _remoteDirectoryCount;
            set => SetProperty(ref _remoteDirectoryCount, value);
        }
        private int _remoteFileCount;
        public int RemoteFileCount
        {
            get => _remoteFileCount;
            set => SetProperty(ref _remoteFileCount, value);
        }
        private string _remoteFileSize;
        public string RemoteFileSize
        {
            get => _remoteFileSize;
            set => SetProperty(ref _remoteFileSize, value);
           
        }
        /// <summary>
        /// Remote item used as the upload target and the download source. A remote delete replaces
        /// it with its parent.
        /// </summary>
        private RemoteDirectoryItem _currentRemoteItem;
        public RemoteDirectoryItem CurrentRemoteItem
        {
            get => _currentRemoteItem;
            set => SetProperty(ref _currentRemoteItem, value);
        }
        private ObservableCollection<DirectoryItemBase> _remoteCurrentChildren;
        public ObservableCollection<DirectoryItemBase> RemoteCurrentChildren
        {
            get => _remoteCurrentChildren;
            set => SetProperty(ref _remoteCurrentChildren, value);
        }

        public List<string> DownloadList
        {
            get { return _downloadList; }
            set
            {
                SetProperty(ref _downloadList, value);
            }
        }

        public List<string> DownloadDirsList
        {
            get { return _downloadDirsList; }
            set
            {
                SetProperty(ref _downloadDirsList, value);
            }
        }
        #endregion
        public ICommand RenameCommand { get; set; }
        /// <summary>
        /// Opens the ModifyName dialog on CurrentItem in rename mode. The label and title use
        /// folder or file wording depending on the item's Type. After the modal dialog returns, the
        /// pane's path text is re-read from CurrentItem: the full path for a local item, or the FTP
        /// path otherwise.
        /// </summary>
        private void RenameCmdExecute(object obj)
        {
            ModifyName modifyName = new ModifyName(CurrentItem);
            modifyName.OpeType = ModifyName.OperationType.Rename;
            modifyName.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            modifyName.Topmost = true;
            modifyName.modifyContent.Content = CurrentItem.Type == DirectoryItemBase.ItemType.Directory ? "输入文件夹名：" : "输入文件名：";
            modifyName.Title = CurrentItem.Type == DirectoryItemBase.ItemType.Directory ? "重命名文件夹" : "重命名文件：";
            modifyName.ShowDialog();
            if (CurrentItem is LocalDirectoryItem)
            {
                LocalCurrentPath = CurrentItem.GetFullPath();
            }
            else
            {
                RemoteCurrentPath = (CurrentItem as RemoteDirectoryItem).GetFtpPath();
            }
        }
        public ICommand DeleteCommand { get; set; }
        /// <summary>
        /// Chooses the pane by CurrentItem's type, but both helpers act on CurrentLocalItem or
        /// CurrentRemoteItem. Those must therefore point at the item to delete.
        /// </summary>
        private void DeleteCmdExecute(object obj)
        {
            if (CurrentItem is LocalDirectoryItem)
            {
                DeleteLocalOperate();
            }
            else
            {
                DeleteRemoteOperate();
            }
        }
        /// <summary>
        /// Deletes through DeleteDirectory, giving the parent folder and the item's full path. It
        /// then moves both selections to the parent and calls RefreshChildren before counting, so
        /// the directory and LocalFile counts match the disk after the deletion. Finally it rebinds
        /// the child list and path text to the parent.
        /// </summary>
        private void DeleteLocalOperate()
        {
            DeleteDirectory(CurrentLocalItem.Parent.GetFullPath(), CurrentLocalItem.GetFullPath(), CurrentLocalItem.Type);
            CurrentItem = CurrentLocalItem.Parent;
            CurrentLocalItem = CurrentItem as LocalDirectoryItem;
            CurrentItem.RefreshChildren();
            LocalDirectoryCount = CurrentItem.Children.Where(child => child.Type == DirectoryItemBase.ItemType.Directory).Count();
            LocalFileCount = CurrentItem.Children.Where(child => child.Type == DirectoryItemBase.ItemType.LocalFile).Count();
            LocalFileSize = string.Empty;
            LocalCurrentChildren = CurrentItem.Children;
            LocalCurrentPath = CurrentItem.GetFullPath();
        }
        /// <summary>
        /// A folder is removed either alone or, when DownloadDirsList has entries, as each listed
        /// path in turn. A file is removed either alone when DownloadList is empty or as each entry
        /// of that list. The first non-zero code is shown in hex and returns at once. On success,
        /// and also after a caught exception, the selection moves to the parent and the remote
        /// counts are rebuilt.
        /// </summary>
        private void DeleteRemoteOperate()
        {
            try
            {
                var t = CurrentRemoteItem.GetFtpPath();
                if (CurrentRemoteItem.Type == DirectoryItemBase.ItemType.Directory)
                {
                    if (DownloadDirsList.Count == 0)
                    {
                        var rt = FTPClientSdkManager.Instance.FtpRemoveDir(CurrentRemoteItem.GetFtpPath(), false);
                        if (rt != 0)
                        {
                            // Formats the code in lowercase hex, e.g. 255 shows as "ff".
                            var info = "删除失败！错误码： " + rt.ToString("x");
                            MessageBox.Show(info);
                            return;
                        }
                    }
                    else
                    {
                        foreach (var item in DownloadDirsList)
                        {
                            var rt = FTPClientSdkManager.Instance.FtpRemoveDir(item, false);
                            if (rt != 0)
                            {
                                var info = "删除失败！错误码： " + rt.ToString("x");
                                MessageBox.Show(info);
                                return;
                            }
                        }
                    }
                }
                else
                {
                    if (DownloadList.Count == 0)
                    {
                        var rt = FTPClientSdkManager.Instance.FtpRemoveFile(CurrentRemoteItem.GetFtpPath());
                        if (rt != 0)
                        {
                            var info = "删除失败！错误码： " + rt.ToString("x");
                            MessageBox.Show(info);
                            return;
                        }
                    }
                    // When DownloadList is empty, this loop does nothing and only the single
                    // removal above has run.
                    foreach (var item in DownloadList)
                    {
                        var rt = FTPClientSdkManager.Instance.FtpRemoveFile(item);
                        if (rt != 0)
                        {
                            var info = "删除失败！错误码： " + rt.ToString("x");
                            MessageBox.Show(info);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // Reached after full success or after an exception was shown. A non-zero code returns
            // earlier, so it leaves the selection and counts unchanged.
            CurrentItem = CurrentRemoteItem.Parent;
            CurrentRemoteItem = CurrentItem as RemoteDirectoryItem;
            CurrentItem.RefreshChildren();
            RemoteDirectoryCount = CurrentItem.Children.Where(child => child.Type == DirectoryItemBase.ItemType.Directory).Count();
            RemoteFileCount = CurrentItem.Children.Where(child => child.Type == DirectoryItemBase.ItemType.RemoteFile).Count();
            RemoteFileSize = string.Empty;
            RemoteCurrentChildren = CurrentItem.Children;
            RemoteCurrentPath = (CurrentItem as RemoteDirectoryItem).GetFtpPath();
        }
        /// <summary>
        /// directoryPath is the parent folder and fileName is the item's full path. For a folder,
        /// the last character is dropped first, e.g. "C:/a/b/" becomes "C:/a/b", so it matches the
        /// parent's listing. The item is found by exact string comparison against the parent's file
        /// list and then its folder list. Files go through File.Delete and folders through a
        /// recursive Directory.Delete. Any exception is shown in a message box and not rethrown.
        /// </summary>
        public static void DeleteDirectory(string directoryPath, string fileName, DirectoryItemBase.ItemType type)
        {
            try
            {
                if (type == DirectoryItemBase.ItemType.Directory)
                {
                    fileName = fileName.Substring(0, fileName.Length - 1);
                }
                // The folder is listed again on each check and each access, so after a deletion
                // the index walks the shorter, fresh listing.
                for (int i = 0; i < Directory.GetFiles(directoryPath).ToList().Count; i++)
                {
                    if (Directory.GetFiles(directoryPath)[i] == fileName)
                        File.Delete(fileName);
                }
                for (int i = 0; i < Directory.GetDirectories(directoryPath).ToList().Count; i++)
                {
                    if (Directory.GetDirectories(directoryPath)[i] == fileName)
                        Directory.Delete(fileName, true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public ICommand CreatCommand { get; set; }
        /// <summary>
        /// Opens ModifyName in creation mode on the current pane's item. Once the modal dialog
        /// closes, the item calls RefreshChildren and its IsSelected is cleared. The local and
        /// remote branches differ only in which item they use.
        /// </summary>
        private void CreatNewCmdExecute(object obj)
        {
            if (CurrentItem is LocalDirectoryItem)
            {
                string res = obj as string;
                ModifyName modifyName = new ModifyName(CurrentLocalItem);
                // obj is the command parameter. "0" selects CreatDirectory; any other value, null
                // included, selects CreatFile.
                modifyName.OpeType = res == "0"? ModifyName.OperationType.CreatDirectory : ModifyName.OperationType.CreatFile;
                modifyName.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                modifyName.Topmost = true;
                modifyName.modifyContent.Content = res == "0" ? "输入文件夹名：" : "输入文件名：" ;
                modifyName.Title = res == "0" ? "新建文件夹" : "新建文件：";
                modifyName.ShowDialog();
                CurrentLocalItem.RefreshChildren();
                CurrentLocalItem.IsSelected = false;
            }
            else
            {
                string res = obj as string;
                ModifyName modifyName = new ModifyName(CurrentRemoteItem);
                modifyName.OpeType = res == "0" ? ModifyName.OperationType.CreatDirectory : ModifyName.OperationType.CreatFile;
                modifyName.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                modifyName.Topmost = true;
                modifyName.modifyContent.Content = res == "0" ? "输入文件夹名：" : "输入文件名：";
                modifyName.Title = res == "0" ? "新建文件夹" : "新建文件：";
                modifyName.ShowDialog();
                CurrentRemoteItem.RefreshChildren();
                CurrentRemoteItem.IsSelected = false;
            }
        }
        public ICommand UploadCommand { get; set; }
        /// <summary>
        /// Needs both path strings and both current items. ret starts at -1, so any combination
        /// that uploads nothing ends with "upload ended". For example, a local folder with a remote
        /// file target skips both inner branches and reaches that message. Only 0 refreshes the
        /// remote children and reports success.
        /// </summary>
        private void UploadCmdExecute(object obj)
        {
            if (string.IsNullOrEmpty(LocalCurrentPath) || string.IsNullOrEmpty(RemoteCurrentPath) || CurrentLocalItem == null || CurrentRemoteItem == null)
            {
                MessageBox.Show("路径错误！");
                return;
            }
            int ret = -1;
            if (CurrentLocalItem.Type == DirectoryItemBase.ItemType.Root)
            {
                MessageBox.Show("非法路径，上传失败！");
                return;
            }
            else if (CurrentLocalItem.Type == DirectoryItemBase.ItemType.Directory)
            {
                // Rejects local folder paths of four characters or fewer. "C:/" (3) and "D:/a" (4)
                // are refused, while "D:/a/" (5) goes on.
                if (LocalCurrentPath.Length <= 4)
                {
                    MessageBox.Show("非法路径，上传失败！");
                    CurrentRemoteItem.IsSelected = false;
                    return;
                }
                if (CurrentRemoteItem.Type == DirectoryItemBase.ItemType.Directory)
                {
                    bool isSkipOverrides;
                    ret = UploadDir(LocalCurrentPath, RemoteCurrentPath, out isSkipOverrides);
                    // Set when the user declines a replace. The command then stops with no summary
                    // box. In a folder upload it reflects only the last nested call.
                    if (isSkipOverrides) return;
                }
            }
            else if (CurrentLocalItem.Type == DirectoryItemBase.ItemType.LocalFile)
            {
                if (CurrentRemoteItem.Type == DirectoryItemBase.ItemType.Directory)
                {
                    bool isSkipOverrides;
                    ret = UploadFile(LocalCurrentPath, RemoteCurrentPath, out isSkipOverrides);
                    if (isSkipOverrides) return;
                }
                else
                {
                    if (CurrentRemoteItem.Type == DirectoryItemBase.ItemType.RemoteFile)
                    {
                        MessageBox.Show("路径错误，不能选择文件作为路径！");
                    }
                    else if (CurrentRemoteItem.Type == DirectoryItemBase.ItemType.Root)
                    {
                        MessageBox.Show("路径错误，不能选择根目录作为路径！");
                    }
                    return;
                }
            } 
            // -1 is treated as a silent end and not as an error, so only codes other than 0 and -1
            // reach the hex failure message.
            if (ret != 0 && ret != -1)
            {
                // The cast to uint prints a negative code as its 32-bit pattern, e.g. -2 shows as
                // "fffffffe".
                string info = "上传失败！错误码： " + ((uint)ret).ToString("x");
                MessageBox.Show(info);
                CurrentRemoteItem.IsSelected = false;
                CurrentLocalItem.IsSelected = false;
            }
            else if (ret == 0)
            {
                CurrentRemoteItem.RefreshChildren();
                MessageBox.Show("上传成功！");
                CurrentRemoteItem.IsSelected = false;
            }
            else if (ret == -1)
            {
                MessageBox.Show("上传结束！");
            }
        }
        /// <summary>
        /// If remotePath ends with '/', the last '/'-separated segment of localPath is appended as
        /// the file name: "D:/docs/a.txt" to "/up/" gives "/up/a.txt". Only '/' counts as a
        /// separator in that split. The file is then checked on the server. A new file is uploaded
        /// directly; an existing one is uploaded only after OK, and the fourth argument is true
        /// only in that case.
        /// </summary>
        private int UploadFile(string localPath, string remotePath, out bool isSkipOverrides)
        {
            isSkipOverrides = false;
            if (remotePath[remotePath.Length - 1] == '/')
            {
                var localns = localPath.Split(new char[] { '/' });
                var localn = localns[localns.Length - 1];
                remotePath += localn;
            }
             
            // Both limits apply. A name of 100 CJK characters is only 100 chars but 300 UTF-8
            // bytes, so it is refused by the byte check.
            if (remotePath.Length > 248 || Encoding.UTF8.GetBytes(remotePath).Length > 260)
            {
                MessageBox.Show($"当前文件路径过长{remotePath}");
                return -1;
            }
            bool IsFileExit = false;
            FTPClientSdkManager.Instance.FtpCheckFileName(remotePath, ref IsFileExit);

            if (!IsFileExit)
            {
                try
                {
                    // Exceptions from the upload come back as -1 with no message, which the
                    // command reports as "upload ended".
                    return FTPClientSdkManager.Instance.FtpUploadFile(localPath, remotePath, true, false);
                }
                catch
                {
                    return -1;
                }
            }
            else
            {
                if (MessageBox.Show($"目标目录中包含同名文件 [{remotePath}] ，是否替换", "确认", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)//Exclamation
                            {
                    return FTPClientSdkManager.Instance.FtpUploadFile(localPath, remotePath, true, true);
                }
                else
                {
                    // Cancel marks the run as skipped so the command returns without a second
                    // dialog.
                    isSkipOverrides = true;
                    return -1;
                }
            }


        }
        /// <summary>
        /// localPath must end with '/' so the second-to-last segment is the folder name.
        /// "D:/data/logs/" yields "logs", and remote "/up/" becomes "/up/logs/". If "/up/logs"
        /// already exists, the user is told and -1 returns before anything is sent. Subfolders
        /// recurse first, then files are uploaded one by one; ret holds only the code of the last
        /// nested call.
        /// </summary>
        private int UploadDir(string localPath, string remotePath, out bool isSkipOverrides)
        {
            isSkipOverrides = false;
            int ret = 0;
            //获得路径下所有子目录，及远端返回目录路径
            string localDir = string.Empty;
            var tmp = localPath.Split('/');
            if (tmp.Length > 1)
                localDir = tmp[tmp.Length - 2];
            string temp = remotePath;

            remotePath = remotePath + localDir + "/";
            string[] localDirs = Directory.GetDirectories(localPath);
            string[] localFiles = Directory.GetFiles(localPath);
            // The length limits are checked after the local listings are read, so a missing local
            // folder throws before this message.
            if (remotePath.Length > 248 || Encoding.UTF8.GetBytes(remotePath).Length > 260)
            {
                MessageBox.Show($"当前文件夹路径过长{remotePath}");

                return -1;
            }
            bool IsDirExit = false;
            FTPClientSdkManager.Instance.FtpCheckFileName(temp + localDir, ref IsDirExit);
            if (IsDirExit)
            {
                MessageBox.Show($"目标目录中包含同名文件 [{remotePath}] ，请先删除", "确认", MessageBoxButton.OKCancel, MessageBoxImage.Warning);//Exclamation
                return -1;
            }
            // Each subfolder path from Directory.GetDirectories gets '/' appended, so the
            // recursive call can again take its name from the second-to-last segment.
            if (localDirs.Length != 0)
            {
                foreach (string item in localDirs)
                    ret = UploadDir(item + "/", remotePath, out isSkipOverrides);
            }
            if (localFiles.Length != 0)
            {
                foreach (string item in localFiles)
                {
                    // A listed file such as "D:/data/logs/a.txt" gives "a.txt", which is appended
                    // to the remote folder path before UploadFile.
                    var cachess = item.Split('/');
                    var cache = remotePath;
                    if (cachess.Length > 1)
                        cache += cachess[cachess.Length - 1];
                    ret = UploadFile(item, cache, out isSkipOverrides);
                }
            }
            // Only a folder with no subfolders and no files is created explicitly. FtpCreatDir's
            // return value is ignored, and only an exception turns into -1.
            if (localDirs.Length == 0 && localFiles.Length == 0)
            {
                try
                {
                    FTPClientSdkManager.Instance.FtpCreatDir(temp + localDir);
                }
                catch
                {
                    return -1;
                }
            }
            return ret;
        }
        /// <summary>
        /// Builds the same remote folder path as the overload above. If nothing by that name exists
        /// on the server, the whole folder is handed to FtpUploadDir in one call. If it exists, the
        /// user is told to delete it first, and -1 returns whichever button is pressed.
        /// </summary>
        private int UploadDir(string localPath, string remotePath)
        {
            //获得路径下所有子目录，及远端返回目录路径
            string localDir = string.Empty;
            var tmp = localPath.Split('/');
            if (tmp.Length > 1)
                localDir = tmp[tmp.Length - 2];
            remotePath = remotePath + localDir + "/";
            string[] localDirs = Directory.GetDirectories(localPath);
            string[] localFiles = Directory.GetFiles(localPath);
            bool IsDirExit = false;
            FTPClientSdkManager.Instance.FtpCheckFileName(remotePath, ref IsDirExit);
            if (!IsDirExit)
            {
                return FTPClientSdkManager.Instance.FtpUploadDir(localPath, remotePath, false);
            }
            else
            {
                if (MessageBox.Show($"目标目录中包含同名文件 [{remotePath}] ，请先删除", "确认", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)//Exclamation
                            {
                    return -1;
                }
            }
            return -1;
        }

        public ICommand DownloadCommand { get; set; }
        /// <summary>
        /// Mirrors the upload command. The remote side must be a folder or file, not Root, and the
        /// local side must be a folder. isDuplicate is reset before each batch. The group lists
        /// replace RemoteCurrentPath when they have entries. A local Root or file with a remote
        /// folder leaves ret at -1 and shows "download ended". Only a 0 result refreshes the local
        /// children.
        /// </summary>
        private void DownloadCmdExecute(object obj)
        {
            //local和remote的item都不能为空
            if (string.IsNullOrEmpty(LocalCurrentPath) || string.IsNullOrEmpty(RemoteCurrentPath) || CurrentLocalItem == null || CurrentRemoteItem == null)
            {
                MessageBox.Show("路径错误！");
                return;
            }
            int ret = -1;
            if (CurrentRemoteItem.Type == DirectoryItemBase.ItemType.Root)
            {
                MessageBox.Show("非法路径，下载失败！");
                return;
            }
            else if (CurrentRemoteItem.Type == DirectoryItemBase.ItemType.Directory)
            {
                if (CurrentLocalItem.Type == DirectoryItemBase.ItemType.Directory)
                {
                    isDuplicate = true;
                    if (DownloadDirsList.Count > 0)
                    {
                        foreach (var item in DownloadDirsList)
                        {
                            bool isSkipOverrides;
                            ret = DownloadDir(LocalCurrentPath, item, out isSkipOverrides);
                            if (isSkipOverrides) return;//防止文件被替换时弹出两个框
                        }
                    }
                    else
                    {
                        bool isSkipOverrides;
                        ret = DownloadDir(LocalCurrentPath, RemoteCurrentPath, out isSkipOverrides);
                        if (isSkipOverrides) return;//防止文件被替换时弹出两个框
                    }
                }
               
            }
            else if (CurrentRemoteItem.Type == DirectoryItemBase.ItemType.RemoteFile)
            {
                if (CurrentLocalItem.Type == DirectoryItemBase.ItemType.Directory)
                {
                    // Reset so the first clash in this batch asks again instead of reusing an
                    // answer from an earlier run. The folder branch resets it the same way.
                    isDuplicate = true;
                    if (DownloadList.Count > 0)
                    {
                        
                        for (int i = 0; i < DownloadList.Count; i++)
                        {
                            bool isSkipOverrides;
                            ret = DownloadFile(LocalCurrentPath, DownloadList[i], out isSkipOverrides);
                            if (isSkipOverrides) return;//防止文件被替换时弹出两个框
                        }
                    }
                    else
                    {
                        bool isSkipOverrides;
                        ret = DownloadFile(LocalCurrentPath, RemoteCurrentPath, out isSkipOverrides);
                        if (isSkipOverrides) return;//防止文件被替换时弹出两个框
                    }
                }
                else
                {
                    if (CurrentLocalItem.Type == DirectoryItemBase.ItemType.LocalFile)
                    {
                        MessageBox.Show("路径错误，不能选择文件作为路径！");
                    }
                    else if (CurrentLocalItem.Type == DirectoryItemBase.ItemType.Root)
                    {
                        MessageBox.Show("路径错误，不能选择根目录作为路径！");
                    }
                    return;
                }
            }
            // The last DownloadFile or DownloadDir call in the batch decides which of these three
            // messages appears.
            if (ret != 0 && ret != -1)
            {
                string info = "下载失败！错误码： " + ((uint)ret).ToString("x");
                MessageBox.Show(info);
            }
            else if (ret == 0)
            {
                MessageBox.Show("下载成功！");
                CurrentLocalItem.RefreshChildren();
            }
            else if (ret == -1)
            {
                MessageBox.Show("下载结束！");
            }
        }
        /// <summary>
        /// Last answer to the replace prompt. It is reused while isDuplicate is false. Trace: "Yes"
        /// downloads with replacing and sets isDuplicate false, so later clashes in the batch are
        /// replaced without asking. "No" replaces only this file and keeps asking. Cancel stores
        /// Cancel with isDuplicate false, so every later clash in that batch is skipped with -1.
        /// </summary>
        public MessageBoxResult result = MessageBoxResult.Yes;
        /// <summary>
        /// The local name is the last '/' segment of remotePath, appended straight onto localPath,
        /// e.g. "/pub/a.txt" into "D:/dl/" gives "D:/dl/a.txt". If no file or folder by that name
        /// exists, the download runs with the third argument false. On a clash, the prompt logic
        /// decides whether it runs with true or is skipped. Exceptions are reported only on the
        /// no-clash path.
        /// </summary>
        private int DownloadFile(string localPath, string remotePath, out bool isSkipOverrides)
        {
            isSkipOverrides = false;
            string FileName = "";
            var es = remotePath.Split(new char[] { '/' });
            if (es.Length != 0)
                FileName = es[es.Length - 1];
            // Refuses names such as ".." or ones holding separators, so a server-supplied name
            // cannot point outside localPath.
            if (!IsSinglePathSegment(FileName))
                return -1;
            localPath += FileName;
            if (!Directory.Exists(localPath) && !File.Exists(localPath))
            {
                try
                {
                    return FTPClientSdkManager.Instance.FtpDownloadFile(localPath, remotePath, false);
                }
                catch
                {
                    MessageBox.Show("下载当前文件夹 [" + localPath + "] 失败 ");
                    return -1;
                }
            }
            else
            {
                if (isDuplicate)
                {
                     result=   MessageBox.Show($"目标目录中包含同名文件 [" + localPath + "] ，是否全部替换 [选否：仅替换当前]", "确认", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);//Exclamation
                }
                if (result== MessageBoxResult.Yes)
                {
                    isDuplicate = false;
                    return FTPClientSdkManager.Instance.FtpDownloadFile(localPath, remotePath, true);
                }
                else if (result == MessageBoxResult.No)
                {
                    isDuplicate = true;
                    return FTPClientSdkManager.Instance.FtpDownloadFile(localPath, remotePath, true);
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    isDuplicate = false;
                    return -1;
                }
                else
                {
                    isSkipOverrides = true;
                    return -1;
                }
            }
        }
        /// <summary>
        /// remotePath must end with '/' so the folder name is its second-to-last segment.
        /// "/pub/logs/" into "D:/dl/" gives "D:/dl/logs". A missing folder is created. If the name
        /// already exists, OK returns -1, while Cancel continues and downloads into the existing
        /// folder. The server listing is then split into subfolders, handled recursively, and
        /// files, handled by DownloadFile; ret holds the last call's code.
        /// </summary>
        private int DownloadDir(string localPath, string remotePath, out bool isSkipOverrides)
        {
            isSkipOverrides = false;
            //获得路径下所有子目录，及远端返回目录路径
            string FileName = "";
            var es = remotePath.Split(new char[] { '/' });
            if (es.Length > 1)
                FileName = es[es.Length - 2];
            if (!IsSinglePathSegment(FileName))
                return -1;
            localPath += FileName;
            //创建本地文件夹  
            if (!Directory.Exists(localPath) && !File.Exists(localPath))
            {
                try
                {
                    Directory.CreateDirectory(localPath);
                }
                catch
                {
                    MessageBox.Show("下载当前文件夹 [" + localPath + "] 失败 ");
                    return -1;
                }
            }
            else
            {
                if (MessageBox.Show($"目标目录中包含同名文件 [" + localPath + "] ，请先删除", "确认", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)//Exclamation
                            {
                    return -1;
                }
            }
            var buffer = new byte[] { };
            List<string> DirsListPath = new List<string>();
            List<string> FilesListPath = new List<string>();
            int ret;
            List<FileStruct> FileInfos;
            // Lists the remote folder. Its entries are split by GetAllDirsAndFiles into subfolder
            // names and file entries.
            ret = FTPClientSdkManager.Instance.FtpRemoteFileList(remotePath, out FileInfos, false);

            // If the listing fails or returns null, the device code, or -1 if there is none, is
            // returned.
            if (ret == 0 && FileInfos != null)
            {
                RemoteDirectoryItem.GetAllDirsAndFiles(FileInfos, ref DirsListPath, ref FilesListPath);
            }
            else
            {
                return ret != 0 ? ret : -1;
            }
            // Both paths gain a trailing '/' so the nested call finds its folder name the same
            // way.
            if (DirsListPath.Count > 0)
            {
                foreach (string item in DirsListPath)
                    ret = DownloadDir(localPath + "/", remotePath + item + "/", out isSkipOverrides);
            }
            if (FilesListPath.Count > 0)
            {
                foreach (string item in FilesListPath)
                {
                    // Only the last '/' segment of each file entry is kept and joined to this
                    // folder's remote path.
                    string[] temp = item.Split(new char[] { '/' });
                    string cache = remotePath;
                    if (temp.Length != 0)
                        cache += temp[temp.Length - 1];
                    ret = DownloadFile(localPath + "/", cache, out isSkipOverrides);
                }

            }
            // An empty remote folder counts as success, so the command reports it and refreshes
            // the local pane.
            if (DirsListPath.Count == 0 && FilesListPath.Count == 0)
                ret = 0;
            return ret;
        }
        /// <summary>
        /// Returns false for "." and "..", and for any name containing a character from
        /// Path.GetInvalidFileNameChars, which includes the path separators. An empty string
        /// passes.
        /// </summary>
        private static bool IsSinglePathSegment(string name)
        {
            return name != "." && name != ".." && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
        /// <summary>
        /// Sets backing fields directly, so no change notification is raised for these first
        /// values. Both home items come from their types' GetHome, and each home's NameInPath
        /// becomes the starting path text. CurrentItem and both current items stay null until
        /// assigned.
        /// </summary>
        public AppViewModel()
        {
            _localRecent = new ObservableCollection<string>();
            _localDirItems = LocalDirectoryItem.GetHome();
            _localCurrentPath = _localDirItems.NameInPath;
            _remoteRecent = new ObservableCollection<string>();
            _remoteHomeDirectory = RemoteDirectoryItem.GetHome();
            _remoteCurrentPath = _remoteHomeDirectory.NameInPath;
            RenameCommand = new DelegateCommand(RenameCmdExecute);
            DeleteCommand = new DelegateCommand(DeleteCmdExecute);
            CreatCommand = new DelegateCommand(CreatNewCmdExecute);
            UploadCommand = new DelegateCommand(UploadCmdExecute);
            DownloadCommand = new DelegateCommand(DownloadCmdExecute);
        }
        /// <summary>
        /// Reads through CurrentItem, so it only has a value once CurrentItem has been assigned.
        /// </summary>
        public bool CanOperate
        {
            get => CurrentItem.CanOperate;
        }
        public bool CanCreatNew
        {
            get => CurrentItem.CanCreatNew;
            
        }
        /// <summary>
        /// Has no setter and starts at true, so it always returns true.
        /// </summary>
        public bool IsRename
        {
            get;
        }= true;
    }
}
