/*
 * Wraps the native FTP client library in a process-wide object. It initializes the library once,
 * then sends every file, directory and listing operation through the single connection handle held
 * in mDevHandle. FtpConnect must run before any other operation, because each wrapper passes
 * mDevHandle unchanged to NativeMethods and returns the native status code as it is. The two
 * listing methods own the unmanaged buffers they allocate and free them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace FTPClientSdkServer
{
    public class FTPClientSdkManager
    {

        /// <summary>
        /// Assigned by the static constructor, so Instance returns a ready object on its first
        /// read.
        /// </summary>
        private static readonly FTPClientSdkManager _Instance = null;
        public static FTPClientSdkManager Instance
        {
            get
            {
                return _Instance;
            }
        }
        static FTPClientSdkManager()
        {
            _Instance = new FTPClientSdkManager();
        }

        /// <summary>
        /// Calls FtpDeInit before FtpInit, so initialization always starts from a torn-down
        /// library, and the device count written to uDevCount is not kept. The constructor is
        /// public, so any extra instance repeats this sequence.
        /// </summary>
        public FTPClientSdkManager()
        {
            uint uDevCount = 0;
            FtpDeInit();
            FtpInit(ref uDevCount);
        }

        /// <summary>
        /// Connection handle shared by every operation below. FtpConnect resets it and the native
        /// connect call fills it; FTPDisconnect leaves the value in place.
        /// </summary>
        public IntPtr mDevHandle = new IntPtr();
        /// <summary>
        /// Chooses the transport from the address text. Any string containing a dot goes to the
        /// TCP/IP connect, and anything else is read as a PCIe index. Both use port 21 and the same
        /// fixed account. Returns -1 for null or empty input.
        /// </summary>
        public int FtpConnect(string pAddress)
        {

            if (string.IsNullOrEmpty(pAddress))
                return -1;

            mDevHandle = new IntPtr();

            if (pAddress.Contains("."))
            {
                return FTPConnectTCPIP(pAddress,21, "ftpuser", "PASSWORD_PLACEHOLDER", ref mDevHandle);
            }
            else
            {
                uint index = 0;
                // A non-numeric value such as "abc" fails to parse and leaves index 0, while "2"
                // selects index 2.
                uint.TryParse(pAddress, out index);
                return FTPConnectPCIE(index, 21, "ftpuser", "PASSWORD_PLACEHOLDER", ref mDevHandle);
            }
        }

        public int FtpInit(ref UInt32 uDevCount)
        {
            return NativeMethods.FTP_Init(ref uDevCount);
        }

        public int FTPConnectPCIE(UInt32 nIndex, UInt32 nPort, String sUserName, String sPassword, ref IntPtr m_hDevHandle)
        {
            return NativeMethods.FTP_ConnectPCIE(nIndex, nPort, sUserName, sPassword, ref m_hDevHandle);
        }

        public int FTPConnectTCPIP(String strHost, UInt32 uPort, String sUserName, String sPassword, ref IntPtr m_hDevHandle)
        {
            return NativeMethods.FTP_ConnectTCPIP(strHost, uPort, sUserName, sPassword, ref m_hDevHandle);
        }

        public int FtpDownloadFile(string strLocalFile,string strRemoteFile,bool bCover=false)
        {
            return NativeMethods.FTP_DownloadFile(mDevHandle, strLocalFile, strRemoteFile, bCover);
        }
        public int FtpDowloadDir(string strLocalFile, string strRemoteFile, bool bCover = false)
        {
            return NativeMethods.FTP_DownloadDir(mDevHandle, strLocalFile, strRemoteFile, bCover);
        }


        public int FtpUploadFile(string strLocalFile, string strRemoteFile,bool bCreatDir= true,bool bCover=false)
        {
            return NativeMethods.FTP_UploadFile(mDevHandle, strLocalFile, strRemoteFile, bCreatDir, bCover);
        }
        public int FtpUploadDir(string strLocalDir, string strRemoteDir, bool bCover = false)
        {
            return NativeMethods.FTP_UploadDir(mDevHandle, strLocalDir, strRemoteDir, bCover);
        }


        /// <summary>
        /// The answer comes back in bExist through the ref; the return value is only the native
        /// status.
        /// </summary>
        public int FtpCheckFileName(string strRemoteFile, ref bool bExist)
        {
            return NativeMethods.FTP_CheckFileName(mDevHandle, strRemoteFile, ref bExist);
        }

        public int FtpCreatDir(string strRemoteDir)
        {
            return NativeMethods.FTP_CreateDir(mDevHandle, strRemoteDir);
        }

        public int FtpRemoveFile(string strRemoteFile)
        {
            
            return NativeMethods.FTP_RemoveFile(mDevHandle, strRemoteFile);
        }

        public int FtpRemoveDir(string strRemoteDir,bool bOnlyEmptyDir=true)
        {
            return NativeMethods.FTP_RemoveDir(mDevHandle, strRemoteDir, bOnlyEmptyDir);
        }

        public int FtpRename(string strOldName,string strNewName)
        {
            return NativeMethods.FTP_Rename(mDevHandle, strOldName, strNewName);
        }

        public int FtpFileInfo(String strRemoteFile, ref FTPClientData.FTP_FILE_INFO pstFileInfo)
        {
            return NativeMethods.FTP_FileInfo(mDevHandle, strRemoteFile, ref pstFileInfo);
        }

        /// <summary>
        /// Two-step read of the raw listing. With nDataLength 0 it calls the native listing with a
        /// null buffer and returns that status directly, and the caller sees any length written
        /// through the ref. With a positive length it allocates that many bytes and, on status 0,
        /// copies nDataLength bytes (the value after the call) into dataByte. The caller must size
        /// dataByte to hold that many bytes.
        /// </summary>
        public int FtpRemoteList(String strRemoteDir, ref int nDataLength, ref byte[] dataByte, bool bOnlyName = false)
        {
            IntPtr ptr = System.IntPtr.Zero;
            Int32 nRet = 0;
            // Exceptions are swallowed and nRet is returned as last assigned, which is 0 if the
            // failure came before the second native call.
            try
            {
                if (nDataLength == 0)
                {
                    return NativeMethods.FTP_RemoteList(mDevHandle, strRemoteDir, ref nDataLength, ptr, bOnlyName);
                }
                ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(nDataLength);
                nRet = NativeMethods.FTP_RemoteList(mDevHandle, strRemoteDir, ref nDataLength, ptr, bOnlyName);
                if (nRet == 0)
                {
                    System.Runtime.InteropServices.Marshal.Copy(ptr, dataByte, 0, nDataLength);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every exit, including the early return, which allocated nothing; the
                // check limits freeing to a real allocation.
                if (ptr != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                    ptr = System.IntPtr.Zero;
                }
            }

            return nRet;
        }

        public int FtpRemoteFileList(String strRemoteDir, out List<FileStruct> ftpFileInfo, bool bOnlyName = false) 
        {

            int nRet = 0;
            ftpFileInfo = null;
            IntPtr pData = System.IntPtr.Zero;
            IntPtr pData1 = System.IntPtr.Zero;
            try
            {
                Int32 nCount = 0;
                // Asks for the entry count first. If that query fails or reports no entries, the
                // method returns 0 and ftpFileInfo stays null, so a 0 result does not by itself
                // mean a list was produced.
                Int32 nTem = NativeMethods.FTP_RemoteFileCount(mDevHandle, strRemoteDir, ref nCount);
                if (0 == nTem && nCount > 0)
                {
                    FTPClientData.FTP_REMOTE_FILE_INFO[] ftpFileInfosTem = new FTPClientData.FTP_REMOTE_FILE_INFO[nCount];
                    // With five 260-byte arrays and two Int32 fields in sequential layout, nSize
                    // is 1308. For 3 entries the block is 3924 bytes, and entry 2 starts at offset
                    // 2616.
                    int nSize = Marshal.SizeOf(typeof(FTPClientData.FTP_REMOTE_FILE_INFO));
                    int nDataSize = nSize * nCount;
                    pData1 = Marshal.AllocHGlobal(nDataSize);
                    // The header holds only the entry pointer and the count. It is copied into its
                    // own unmanaged block so the native call receives a pointer to the header.
                    FTPClientData.FTP_REMOTE_FILE_LIST_INFO sRemoteFileListInfo = new  FTPClientData.FTP_REMOTE_FILE_LIST_INFO() { FTPFileInfos = pData1, FileNum = nCount };
                    pData = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(FTPClientData.FTP_REMOTE_FILE_LIST_INFO)));
                    Marshal.StructureToPtr(sRemoteFileListInfo, pData, true);

                    // The native call fills the entries in pData1 through the header. The entries
                    // are read back whatever nRet is, and nRet is returned after parsing.
                    nRet = NativeMethods.FTP_RemoteFileList(mDevHandle, strRemoteDir, pData, bOnlyName);
                    FTPClientData.FTP_REMOTE_FILE_LIST_INFO sRetListInfo = (FTPClientData.FTP_REMOTE_FILE_LIST_INFO)Marshal.PtrToStructure(pData, typeof(FTPClientData.FTP_REMOTE_FILE_LIST_INFO));

                    ftpFileInfo = new List<FileStruct>();

                    for (Int32 nIndex = 0; nIndex < nCount; nIndex++)
                    {
                        object pDataResult = Marshal.PtrToStructure(pData1 + (nSize * nIndex), typeof(FTPClientData.FTP_REMOTE_FILE_INFO));
                        if (pDataResult is FTPClientData.FTP_REMOTE_FILE_INFO)
                        {
                            FTPClientData.FTP_REMOTE_FILE_INFO pTemp = (FTPClientData.FTP_REMOTE_FILE_INFO)pDataResult;
                            // Each fixed array is decoded as UTF-8 and every NUL character is
                            // removed, which strips the zero padding after the text.
                            ftpFileInfo.Add(new FileStruct
                            {
                                FilePermission = System.Text.Encoding.UTF8.GetString(pTemp.FilePermission).Replace("\0",""),
                                cFileHardLink = pTemp.cFileHardLink ,
                                FileUser = System.Text.Encoding.UTF8.GetString(pTemp.FileUser).Replace("\0", ""),
                                FileGroup = System.Text.Encoding.UTF8.GetString(pTemp.FileGroup).Replace("\0", ""),
                                FileSize = pTemp.FileSize,
                                FileTime = System.Text.Encoding.UTF8.GetString(pTemp.FileTime).Replace("\0", ""),
                                FileName = System.Text.Encoding.UTF8.GetString(pTemp.FileName).Replace("\0", ""),
                            });
                        }
                    }
                    return nRet;
                }
                else
                    return 0;  
            }
            catch(Exception)
            {
                // An exception also yields 0. ftpFileInfo is then null or partly filled, depending
                // on where the failure occurred.
                return 0;
            }
            finally
            {
                // Both blocks are freed on every exit, including after the return inside try.
                if (pData != System.IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(pData);
                }
                if (pData1 != System.IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(pData1);
                }
            }

        }

        public int FtpAbort()
        {
            return NativeMethods.FTP_Abort(mDevHandle);
        }

        public int FTPDisconnect()
        {
            return NativeMethods.FTP_Disconnect(mDevHandle);
        }

        public int FtpDeInit()
        {
            return NativeMethods.FTP_DeInit();
        }

        /// <summary>
        /// Encodes to UTF-8 and decodes back. Well-formed text comes out equal to the input, while
        /// unpaired surrogates come back as U+FFFD.
        /// </summary>
        public static string get_uft8(string unicodeString)
        {
           
            UTF8Encoding utf8 = new UTF8Encoding();
            Byte[] encodedBytes = utf8.GetBytes(unicodeString);
            String decodedString = utf8.GetString(encodedBytes);
            return decodedString;
        }


    }
}
