/*
 * Reads and writes global variables by name through the platform SDK, always on module ID 13000
 * and with the "GlobalScipt-" prefix. A write picks the plain parameter call or the binary call
 * based on the value's UTF-8 byte length, while a read always uses the two-step binary transfer.
 * Any nonzero SDK return code is thrown as a VmException.
 */
using System;
using System.Text;
using VM.PlatformSDKCS;
using static VM.PlatformSDKCS.ImvsSdkDefine;
using VM.Utility;

namespace Frontend.Base.Utility
{
    public static class GrobalVariableHelper
    {
        public static void SetGlobalVar(string strParam, string strVal)
        {

            string gParam = "GlobalScipt-" + strParam;

            int retCode = 0;
            // Byte count, not character count, decides the path: 90 Chinese characters take 270
            // UTF-8 bytes and go the binary way, while a 256-character ASCII value still uses
            // IMVS_SetParamValue.
            if (Encoding.UTF8.GetByteCount(strVal) > 256)
            {
                retCode = ServerSDKManager.serverSDKManager.mModuleManager.SetBinaryData(13000u, gParam
                                                                        , StringUtil.UTF8GetBytesPadZero(strVal)
                                                                        , 3000u);
            }
            else
            {
                retCode = ServerSDKAPI.IMVS_SetParamValue(CVmObjectBase.mhandle, 13000u, gParam, strVal);
            }

            if (retCode != 0)
            {
                VmException ex = new VmException(retCode);
                throw ex;
            }
        }

        public static string GetGlobalVar(string strParam)
        {
            string strOut = "";

            string gParam = "GlobalScipt-" + strParam;

            byte[] bArray = new byte[0];
            // A stored length of zero returns 0 before any allocation, so bArray stays zero-length
            // and is decoded as it is.
            int retCode = GetBinaryData(13000u, gParam, ref bArray);
            if (retCode != 0)
            {
                VmException ex = new VmException(retCode);
                throw ex;
            }

            strOut = StringUtil.UTF8GetString(bArray);

            return strOut;
        }



        private static int GetBinaryData(uint moduleId, string paramName, ref byte[] data, uint recvTimeOut = 3000)
        {
            IMVS_GET_BINARY_LENGTH_INFO szInfo;
            szInfo = new IMVS_GET_BINARY_LENGTH_INFO();
            // The SDK expects the name as a fixed 1024-byte buffer.
            szInfo.strName = StringUtil.UTF8GetFixLenBytes(paramName, 1024);
            // Step one asks only for the data length, so the managed buffer can be sized exactly
            // before the data is fetched.
            int nRet = ServerSDKAPI.IMVS_GetBinaryLength(CVmObjectBase.mhandle, moduleId, ref szInfo, recvTimeOut);
            if (nRet != 0)
            {
                return nRet;
            }
            if (szInfo.nBinaryLength == 0)
            {
                return 0;
            }

            IMVS_GET_BINARY_DATA_INFO info;
            info = new IMVS_GET_BINARY_DATA_INFO();
            info.strName = StringUtil.UTF8GetFixLenBytes(paramName, 1024);
            info.nBinaryDataMallocSize = szInfo.nBinaryLength;
            info.nBinaryLength = szInfo.nBinaryLength;

           
            System.Runtime.InteropServices.GCHandle _myGCHandle = new System.Runtime.InteropServices.GCHandle();
            

            data = new byte[szInfo.nBinaryLength];
            try
            {
                // Pinning keeps the array from moving while native code writes into the address
                // passed in pBinaryData.
                _myGCHandle = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
                info.pBinaryData = _myGCHandle.AddrOfPinnedObject();
                if (_myGCHandle.IsAllocated)
                {
                    nRet = ServerSDKAPI.IMVS_GetBinaryData(CVmObjectBase.mhandle, moduleId, ref info, recvTimeOut);
                    if (nRet != 0)
                    {
                        // On an SDK failure, the caller's array is set to null along with the
                        // returned code.
                        data = null;
                        return nRet;
                    }

                    _myGCHandle.Free();
                }
                else
                {
                    // This fixed error code is returned when the handle is not allocated, and the
                    // SDK is not called.
                    return -536870911;
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The finally block releases the pin on every exit path that still holds it,
                // including SDK failures and exceptions.
                if (_myGCHandle.IsAllocated)
                {
                    _myGCHandle.Free();
                }
            }

            return 0;
        }

       
    }
}
