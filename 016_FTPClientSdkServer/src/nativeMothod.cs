/*
 * Declares the entry points of the native FTP client library and the marshaling they need. Every
 * import uses stdcall and the same library name. Path arguments go through UTF8Marshaler, so the
 * library receives NUL-terminated UTF-8, while host, user and password strings use the default
 * ANSI conversion. UTF8Marshaler makes a fresh unmanaged copy of each path string, and the runtime
 * frees it through CleanUpNativeData after the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Runtime.InteropServices;
namespace FTPClientSdkServer
{
    /// <summary>
    /// Marshaled as a stdcall function pointer taking four doubles. A delegate passed to
    /// FTP_SetProgressCallback must stay referenced from managed code for as long as the library
    /// may call it, because the garbage collector does not see native references.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate void delegateProgressCallBack(double nTotalDownload, double nNowDownload, double nTotalUpload, double nNowUpload);

    public class NativeMethods
    {
        #region x64

        /// <summary>
        /// A bare file name, so the DLL is located through the standard DLL search order; every
        /// import below shares it.
        /// </summary>
        private const string sdkPath_x64 = "FTPClientSDK.dll";

        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_Init(ref UInt32 uDevCount);

        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_ConnectPCIE(UInt32 nIndex, UInt32 nPort, string sUserName, string sPassword, ref IntPtr m_hDevHandle);

        /// <summary>
        /// Only strHost is marked LPStr, but user and password are also converted to ANSI, since
        /// DllImport defaults to CharSet.Ansi.
        /// </summary>
        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_ConnectTCPIP([MarshalAs(UnmanagedType.LPStr)] String strHost, UInt32 uPort, string sUserName, string sPassword, ref IntPtr m_hDevHandle);


        /// <summary>
        /// bool parameters without MarshalAs travel as 4-byte Win32 BOOL values. The C# default
        /// values apply only at the managed call site.
        /// </summary>
        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_DownloadFile(IntPtr m_hDevHandle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strLocalFile, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strRemoteFile, bool bCover = false);

        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_DownloadDir(IntPtr m_hDevHandle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strLocalFile, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strRemoteFile, bool bCover = false);



        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_UploadFile(IntPtr m_hDevHandle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strLocalFile, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strRemoteFile, bool bCreatDir = true, bool bCover = false);

        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_UploadDir(IntPtr m_hDevHandle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strLocalFile, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strRemoteFile, bool bCover = false);

        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_CheckFileName(IntPtr m_hDevHandle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strRemoteFile, ref bool bExist);

        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_CreateDir(IntPtr m_hDevHandle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strRemoteDir);

        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_RemoveFile(IntPtr m_hDevHandle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strRemoteFile);

        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_RemoveDir(IntPtr m_hDevHandle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strRemoteDir, bool bOnlyEmptyDir);

        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_Rename(IntPtr m_hDevHandle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strOldName, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strNewName);

        /// <summary>
        /// pstFileInfo points to a 16-byte block: the int at offset 0 and, after padding, the
        /// double at offset 8.
        /// </summary>
        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_FileInfo(IntPtr m_hDevHandle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strRemoteFile, ref FTPClientData.FTP_FILE_INFO pstFileInfo);

        /// <summary>
        /// pData may be IntPtr.Zero, which is what FtpRemoteList passes when nDataLength is 0.
        /// </summary>
        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_RemoteList(IntPtr m_hDevHandle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strRemoteDir, ref int nDataLength, IntPtr pData, bool bOnlyName = false);

        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_RemoteFileCount(IntPtr m_hDevHandle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string strRemoteDir, ref int nCount);

        /// <summary>
        /// ftpFileInfo points to the FTP_REMOTE_FILE_LIST_INFO header prepared by
        /// FtpRemoteFileList, not directly to the entries.
        /// </summary>
        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_RemoteFileList(IntPtr m_hDevHandle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] String strRemoteDir, IntPtr ftpFileInfo, bool bOnlyName = false);

        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_Abort(IntPtr m_hDevHandle);

        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_Disconnect(IntPtr m_hDevHandle);

        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_DeInit();

        [DllImport(sdkPath_x64, CallingConvention = CallingConvention.StdCall)]
        public static extern int FTP_SetProgressCallback(IntPtr m_hDevHandle, delegateProgressCallBack fProgressCallback);

        #endregion
    }


    public class UTF8Marshaler : ICustomMarshaler
    {
        /// <summary>
        /// The one object GetInstance hands out for every parameter. It keeps no per-call state, so
        /// sharing it is sound.
        /// </summary>
        static UTF8Marshaler instance = new UTF8Marshaler();

        public void CleanUpManagedData(object managedObj)
        {
        }

        /// <summary>
        /// Frees the buffer from MarshalManagedToNative. For a null string the pointer is
        /// IntPtr.Zero, and FreeHGlobal then does nothing.
        /// </summary>
        public void CleanUpNativeData(IntPtr pNativeData)
        {
            Marshal.FreeHGlobal(pNativeData);
        }

        /// <summary>
        /// -1 tells the runtime that the native data is not a fixed-size value type.
        /// </summary>
        public int GetNativeDataSize()
        {
            return -1;
        }

       

        /// <summary>
        /// Null becomes a null pointer and any non-string throws. The buffer holds the UTF-8 bytes
        /// plus one zero terminator; for example "é" encodes to C3 A9 and needs 3 bytes.
        /// </summary>
        public IntPtr MarshalManagedToNative(object managedObj)
        {
            if (managedObj == null)
                return IntPtr.Zero;
            if (!(managedObj is string))
                throw new InvalidOperationException();

            byte[] utf8Bytes = Encoding.UTF8.GetBytes(managedObj as string);
            IntPtr nativeData = Marshal.AllocHGlobal(utf8Bytes.Length + 1);
            Marshal.Copy(utf8Bytes, 0, nativeData, utf8Bytes.Length);
            Marshal.WriteByte(nativeData, utf8Bytes.Length, 0);
            return nativeData;
        }

        /// <summary>
        /// Reads byte by byte up to the first zero byte and decodes what comes before it as UTF-8,
        /// so the buffer must contain a terminator. The buffer is not freed here.
        /// </summary>
        public object MarshalNativeToManaged(IntPtr pNativeData)
        {
            if (pNativeData == IntPtr.Zero)
                return null;

            List<byte> bytes = new List<byte>();

            int offset = 0;
            while (true)
            {
                byte b = Marshal.ReadByte(pNativeData, offset);
                if (b == 0)
                    break;

                bytes.Add(b);
                ++offset;
            }

            return Encoding.UTF8.GetString(bytes.ToArray(), 0, bytes.Count);
        }

        /// <summary>
        /// Static factory that the runtime calls for MarshalTypeRef; the cookie is ignored.
        /// </summary>
        public static ICustomMarshaler GetInstance(string cookie)
        {
            return instance;
        }
    }
}
