/*
 * Tree node for a file or directory on the FTP server, backed by FTPClientSdkManager. Its path
 * relative to the FTP root is the base GetFullPath with the leading HOME_NAME cut off. Listing and
 * file-info calls send "/" plus that text, while rename and create use GetFtpPath with a fixed
 * server-side prefix. RefreshChildren rebuilds Children from a server listing,
 * ModifyNameCmdExecute renames or creates entries through a ModifyName dialog, and GetFileInfo,
 * run by the base constructor, fills time and size for each new node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FTPClientSdkServer;
using System.Windows;

namespace DirectoryBrowser.Model
{
    public class RemoteDirectoryItem:DirectoryItemBase
    {

        /// <summary>
        /// Hides the base HOME_NAME. The base GetFullPath compares only with its own value, so this
        /// name stays at the front of every remote full path, and the methods below cut it off by
        /// its length.
        /// </summary>
        public const string HOME_NAME = "FTP根目录";

        public override SystemType SysType { get; } = SystemType.Remote;


        public RemoteDirectoryItem(string name, DirectoryItemBase parent, ItemType type, bool canOperate = true) : base(name, parent, type, canOperate)
        {           
           
        }
      
        public static  DirectoryItemBase GetHome(){
            RemoteDirectoryItem home = new RemoteDirectoryItem(HOME_NAME, null, ItemType.Root, false);
            // Only Children is cleared here; DirChildren keeps the placeholder the base
            // constructor added.
            home.Children.Clear();
            return home;
        }

        string limitPath = "";
        public override void RefreshChildren()
        {         
            // Uses the lock shared by all nodes, so refreshes on any nodes run one after another.
            lock (lockObj)
            {
                string strExce = "";
                try
                {
                    // For the FTP root, GetFullPath is "FTP根目录", which gives "/". For directory
                    // "x" under it, "FTP根目录x/" gives "/x/".
                    string tmfile = "/" + GetFullPath().Substring(HOME_NAME.Length, GetFullPath().Length - HOME_NAME.Length);
                    string driverPath = "/root/vmtempfiles/ftp" + tmfile;
                    bool fill = false;
                    // Children is emptied before listing, so a failed listing leaves it empty
                    // rather than stale. DirChildren is not touched.
                    Children.Clear();
                    var list = GetDirInfo(GetFullPath());
                    if (list?.Count > 0)
                    {
                        var list1 = new List<string>();
                        var list2 = new List<string>();
                        // Directories are added before files, each group in listing order.
                        GetAllDirsAndFiles(list, ref list1, ref list2);
                            foreach (var i in list1)
                            {
                                try
                                {
                                    // A name is skipped, with a message, if the combined path
                                    // would exceed 248 characters or reach 260 UTF-8 bytes. The
                                    // byte test matters for non-ASCII names: 90 Chinese characters
                                    // count as 90 characters but 270 bytes.
                                    if (driverPath.Length+i.Length > 248 || (System.Text.Encoding.UTF8.GetBytes(driverPath + i).Length >= 260))
                                    {
                                        MessageBox.Show("当前文件夹路径过长" + driverPath + i);
                                        continue;
                                    }
                                Children.Add(new RemoteDirectoryItem(i, this, ItemType.Directory, true));
                                }
                                catch (Exception ex)
                                {
                                    // Failures are collected per entry, so one bad entry doesn't
                                    // stop the rest; all messages are shown together after the
                                    // loops.
                                    strExce += ex.Message + "\r\n";
                                }
                            }                            
                            foreach (var i in list2)
                            {
                                try
                                {
                                    // These are the same limits as for directories, except that
                                    // the byte test here rejects only more than 260 bytes.
                                    if (driverPath.Length + i.Length > 248 || (System.Text.Encoding.UTF8.GetBytes(driverPath + i).Length > 260))
                                    {
                                        MessageBox.Show("当前文件路径过长" + driverPath + i);
                                        continue;
                                    }
                                    Children.Add(new RemoteDirectoryItem(i, this, ItemType.RemoteFile, true));
                                }
                                catch (Exception ex)
                                {
                                    strExce += ex.Message + "\r\n";
                                }
                            }                        
                    }
                           
                }
                catch (Exception ex)
                {
                    strExce += ex.Message;
                }
                if (!string.IsNullOrEmpty(strExce)){
                    MessageBox.Show(strExce);
                }                    
            }
        }

        public override DirectoryItemBase SearchRelativePath(string path)
        {
            // Ignores the path argument and returns this node.
            DirectoryItemBase folder = this;
            return folder;
        }

        protected override void ModifyNameCmdExecute(object parameter)
        {
            // parameter must be the ModifyName dialog. For non-directories the current extension
            // is added back, so renaming "a.txt" with the text "b" gives "b.txt"; directories use
            // the text as typed.
            var name = Type == ItemType.Directory ? (parameter as ModifyName).txtBox_name.Text : (parameter as ModifyName).txtBox_name.Text + System.IO.Path.GetExtension(GetFullPath());
            // Emptiness is tested on the typed text, while CheckName runs on the composed name.
            if (string.IsNullOrEmpty((parameter as ModifyName).txtBox_name.Text))
            {
                MessageBox.Show("名称不能为空！");
                return;
            }
            else if (!CheckName(name))
            {
                MessageBox.Show("含有非法字符！");
                return;
            }
            //只用RemoteDirectory，因为Directory已经添加了返回上级文件夹的目录
            var type = (parameter as ModifyName).OpeType;
            // Rename puts the new name in the parent's directory, and the parent must be a
            // RemoteDirectoryItem: "x/a.txt" renamed to "b" gives "/root/vmtempfiles/ftp/x/b.txt".
            // Create puts the new folder inside this node.
            var newPath = type == ModifyName.OperationType.Rename ? (Parent as RemoteDirectoryItem).GetFtpPath() + name : GetFtpPath() + name;
            bool pisExit = false;
            // If the name already exists on the server, both operations stop before any change is
            // made.
            FTPClientSdkManager.Instance.FtpCheckFileName(newPath, ref pisExit);
            if (pisExit){
                MessageBox.Show("名称重复！" + newPath);
                return;
            }
  
            if (type == ModifyName.OperationType.Rename)
            {
                // Applies the same length limits as RefreshChildren, to the full server path.
                if (newPath.Length > 248 || (System.Text.Encoding.UTF8.GetBytes(newPath).Length >= 260))
                {
                    MessageBox.Show("文件名过长");
                  return;
                }
                // On success only Name changes, which raises the property change. On failure the
                // error code is shown in hex, and the code then still reaches Close, as a success
                // does.
                if (FTPClientSdkManager.Instance.FtpRename((Parent as RemoteDirectoryItem).GetFtpPath() + Name, newPath) == (int)FTPErrorCodeType.CaseOK)
                {
                    Name = name;
                }
                else
                {  
                    uint errCode = (uint)FTPClientSdkManager.Instance.FtpRename((Parent as RemoteDirectoryItem).GetFtpPath() + Name, newPath);
                    MessageBox.Show("重命名失败！ 错误码： " + errCode.ToString("x"));
                }

            }
            else
            {
                if (newPath.Length > 248 || (System.Text.Encoding.UTF8.GetBytes(newPath).Length >= 260))
                {
                    MessageBox.Show("文件名过长");
                    return;
                }
                // A failed create returns early and leaves the dialog open; a successful one adds
                // no child node here.
                if (FTPClientSdkManager.Instance.FtpCreatDir(newPath) != (int)FTPErrorCodeType.CaseOK)
                {
                    uint errCode = (uint)FTPClientSdkManager.Instance.FtpCreatDir(newPath);
                    string warn = "新建文件夹失败！" + "错误码： " + errCode.ToString("x");
                    MessageBox.Show(warn);
                    return;
                }
            }
            (parameter as ModifyName).Close();
        }
        public string GetFtpPath()
        {
            var fullpath = GetFullPath();           
            // Fixed server prefix plus the root-relative path: the FTP root gives
            // "/root/vmtempfiles/ftp/", and directory "x" under it gives
            // "/root/vmtempfiles/ftp/x/".
            fullpath = "/root/vmtempfiles/ftp/" + GetFullPath().Substring(HOME_NAME.Length, GetFullPath().Length - HOME_NAME.Length);
            return fullpath;
        }

        /// <summary>
        /// Appends to the lists passed in. Entries with an empty permission string, or with names
        /// holding invalid file-name characters, are skipped. The rest are sorted by the
        /// permission's first character: "drwxr-xr-x" is a directory and "-rw-r--r--" a file.
        /// </summary>
        public static void GetAllDirsAndFiles(List<FileStruct> msg, ref List<string> Dirs, ref List<string> Files){
            foreach (var item in msg)
            {
                if (!string.IsNullOrEmpty(item.FilePermission))
                {
                    //文件名非法，开头一般进入此分支
                    if (item.FileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    {
                        continue;
                    }
                    if (item.FilePermission[0] == 'd')
                    {
                        Dirs.Add(item.FileName);
                    }
                    else
                    {
                        Files.Add(item.FileName);
                    }
                }
            }          
               
        }

        protected override FTPClientData.FTP_FILE_INFO_DISPLAY GetFileInfo()
        { 
            // Runs from the base constructor for every new node, and both branches ask FtpFileInfo
            // about the root-relative path. On code 0 the time is nFileMTime seconds added to a
            // base eight hours after the Unix epoch start. Only files get a size, as the raw
            // dFileSize text.
            var plstpath4driv = "/" + GetFullPath().Substring(HOME_NAME.Length, GetFullPath().Length - HOME_NAME.Length);
            var erro_code = 0;
            FTPClientData.FTP_FILE_INFO plst_info_out = new FTPClientData.FTP_FILE_INFO();
            FTPClientData.FTP_FILE_INFO_DISPLAY path4driv = new FTPClientData.FTP_FILE_INFO_DISPLAY();
            try
            {
                if (Type == ItemType.RemoteFile)
                {
                    erro_code = FTPClientSdkManager.Instance.FtpFileInfo(plstpath4driv, ref plst_info_out);
                    if (erro_code == 0)
                    {
                        DateTime dt = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Unspecified).AddSeconds(plst_info_out.nFileMTime);
                        path4driv.strFileSize = plst_info_out.dFileSize.ToString();
                        path4driv.tFileMTime = dt;
                    }                  
                }
                else
                {
                    erro_code = FTPClientSdkManager.Instance.FtpFileInfo(plstpath4driv, ref plst_info_out);
                    if (erro_code == 0)
                    {
                        DateTime dt1 = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Unspecified).AddSeconds(plst_info_out.nFileMTime);
                        path4driv.strFileSize = "";
                        path4driv.tFileMTime = dt1;
                    }
                }
                // On a non-zero code or an exception, the object is returned without any field set
                // by this method.
                return path4driv;
            }
            catch (Exception){
                return path4driv;
            }                  
        }

        private List<FileStruct> GetDirInfo(string str)
        {
            try
            {
                var driverstr = "/" + str.Substring(HOME_NAME.Length, str.Length - HOME_NAME.Length);
                // Returns the listing only when the call reports CaseOK. Any other code, or an
                // exception, gives null, which RefreshChildren treats as no entries.
                if (FTPClientSdkManager.Instance.FtpRemoteFileList(driverstr, out List< FileStruct> FileList, false) == (int)
                    FTPErrorCodeType.CaseOK)
                {
                    return FileList;
                }
              
            }catch (Exception){
                return null;
            }            
            return null;
        }

        private void GetDirMTime(List<FileStruct> msg, ref DateTime time) {  }               
        
        /// <summary>
        /// Maps an English month abbreviation to its 1-based number as text, e.g. "Mar" gives "3";
        /// anything unmatched gives "1".
        /// </summary>
        private string TransferMonth(string str){
            //英文数字月 代转换
            var Month = new string[]{ "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sept", "Oct", "Nov", "Dec" };
            for (var i = 0; i < Month.Length; i++)
            { 
                if (Month[i] == str)
                {
                    return (i + 1).ToString();
                }
            }
            return "1";
        }

    }

}
