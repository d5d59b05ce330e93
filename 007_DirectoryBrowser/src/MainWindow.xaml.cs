/*
 * Drives a two-pane file browser where the left tree shows the local disk and the right tree shows
 * an FTP server reached through the FTP client SDK. Startup and server switching go through
 * ShowLogin, which may show the login dialog, then LoginFtpServer, which connects with FtpConnect,
 * resets the remote tree and registers the native progress callback. Tree, list, recent-path and
 * address-bar events all go through _navigateTo, which updates the shared AppViewModel paths,
 * child lists and counts. Remote list selections fill the view model's download lists, and closing
 * or unloading the window disconnects and de-initialises the SDK.
 */
using DirectoryBrowser.Model;
using DirectoryBrowser.Util;
using FTPClientSdkServer;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DirectoryBrowser
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created once on the first Loaded event and used as DataContext, so handlers that run
        /// before then would find it null.
        /// </summary>
        private AppViewModel ViewModel { get; set; }

        /// <summary>
        /// Held in a field so the delegate passed to native code stays reachable for the window's
        /// lifetime, because the garbage collector does not see references held by native code.
        /// </summary>
        delegateProgressCallBack DeviceResultCallBack = null;
        /// <summary>
        /// Returns 0 on success, the SDK's error code on failure, or -1 for an empty address or any
        /// thrown exception; the connection handle is written into the SDK manager's shared
        /// mDevHandle.
        /// </summary>
        public int FtpConnect(string pAddress)
        {
            if (string.IsNullOrEmpty(pAddress))
            {
                return -1;
            }

            // Resets the shared handle to zero before the connect calls fill it through their ref
            // parameter.
            FTPClientSdkManager.Instance.mDevHandle = new IntPtr();
            int iRet = 0;

            try
            {
                // DeviceInfo is a struct, so when no device matches, this yields a default value
                // with Index 0 and null strings rather than null.
                var cDevInfo = DeviceUtil.GetDeviceList().FirstOrDefault(d => d.CurrentIP == pAddress || d.SerialNumber == pAddress);
                // An address containing a dot is treated as an IP and connected over TCP/IP on
                // port 21; anything else is taken as a serial number and connected over PCIE using
                // the matched device's Index.
                if (pAddress.Contains('.'))
                {
                    // IP连接方式
                    iRet = FTPClientSdkManager.Instance.FTPConnectTCPIP(pAddress, 21, "ftp_user", "FTP_PASSWORD_PLACEHOLDER", ref FTPClientSdkManager.Instance.mDevHandle);
                }
                else
                {
                    uint i = 0;
                    UInt32.TryParse(pAddress, out i);
                    // 序列号连接方式
                    iRet = FTPClientSdkManager.Instance.FTPConnectPCIE((uint)(cDevInfo.Index), 21, "ftp_user", "FTP_PASSWORD_PLACEHOLDER", ref FTPClientSdkManager.Instance.mDevHandle);
                }

            }
            catch
            {
                iRet = -1;
            }

            return iRet;
        }
        /// <summary>
        /// 不弹出 还有这些 就是重新连接
        /// </summary>
        /// <returns></returns>
        private bool LoginFtpServer()
        {
            // Reconnects to App.LoginServerIpAddress without showing a dialog; returns false after
            // showing a message if the connect fails.
            if (string.IsNullOrEmpty(App.LoginServerIpAddress))
            {
                return false;
            }
            // The stored address may carry a label in parentheses, e.g. "host(ID)", so only the
            // part before "(" is used to connect.
            int start = App.LoginServerIpAddress.IndexOf('(');
            string ip = "";
            if (start != -1)
            {
                ip = App.LoginServerIpAddress.Substring(0, start);
            }
            else
            {
                ip = App.LoginServerIpAddress;
            }
            int iret = FtpConnect(ip);
            if (iret != 0)
            {
                // The code is shown in hex after a cast to uint, so -1 appears as "ffffffff".
                MessageBox.Show(string.Format("{0} FTP服务器连接失败！", App.LoginServerIpAddress) + ((uint)(iret)).ToString("x"));
                return false;
            }
            Title = "FTP服务器";
            // Rebuilds the remote tree so the remote home directory is its only root, then loads
            // and expands it against the new connection.
            if (ViewModel.RemoteCurrentChildren != null)
            {
                ViewModel.RemoteCurrentChildren.Clear();
            }
            RemoteDirectoryTree.Items.Clear();
            RemoteDirectoryTree.Items.Add(ViewModel.RemoteHomeDirectory);
            ViewModel.RemoteHomeDirectory.RefreshChildren();
            ViewModel.RemoteHomeDirectory.IsExpanded = true;

            // Must come after the connect, because the callback is registered against the handle
            // FtpConnect just stored.
            DeviceResultCallBack = new delegateProgressCallBack(Instance_TransformProgressCallBack);
            NativeMethods.FTP_SetProgressCallback(FTPClientSdkManager.Instance.mDevHandle, DeviceResultCallBack);
            return true;
        }
        public string Get_DeviceInfo(string ip)
        {
            // Builds the display label "IP(DeviceID)" when given a serial number and
            // "IP(SerialNumber)" when given an IP; with no devices the input is returned
            // unchanged.
            string result = "";
            if (DeviceUtil.GetDeviceList().Capacity == 0)
                return ip;
            var cDevInfo = DeviceUtil.GetDeviceList().FirstOrDefault(d => d.CurrentIP == ip || d.SerialNumber == ip);
            if (!ip.Contains('.'))
            {
                // If no device matched, the default struct's null strings concatenate as empty,
                // giving "()".
                result = cDevInfo.CurrentIP + "(" + cDevInfo.DeviceID + ")";
            }
            else
            {
                result = cDevInfo.CurrentIP + "(" + cDevInfo.SerialNumber + ")";
            }
            return result;
        }
        /// <summary>
        /// With isShowLoginRemot true, shows the login dialog and connects; otherwise reconnects
        /// directly to the stored address. isCutFtpServer marks a server switch, where cancelling
        /// keeps the window open instead of closing it.
        /// </summary>
        private bool ShowLogin(bool isShowLoginRemot, bool isCutFtpServer = false)
        {
            if (isShowLoginRemot)
            {
                LoginRemot loginRemot = new LoginRemot(null);
                loginRemot.Owner = this;
                if (loginRemot.ShowDialog() == true)
                {
                    if (LoginFtpServer())
                    {
                        currentIP.Text = loginRemot.CurrentIp;
                        return true;
                    }
                    else
                    {
                        // After a failed login, the stored address is reset from the label shown
                        // in currentIP (text before "(").
                        int start = currentIP.Text.IndexOf('(');
                        if (start != -1)
                        {
                            App.LoginServerIpAddress = currentIP.Text.Substring(0, start);
                        }
                        else
                        {
                            App.LoginServerIpAddress = currentIP.Text;
                        }
                        // Retries recursively, asking again through the dialog only if that
                        // address is empty. The retry's result is not returned; this path returns
                        // false.
                        ShowLogin(String.IsNullOrEmpty(App.LoginServerIpAddress), false);
                    }
                }
                else
                {
                    // Cancelling the first login closes the main window.
                    if (!isCutFtpServer)
                    {
                        Close();
                    }
                }
                return false;
            }
            else
            {
                currentIP.Text = Get_DeviceInfo(App.LoginServerIpAddress);
                return LoginFtpServer();
            }
        }

        public MainWindow()
        {
            InitializeComponent();
            Loaded += MainWindow_Loaded;
            Unloaded += MainWindow_Unloaded;
        }

        /// <summary>
        /// Errors during SDK teardown are swallowed so unloading cannot throw; FtpWindow_Closing
        /// runs the same teardown.
        /// </summary>
        private void MainWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                FTPClientSdkManager.Instance.FTPDisconnect();
                FTPClientSdkManager.Instance.FtpDeInit();
            }
            catch
            {
            }
        }

        BrowserHistory _history = new BrowserHistory();
        /// <summary>
        /// Lets the Loaded body run only once even though Loaded may fire again.
        /// </summary>
        int limit = 1;
        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (limit <= 1)
            {
                DataContext = this.ViewModel = new AppViewModel();
                // 防止窗口大小变化时多次加载无用
                WinDirectoryTree.Items.Add(ViewModel.LocalHomeDirectory);
                limit++;

                // An empty stored address shows the login dialog; otherwise the app connects
                // straight to the stored server.
                ShowLogin(String.IsNullOrEmpty(App.LoginServerIpAddress));
            }
        }

        /// <summary>
        /// 切换ftp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Login_Click(object sender, RoutedEventArgs e)
        {
            // A server switch first aborts the current transfer; only a 0 result opens the login
            // dialog in switch mode.
            if (FTPClientSdkManager.Instance.FtpAbort() == 0)
            {
                ShowLogin(true, true);
            }
            else
            {
                uint itmp = (uint)FTPClientSdkManager.Instance.FtpAbort();
                MessageBox.Show("切换FTP服务器失败！ 错误码：" + itmp.ToString("x"));
            }
        }

        /// <summary>
        /// Updates the local or remote side of the view model for the given item. isHistoryNav
        /// skips both the child refresh and the history entry, so history moves replay cached
        /// children.
        /// </summary>
        private void _navigateTo(DirectoryItemBase item, bool isHistoryNav = false)
        {
            if (item is LocalDirectoryItem)
            {
                ViewModel.LocalCurrentPath = item.GetFullPath();
                ViewModel.CurrentLocalItem = item as LocalDirectoryItem;
                if (item.Type == DirectoryItemBase.ItemType.Directory)
                {
                    this.ViewModel.LocalCurrentChildren = item.Children;
                    // Adds the path to the front of the recent list only if it is not already
                    // there, so newest entries stay on top without duplicates.
                    if (this.ViewModel.LocalRecent.Where(path => path == item.GetFullPath()).Count() == 0)
                    {
                        this.ViewModel.LocalRecent.Insert(0, item.GetFullPath());
                    }
                    if (!isHistoryNav) item.RefreshChildren();
                    // Counts are taken after the refresh, so they reflect the freshly loaded
                    // children.
                    this.ViewModel.LocalDirectoryCount = item.Children.Where(child => child.Type == DirectoryItemBase.ItemType.Directory).Count();
                    this.ViewModel.LocalFileCount = item.Children.Where(child => child.Type == DirectoryItemBase.ItemType.LocalFile).Count();
                    this.ViewModel.LocalFileSize = string.Empty;
                    if (!isHistoryNav) _history.Add(item);
                }
                else
                {
                    // Non-directory local items other than Root get their size read from disk.
                    if (item.Type != DirectoryItemBase.ItemType.Root)
                    {
                        long fileSize = new FileInfo(item.GetFullPath()).Length;
                        this.ViewModel.LocalFileSize = Util.FileUtil.StringifyShort(fileSize);
                    }
                }
            }
            else
            {
                // Remote items are addressed by FTP path, while the recent list below stores
                // GetFullPath.
                ViewModel.RemoteCurrentPath = (item as Model.RemoteDirectoryItem).GetFtpPath();
                ViewModel.CurrentRemoteItem = item as RemoteDirectoryItem;
                if (item.Type == DirectoryItemBase.ItemType.Directory)
                {
                    this.ViewModel.RemoteCurrentChildren = item.Children;
                    if (this.ViewModel.RemoteRecent.Where(path => path == item.GetFullPath()).Count() == 0)
                    {
                        this.ViewModel.RemoteRecent.Insert(0, item.GetFullPath());
                    }
                    if (!isHistoryNav) item.RefreshChildren();
                    this.ViewModel.RemoteDirectoryCount = item.Children.Where(child => child.Type == DirectoryItemBase.ItemType.Directory).Count();
                    this.ViewModel.RemoteFileCount = item.Children.Where(child => child.Type == DirectoryItemBase.ItemType.RemoteFile).Count();
                    this.ViewModel.RemoteFileSize = string.Empty;
                    if (!isHistoryNav) _history.Add(item);
                }
            }
        }

        private void DirectoryTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Any remote tree selection clears both download lists, even when the same item is
            // selected again.
            DirectoryItemBase newItem = e.NewValue as DirectoryItemBase;
            if (newItem is RemoteDirectoryItem)
            {
                ViewModel.DownloadList.Clear();
                ViewModel.DownloadDirsList.Clear();
            }
            // Prevents re-navigating, and re-refreshing, when the selection lands on the item that
            // is already current.
            if (ViewModel.CurrentItem == newItem) return;

            this.ViewModel.CurrentItem = newItem;
            // Local files are not navigated to; remote files still reach _navigateTo, which only
            // records their path.
            if (newItem != null && newItem.Type != DirectoryItemBase.ItemType.LocalFile)
            {
                _navigateTo(newItem);
            }
        }

        private void DirectoryTree_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles up from nested tree items, so OriginalSource is used to get the
            // item that actually expanded.
            DirectoryItemBase item = (e.OriginalSource as TreeViewItem).Header as DirectoryItemBase;
            if (item == null) return;
            if (item.Type == DirectoryItemBase.ItemType.Directory
                || item.Type == DirectoryItemBase.ItemType.Root)
            {
                // Refreshes children on every expansion of a directory or root, before the
                // current-item check, so a re-expanded node always reloads.
                item?.RefreshChildren();
            }
            if (ViewModel.CurrentItem == item)
                return;

            this.ViewModel.CurrentItem = item;
            if (item.Type != DirectoryItemBase.ItemType.LocalFile)
            {
                _navigateTo(item);
            }
        }

        private void RecentPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ListView recentPanel = sender as ListView;
            string selectedPath = recentPanel.SelectedItem as string;
            if (selectedPath == null) return;
            // Recent entries are full paths, resolved against the local home tree; if nothing is
            // found, the path text changes but no navigation happens.
            ViewModel.LocalCurrentPath = selectedPath;
            DirectoryItemBase recentItem = ViewModel.LocalHomeDirectory.SearchRelativePath(ViewModel.LocalCurrentPath);
            if (recentItem != null)
            {
                _navigateTo(recentItem);
            }
        }

        private void Explorer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListView explorer = sender as ListView;
            DirectoryItemBase item = explorer.SelectedValue as DirectoryItemBase;
            if (item == null)
            {
                return;
            }
            // Expanding the parent first makes its Children available, so the double-clicked entry
            // can be matched by name to the instance held in the tree.
            DirectoryItemBase parent = item.Parent;
            parent.IsExpanded = true;
            DirectoryItemBase targetParent = parent.Children.FirstOrDefault(p => p.Name == item.Name);

            if (targetParent != null)
            {
                switch (item.Type)
                {
                    case DirectoryItemBase.ItemType.Directory:
                        {
                            _navigateTo(targetParent);
                            break;
                        }
                    default:
                        {
                            // Non-directory items are opened by the shell with their full path.
                            Process.Start(item.GetFullPath());
                            break;
                        }
                }
                targetParent.IsExpanded = true;
                ViewModel.CurrentItem = targetParent;
            }
        }

        private void Explorer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView explorer = sender as ListView;
            DirectoryItemBase item = explorer.SelectedValue as DirectoryItemBase;
            if (item == null)
            {
                return;
            }

            if (item is LocalDirectoryItem)
            {
                // Clears the old item's selection flag before replacing it, so only one local item
                // stays marked.
                ViewModel.CurrentLocalItem.IsSelected = false;
                ViewModel.LocalCurrentPath = item.GetFullPath();
                ViewModel.CurrentLocalItem = item as LocalDirectoryItem;
                ViewModel.CurrentItem = item as LocalDirectoryItem;
            }
            else
            {
                ViewModel.DownloadList.Clear();
                ViewModel.DownloadDirsList.Clear();
                // Walks the whole multi-selection. Each item becomes current in turn, so the last
                // one ends as CurrentRemoteItem, and each remote file or directory FTP path goes
                // to the matching download list.
                var items = RemoteExplorer.SelectedItems;
                foreach (DirectoryItemBase indexitem in items)
                {
                    ViewModel.CurrentRemoteItem.IsSelected = false;
                    ViewModel.RemoteCurrentPath = (indexitem as Model.RemoteDirectoryItem).GetFtpPath();
                    ViewModel.CurrentRemoteItem = indexitem as RemoteDirectoryItem;
                    ViewModel.CurrentItem = indexitem as RemoteDirectoryItem;

                    if (indexitem.Type == DirectoryItemBase.ItemType.RemoteFile)
                    {
                        ViewModel.DownloadList.Add(ViewModel.RemoteCurrentPath);
                    }
                    else if (indexitem.Type == DirectoryItemBase.ItemType.Directory)
                    {
                        ViewModel.DownloadDirsList.Add(ViewModel.RemoteCurrentPath);
                    }
                }
            }

            if (item.Type == DirectoryItemBase.ItemType.LocalFile)
            {
                long fileSize = new FileInfo(item.GetFullPath()).Length;
                this.ViewModel.LocalFileSize = Util.FileUtil.StringifyShort(fileSize);
                this.ViewModel.CurrentItem = item;
            }
            else if (item.Type == DirectoryItemBase.ItemType.RemoteFile)
            {
                this.ViewModel.CurrentItem = item;
            }
        }

        private void WinAddressBar_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // On Enter, the typed path is looked up under the local home tree; unknown paths
                // are ignored.
                DirectoryItemBase linkedDirectory = ViewModel.LocalHomeDirectory.SearchRelativePath(WinAddressBar.Text);
                if (linkedDirectory != null)
                {
                    _navigateTo(linkedDirectory);
                }
            }
        }

        /// <summary>
        /// Called by the native library with running byte totals. Dispatcher.Invoke marshals each
        /// update onto the bar's UI thread, and the &gt;0 checks avoid division by zero.
        /// </summary>
        void Instance_TransformProgressCallBack(double nTotalDownload, double nNowDownload, double nTotalUpload, double nNowUpload)
        {
            if (nTotalUpload > 0)
            {
                // 获取进度
                progressBar1.Dispatcher.Invoke(new Action<DependencyProperty, object>(progressBar1.SetValue),
                    System.Windows.Threading.DispatcherPriority.Background, ProgressBar.ValueProperty,
                    nNowUpload / nTotalUpload * 100);
            }
            if (nTotalDownload > 0)
            {
                // Percentage is now/total*100, e.g. 512 of 2048 gives 25. When both totals are
                // positive, this download value overwrites the upload value.
                progressBar1.Dispatcher.Invoke(new Action<DependencyProperty, object>(progressBar1.SetValue),
                    System.Windows.Threading.DispatcherPriority.Background, ProgressBar.ValueProperty,
                    nNowDownload / nTotalDownload * 100);
            }
        }

        private void FtpWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                FTPClientSdkManager.Instance.FTPDisconnect();
                FTPClientSdkManager.Instance.FtpDeInit();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 左键点击Tree视项目框，让树项目框获取焦点，右键选择焦点并回到之前获取焦点的视项目
        /// </summary>
        private void WinDirectoryTree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Assigning null first makes the next assignment a real change, so the current local
            // item is set again even if it was already current.
            LocalDirectoryItem localDirectoryItem = ViewModel.CurrentLocalItem;
            if (localDirectoryItem != null)
            {
                ViewModel.CurrentItem = null;
                ViewModel.CurrentItem = localDirectoryItem;
            }
        }
        private void RemoteDirectoryTree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same null-then-restore step as the local tree, applied to the current remote item.
            RemoteDirectoryItem remoteDirectoryItem = ViewModel.CurrentRemoteItem;
            if (remoteDirectoryItem != null)
            {
                ViewModel.CurrentItem = null;
                ViewModel.CurrentItem = remoteDirectoryItem;
            }
        }
    }
}
