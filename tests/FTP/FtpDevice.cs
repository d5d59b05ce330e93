using System;
using System.IO;
using FTPClientSdkServer;
using Xunit;

namespace Tests.FTP
{
    /// <summary>Tests that share the FTP device stand-in (its settings are process-wide) run one at a time.</summary>
    [CollectionDefinition("FtpDevice", DisableParallelization = true)]
    public class FtpDeviceCollection { }

    public static class FtpDevice
    {
        public const string Host = "127.0.0.1";

        /// <summary>Points the stand-in at a fresh temp folder with one network device and one board, and connects to the network device.</summary>
        public static string Connect()
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ftproot-" + Guid.NewGuid().ToString("N"))).FullName;
            Environment.SetEnvironmentVariable("FTP_STANDIN_ROOT", root);
            Environment.SetEnvironmentVariable("FTP_STANDIN_DEVICES", Host + "(SN0001);board0(DEV0)");
            uint count = 0;
            FTPClientSdkManager.Instance.FtpDeInit();
            Assert.Equal(0, FTPClientSdkManager.Instance.FtpInit(ref count));
            Assert.Equal(0, FTPClientSdkManager.Instance.FtpConnect(Host));
            return root;
        }
    }
}
