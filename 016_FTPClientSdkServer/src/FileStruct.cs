/*
 * Managed form of one remote listing entry, filled by FtpRemoteFileList with decoded, NUL-free
 * strings.
 */
namespace FTPClientSdkServer
{
    public class FileStruct
    {
        public string FilePermission;
        public int cFileHardLink;
        public string FileUser;
        public string FileGroup;
        public int FileSize;
        public string FileTime;
        public string FileName;
    }
}
