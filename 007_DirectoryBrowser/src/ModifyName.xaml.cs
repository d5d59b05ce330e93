using System.Windows;
using System.Windows.Controls;

namespace DirectoryBrowser
{
    /// <summary>
    /// ModifyName.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyName : Window
    {
        /// <summary>
        /// Decides which path the name is combined with and which duplicate check applies.
        /// </summary>
        public enum OperationType
        {
            /// <summary>
            /// 重命名
            /// </summary>
            Rename,

            /// <summary>
            /// 创建文件夹
            /// </summary>
            CreatDirectory,

            /// <summary>
            /// 创建文件
            /// </summary>
            CreatFile
        }

        /// <summary>
        /// The OK button binds to this item's ModifyCommand and passes this window as the
        /// parameter.
        /// </summary>
        public ModifyName(DirectoryItemBase item)
        {
            InitializeComponent();

            this.DataContext = item;
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Defaults to Rename, so the caller must set it before showing the dialog to create
        /// anything.
        /// </summary>
        public OperationType OpeType;
    }
}
