// Stand-in for the vision platform server SDK (VM.PlatformSDKCS): the flat IMVS_* calls. They take
// the caller's structs and memory as the native calls would, and act on the in-memory Host.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using static VM.PlatformSDKCS.ImvsSdkDefine;

namespace VM.PlatformSDKCS
{
    public static class ServerSDKAPI
    {
        private static Host Host
        {
            get { return ServerSDKManager.Host; }
        }

        private static int Call(IntPtr handle, Action action)
        {
            if (handle != CVmObjectBase.mhandle) return ErrorCodes.Params;
            try
            {
                action();
                return ErrorCodes.Ok;
            }
            catch (VmException ex)
            {
                return ex.errorCode;
            }
        }

        public static int IMVS_SetParamValue(IntPtr handle, uint nModuleId, string strParamName, string strParamValue)
        {
            return Call(handle, () => Host.SetParam(nModuleId, strParamName, StringUtil.UTF8GetBytesPadZero(strParamValue)));
        }

        public static int IMVS_GetBinaryLength(IntPtr handle, uint nModuleId, ref IMVS_GET_BINARY_LENGTH_INFO stInfo, uint nTimeout)
        {
            string name = StringUtil.UTF8GetString(stInfo.strName);
            uint length = 0;
            int ret = Call(handle, () => length = (uint)(Host.GetParam(nModuleId, name)?.Length ?? 0));
            stInfo.nBinaryLength = length;
            return ret;
        }

        /// <summary>Copies the parameter into pBinaryData (at most nBinaryDataMallocSize bytes).</summary>
        public static int IMVS_GetBinaryData(IntPtr handle, uint nModuleId, ref IMVS_GET_BINARY_DATA_INFO stInfo, uint nTimeout)
        {
            var info = stInfo;
            uint length = 0;
            int ret = Call(handle, () =>
            {
                byte[] data = Host.GetParam(nModuleId, StringUtil.UTF8GetString(info.strName)) ?? new byte[0];
                if (data.Length > info.nBinaryDataMallocSize || info.pBinaryData == IntPtr.Zero && data.Length > 0)
                    throw new VmException(ErrorCodes.Params, "Buffer too small");
                Marshal.Copy(data, 0, info.pBinaryData, data.Length);
                length = (uint)data.Length;
            });
            stInfo.nBinaryLength = length;
            return ret;
        }

        /// <summary>Lists of named int inputs: nNum IMVS_INPUT_INT_INFO, each with nValueNum ints.</summary>
        public static int IMVS_SetInputInt(IntPtr handle, uint nModuleId, ref IMVS_INPUT_INT_LIST_INFO stList)
        {
            var list = stList;
            return Call(handle, () =>
            {
                int size = Marshal.SizeOf(typeof(IMVS_INPUT_INT_INFO));
                for (int i = 0; i < list.nNum; i++)
                {
                    var info = Marshal.PtrToStructure<IMVS_INPUT_INT_INFO>(list.pstIntValueList + i * size);
                    var values = new int[Math.Max(info.nValueNum, 0)];
                    if (values.Length > 0) Marshal.Copy(info.pIntValue, values, 0, values.Length);
                    Host.SetInput(nModuleId, StringUtil.UTF8GetString(info.strParamName),
                        new HostValue { Type = IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_INT, Ints = values });
                }
            });
        }

        public static int IMVS_SetInputFloat(IntPtr handle, uint nModuleId, ref IMVS_INPUT_FLOAT_LIST_INFO stList)
        {
            var list = stList;
            return Call(handle, () =>
            {
                int size = Marshal.SizeOf(typeof(IMVS_INPUT_FLOAT_INFO));
                for (int i = 0; i < list.nNum; i++)
                {
                    var info = Marshal.PtrToStructure<IMVS_INPUT_FLOAT_INFO>(list.pstFloatValueList + i * size);
                    var values = new float[Math.Max(info.nValueNum, 0)];
                    if (values.Length > 0) Marshal.Copy(info.pFloatValue, values, 0, values.Length);
                    Host.SetInput(nModuleId, StringUtil.UTF8GetString(info.strParamName),
                        new HostValue { Type = IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_FLOAT, Floats = values });
                }
            });
        }

        public static int IMVS_SetInputString(IntPtr handle, uint nModuleId, ref IMVS_INPUT_STRING_LIST_INFO stList)
        {
            var list = stList;
            return Call(handle, () =>
            {
                int size = Marshal.SizeOf(typeof(IMVS_INPUT_STRING_INFO));
                int valueSize = Marshal.SizeOf(typeof(IMVS_STRING_DATA_INFO));
                for (int i = 0; i < list.nNum && list.pstStringValueList != IntPtr.Zero; i++)
                {
                    var info = Marshal.PtrToStructure<IMVS_INPUT_STRING_INFO>(list.pstStringValueList + i * size);
                    var values = Enumerable.Range(0, Math.Max(info.nValueNum, 0))
                        .Select(j => StringUtil.UTF8GetString(Marshal.PtrToStructure<IMVS_STRING_DATA_INFO>(info.pstStringValue + j * valueSize).strValue))
                        .ToArray();
                    Host.SetInput(nModuleId, StringUtil.UTF8GetString(info.strParamName),
                        new HostValue { Type = IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_STRING, Strings = values });
                }
            });
        }

        public static int IMVS_SetInputImage(IntPtr handle, uint nModuleId, ref IMVS_MODULE_INPUT_DATA_INFO stData)
        {
            return SetData(handle, nModuleId, stData, IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_IMAGE);
        }

        public static int IMVS_SetInputPointset(IntPtr handle, uint nModuleId, ref IMVS_MODULE_INPUT_DATA_INFO stData)
        {
            return SetData(handle, nModuleId, stData, IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_POINTSET);
        }

        private static int SetData(IntPtr handle, uint nModuleId, IMVS_MODULE_INPUT_DATA_INFO stData, IMVS_MODULE_BASE_DATA_TYPE type)
        {
            return Call(handle, () =>
            {
                var bytes = new byte[stData.nDataLen];
                if (bytes.Length > 0) Marshal.Copy(stData.pData, bytes, 0, bytes.Length);
                Host.SetInput(nModuleId, StringUtil.UTF8GetString(stData.strParamName), new HostValue { Type = type, Bytes = bytes });
            });
        }

        /// <summary>
        /// Hands out the module's input descriptors (an IMVS_MODULE_IO_INFO_LIST in memory the host
        /// owns, valid until the module's inputs are described again): those set by
        /// SetModuInputIOInfo, else the process or group inputs set by SetGroupIO.
        /// </summary>
        public static int IMVS_GetModuInputIOInfo(IntPtr handle, uint nModuleId, ref IntPtr pModuleIoInfo)
        {
            IntPtr result = IntPtr.Zero;
            int ret = Call(handle, () =>
            {
                var module = Host.Get(nModuleId);
                lock (Host.Sync)
                {
                    Host.FreeIoBlocks(module);
                    var list = module.InputIo ?? module.GroupInputs.ToArray();
                    var header = new IMVS_MODULE_IO_INFO_LIST
                    {
                        nIoClass = 1,
                        nNum = list.Length,
                        pstModuIoInfo = Host.WriteIoList(list, module.InputIoBlocks),
                        nReserved = new uint[4],
                    };
                    result = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IMVS_MODULE_IO_INFO_LIST)));
                    module.InputIoBlocks.Add(result);
                    Marshal.StructureToPtr(header, result, false);
                }
            });
            pModuleIoInfo = result;
            return ret;
        }

        /// <summary>
        /// Hands out the module's output descriptors, as IMVS_GetModuInputIOInfo does the inputs:
        /// those set by SetModuOutputIOInfo, else the process or group outputs set by SetGroupIO.
        /// </summary>
        public static int IMVS_GetModuOutputIOInfo(IntPtr handle, uint nModuleId, ref IntPtr pModuleIoInfo)
        {
            IntPtr result = IntPtr.Zero;
            int ret = Call(handle, () =>
            {
                var module = Host.Get(nModuleId);
                lock (Host.Sync)
                {
                    foreach (var block in module.OutputIoBlocks) Marshal.FreeHGlobal(block);
                    module.OutputIoBlocks.Clear();
                    // The global variable module's outputs are the variables it holds.
                    var list = nModuleId == Host.GlobalVariableModuleId
                        ? module.Params.Keys.Where(p => p.StartsWith(Host.GlobalVariablePrefix)).Select(p => Host.ValueIo(p.Substring(Host.GlobalVariablePrefix.Length), "string")).ToArray()
                        : module.OutputIo ?? module.GroupOutputs.ToArray();
                    var header = new IMVS_MODULE_IO_INFO_LIST
                    {
                        nIoClass = 2,
                        nNum = list.Length,
                        pstModuIoInfo = Host.WriteIoList(list, module.OutputIoBlocks),
                        nReserved = new uint[4],
                    };
                    result = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IMVS_MODULE_IO_INFO_LIST)));
                    module.OutputIoBlocks.Add(result);
                    Marshal.StructureToPtr(header, result, false);
                }
            });
            pModuleIoInfo = result;
            return ret;
        }
    }
}
