using System;
using System.Runtime.InteropServices;

namespace FTPClientSdkServer
{
    /// <summary>
    /// Layouts shared with the native SDK; field order and types must match the native structs,
    /// since they are copied by position.
    /// </summary>
    public class FTPClientData
    {
        /// <summary>
        /// 文件信息
        /// </summary>
        public struct FTP_FILE_INFO
        {
            /// <summary> 
            /// 文件最后修改时间：毫秒 
            /// </summary>
            public int nFileMTime;

            /// <summary> 
            /// 文件大小：字节
            /// </summary>
            public double dFileSize;
        };

        /// <summary>
        /// 文件信息(显示)
        /// </summary>
        public struct FTP_FILE_INFO_DISPLAY
        {
            /// <summary> 
            /// 文件最后修改时间
            /// </summary>  
            public DateTime tFileMTime;

            /// <summary> 
            /// 文件大小：字节
            /// </summary>
            public string strFileSize;
        };

        /// <summary>
        /// 指定路径下文件信息
        /// </summary>
        public struct FTP_REMOTE_FILE_INFO
        {
            /// <summary> 
            /// 文件权限信息 
            /// </summary>  
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_USER_FILE_INFO_NUM)]
            public Byte[] FilePermission;

            /// <summary> 
            /// 连接数量
            /// </summary>  
            public Int32 cFileHardLink;

            /// <summary> 
            /// 用户名
            /// </summary> 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_USER_FILE_INFO_NUM)]
            public Byte[] FileUser;

            /// <summary> 
            /// 组名
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_USER_FILE_INFO_NUM)]
            public Byte[] FileGroup;

            /// <summary> 
            /// 文件大小：字节
            /// </summary>
            public Int32 FileSize;

            /// <summary> 
            /// 文件最后修改时间 
            /// </summary>  
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_USER_FILE_INFO_NUM)]
            public Byte[] FileTime;

            /// <summary> 
            /// 文件名
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_USER_FILE_INFO_NUM)]
            public Byte[] FileName;
        };

        /// <summary>
        /// 指定路径下文件列表
        /// </summary>  
        public struct FTP_REMOTE_FILE_LIST_INFO
        {
            /// <summary> 
            /// 文件信息
            /// </summary> 
            public IntPtr FTPFileInfos;

            /// <summary> 
            /// 文件个数
            /// </summary> 
            public int FileNum;
        };

        /// <summary>
        /// Fixed length of every byte-array field in FTP_REMOTE_FILE_INFO; changing it changes the
        /// struct size and so the stride used to walk a native array of records.
        /// </summary>
        public const int MAX_USER_FILE_INFO_NUM = 260;
    }
}
