/*
 * Dialog for choosing the FTP server address. The constructor fills the IpList dependency property
 * from DeviceUtil's device list and preselects an address passed in; the OK handler stores
 * CurrentIp in App.LoginServerIpAddress.
 */
using DirectoryBrowser.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace DirectoryBrowser
{
    /// <summary>
    /// LoginRemot.xaml 的交互逻辑
    /// </summary>
    public partial class LoginRemot : Window
    {
        public ObservableCollection<string> IpList
        {
            get { return (ObservableCollection<string>)GetValue(IpListProperty); }
            set { SetValue(IpListProperty, value); }
        }

        public static readonly DependencyProperty IpListProperty =
            DependencyProperty.Register("IpList", typeof(ObservableCollection<string>), typeof(LoginRemot), new PropertyMetadata(null));

        public string CurrentIp
        {
            get { return (string)GetValue(CurrentIpProperty); }
            set { SetValue(CurrentIpProperty, value); }
        }

        public static readonly DependencyProperty CurrentIpProperty =
            DependencyProperty.Register("CurrentIp", typeof(string), typeof(LoginRemot), new PropertyMetadata(""));

        public LoginRemot(string ftpRemotIP = null)
        {
            InitializeComponent();
           
            List<DeviceInfo> items = DeviceUtil.GetDeviceList();
            if (items == null)
            {
                // A null device list stops construction; an empty list just gives an empty choice
                // list.
                throw new InvalidOperationException();
            }
            // Entries with a DeviceID and an address without dots show as "address(DeviceID)",
            // e.g. "vm1(7)". Entries without a DeviceID and with a dotted address show as
            // "address(SerialNumber)", and any other mix is left out. Union puts the second group
            // first and drops duplicate strings.
            var vmlist =items.Where(d => d.DeviceID != null && !d.CurrentIP.Contains(".")).Select(i => i.CurrentIP + "(" + i.DeviceID + ")");
            var phylist = items.Where(d => d.DeviceID == null && d.CurrentIP.Contains(".")).Select(i => i.CurrentIP + "(" + i.SerialNumber + ")");
            var ultlist = phylist.Union(vmlist);
            var li = ultlist.ToList();
            IpList = new ObservableCollection<string>(li);
            // The passed address is appended only if it is not already one of the strings, then
            // preselected. With null, CurrentIp becomes null.
            if (!string.IsNullOrEmpty( ftpRemotIP ) && !IpList.Contains(ftpRemotIP))
            {
                IpList.Add(ftpRemotIP);
            }
            CurrentIp = ftpRemotIP;
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(CurrentIp))
            {
                MessageBox.Show("请选择或者输入FTP的IP地址！");
                return;
            }
            App.LoginServerIpAddress = CurrentIp;
            // Setting DialogResult closes the window when it was opened with ShowDialog; an empty
            // CurrentIp keeps it open.
            DialogResult = true;
        }
    }
}
