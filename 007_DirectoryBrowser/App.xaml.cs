using System.Windows;

namespace DirectoryBrowser
{
    /// <summary>
    /// Starts MainWindow. LoginServerIpAddress is the FTP server chosen in LoginRemot ("ip" or
    /// "ip(suffix)"); while it is empty, the first Loaded of MainWindow shows the login dialog.
    /// </summary>
    public partial class App : Application
    {
        public static string LoginServerIpAddress { get; set; }
    }
}
