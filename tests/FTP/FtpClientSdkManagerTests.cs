/*
 * Exercises the FTP client manager singleton against a device set up by FtpDevice.Connect, which
 * returns the local folder behind the remote root. One test takes a file through directory
 * creation, upload with a progress callback, listing, rename, info, download and removal. Others
 * check error codes for missing paths, connecting by board index, and the two-call pattern of
 * FtpRemoteList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FTPClientSdkServer;
using Xunit;

namespace Tests.FTP
{
    /// <summary>
    /// Joins the FtpDevice collection, so these tests run one at a time against the process-wide
    /// device settings.
    /// </summary>
    [Collection("FtpDevice")]
    public class FtpClientSdkManagerTests
    {
        /// <summary>
        /// Every call goes through the one shared instance, so the connection made by
        /// FtpDevice.Connect is the one each test uses.
        /// </summary>
        private static FTPClientSdkManager Ftp => FTPClientSdkManager.Instance;

        private static string LocalFile(string text)
        {
            // A fresh GUID name keeps concurrent or repeated runs from sharing a local file.
            string path = Path.Combine(Path.GetTempPath(), "ftplocal-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void CreateUploadListRenameDownloadAndRemoveOnTheDevice()
        {
            string root = FtpDevice.Connect();
            string local = LocalFile("hello");

            double sent = 0, total = 0;
            // The callback records the upload totals. After the 5-byte "hello" upload, both the
            // total and the sent count are 5.
            delegateProgressCallBack progress = (totalDown, nowDown, totalUp, nowUp) => { sent = nowUp; total = totalUp; };
            // Registered with the native call on the manager's device handle, not through a
            // manager method.
            Assert.Equal(0, NativeMethods.FTP_SetProgressCallback(Ftp.mDevHandle, progress));

            Assert.Equal(0, Ftp.FtpCreatDir("/pics"));
            Assert.Equal(0, Ftp.FtpUploadFile(local, "/pics/a.txt"));
            Assert.Equal(5.0, total);
            Assert.Equal(5.0, sent);

            Assert.Equal(0, Ftp.FtpRemoteFileList("/", out List<FileStruct> top));
            // The first permission character tells a directory ('d') from a plain file ('-').
            Assert.Equal('d', top.Single(f => f.FileName == "pics").FilePermission[0]);
            Assert.Equal(0, Ftp.FtpRemoteFileList("/pics/", out List<FileStruct> files));
            FileStruct a = files.Single();
            Assert.Equal("a.txt", a.FileName);
            Assert.Equal(5, a.FileSize);
            Assert.Equal('-', a.FilePermission[0]);

            Assert.Equal(0, Ftp.FtpRename("/pics/a.txt", "/pics/b.txt"));
            var info = new FTPClientData.FTP_FILE_INFO();
            Assert.Equal(0, Ftp.FtpFileInfo("/pics/b.txt", ref info));
            Assert.Equal(5.0, info.dFileSize);

            string back = local + ".back";
            Assert.Equal(0, Ftp.FtpDownloadFile(back, "/pics/b.txt"));
            Assert.Equal("hello", File.ReadAllText(back));
            // Keeps the delegate reachable up to this point, so the garbage collector cannot
            // reclaim it while native transfers may still call it.
            GC.KeepAlive(progress);

            Assert.Equal(0, Ftp.FtpRemoveFile("/pics/b.txt"));
            Assert.Equal(0, Ftp.FtpRemoveDir("/pics"));
            bool exists = true;
            // exists starts as true, so a false result shows the call itself wrote it.
            Assert.Equal(0, Ftp.FtpCheckFileName("/pics", ref exists));
            Assert.False(exists);
            Assert.False(Directory.Exists(Path.Combine(root, "pics")));
        }

        [Fact]
        public void MissingRemotePathGivesAnErrorCode()
        {
            FtpDevice.Connect();
            string local = Path.Combine(Path.GetTempPath(), "ftpmissing-" + Guid.NewGuid().ToString("N"));
            var info = new FTPClientData.FTP_FILE_INFO();

            Assert.NotEqual(0, Ftp.FtpDownloadFile(local, "/no/such.txt"));
            Assert.NotEqual(0, Ftp.FtpFileInfo("/no/such.txt", ref info));
            Assert.NotEqual(0, Ftp.FtpRename("/no/such.txt", "/other.txt"));
            Assert.False(File.Exists(local));
        }

        [Fact]
        public void AddressWithoutDotConnectsTheBoardOfThatIndex()
        {
            FtpDevice.Connect();
            // An address without a dot is taken as a board index. "0" is the one board, "1" is out
            // of range, an unknown IP fails, and an empty address returns -1.
            Assert.Equal(0, Ftp.FtpConnect("0"));
            Assert.NotEqual(0, Ftp.FtpConnect("1"));
            Assert.NotEqual(0, Ftp.FtpConnect("127.0.0.99"));
            Assert.Equal(-1, Ftp.FtpConnect(""));
        }

        [Fact]
        public void RemoteListAsksForTheLengthThenCopiesTheListing()
        {
            string root = FtpDevice.Connect();
            Directory.CreateDirectory(Path.Combine(root, "logs"));
            int length = 0;
            byte[] data = null;

            // The first call, with no buffer, only reports the needed length. The second call
            // fills a buffer of exactly that size.
            Assert.Equal(0, Ftp.FtpRemoteList("/", ref length, ref data));
            Assert.True(length > 0);
            data = new byte[length];
            Assert.Equal(0, Ftp.FtpRemoteList("/", ref length, ref data));
            // Only the reported length is decoded, since the buffer is not null-terminated text.
            string text = Encoding.UTF8.GetString(data, 0, length);
            Assert.StartsWith("d", text);
            Assert.Contains("logs", text);
        }
    }
}
