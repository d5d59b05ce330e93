using System.IO;
using System.Windows;
using System.Windows.Controls;
using DirectoryBrowser.Model;

namespace DirectoryBrowser
{
    /// <summary>
    /// Save dialog over the connected FTP device (used by the parameter pages in remote mode):
    /// pick a remote folder, type a name; FilePath is the device path to save to. Filter takes
    /// "description|*.ext" pairs like Microsoft.Win32.SaveFileDialog; the chosen extension is
    /// added to a name that has none. InitialDirectory is a device folder path.
    /// </summary>
    public partial class SaveFileDialog : Window
    {
        public string Filter { get; set; }
        public string InitialDirectory { get; set; }
        public string FilePath { get; private set; }

        private string _folder;

        public SaveFileDialog()
        {
            InitializeComponent();
            Loaded += SaveFileDialog_Loaded;
        }

        private void SaveFileDialog_Loaded(object sender, RoutedEventArgs e)
        {
            RemoteDirectoryItem home = (RemoteDirectoryItem)RemoteDirectoryItem.GetHome();
            RemoteTree.Items.Add(home);
            home.RefreshChildren();
            home.IsExpanded = true;
            string[] parts = (Filter ?? string.Empty).Split('|');
            for (int i = 1; i < parts.Length; i += 2)
                FilterBox.Items.Add(parts[i]);
            FilterBox.SelectedIndex = FilterBox.Items.Count > 0 ? 0 : -1;
            FolderBox.Text = _folder = string.IsNullOrEmpty(InitialDirectory) ? home.GetFtpPath() : InitialDirectory;
        }

        private void RemoteTree_Expanded(object sender, RoutedEventArgs e)
        {
            ((e.OriginalSource as TreeViewItem)?.Header as DirectoryItemBase)?.RefreshChildren();
        }

        private void RemoteTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue is RemoteDirectoryItem item && item.Type != DirectoryItemBase.ItemType.RemoteFile)
                FolderBox.Text = _folder = item.GetFtpPath();
        }

        private void Button_Save_Click(object sender, RoutedEventArgs e)
        {
            string name = FileNameBox.Text.Trim();
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBox.Show("文件名无效！");
                return;
            }
            string pattern = FilterBox.SelectedItem as string;
            if (string.IsNullOrEmpty(Path.GetExtension(name)) && pattern != null && pattern.StartsWith("*."))
                name += pattern.Substring(1);
            FilePath = _folder.TrimEnd('/') + "/" + name;
            DialogResult = true;
        }

        /// <summary>
        /// The folder part of FilePath, with its trailing '/'.
        /// </summary>
        public string GetDirectoryName()
        {
            return FilePath?.Substring(0, FilePath.LastIndexOf('/') + 1);
        }
    }
}
