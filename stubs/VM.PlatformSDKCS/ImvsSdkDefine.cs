// Stand-in for the vision platform server SDK (VM.PlatformSDKCS): the structs and enums that the
// front end fills, marshals and reads. Written from the callers' use; the fixed array sizes are the
// ones the callers pass (UTF8GetFixLenBytes lengths, "new T[n]"), so Marshal.SizeOf/StructureToPtr
// work on what they build.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VM.PlatformSDKCS
{
    /// <summary>
    /// Declares the enums, marshalable structs and plain data classes that carry module trees, IO
    /// descriptions, input values, results, bindings and run policies between the front end and the
    /// server. Several enum names are aliases of one value: for example,
    /// IMVS_SUBSCRIBE_INDEX_CONSTANT and IMVS_SUBSCRIBE_INDEX_TYPE_NUM are both 2, and
    /// IMVS_SUBSCRIBE_VAR_TYPE_MODULE and IMVS_SUBSCRIBE_VAR_TYPE_IO are both 1, so a switch or
    /// comparison cannot tell such names apart. List structs pair a count field with either a
    /// managed array or an IntPtr to native memory, and the count is not tied to the array length
    /// by anything here. Result records come in two shapes: IMVS_MODULE_RESULT_INFO_LIST_EX, with
    /// raw counters and an internal list, and IMVS_MODULE_RESULT_INFO_LIST_EX_Data, a class whose
    /// pInfo list starts empty. IMVS_MODULE_CHUNK_VALUE_EX_Data turns null input into an empty byte
    /// array, so GetData never returns null.
    /// </summary>
    public class ImvsSdkDefine
    {
        public enum IMVS_ENUM_SUBSCRIBE_INDEX_TYPE
        {
            IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_INVALID = 0,
            IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_NULL = 1,
            IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_CONSTANT = 2,
            IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_VARIABLE = 3,
            IMVS_SUBSCRIBE_INDEX_TYPE_NONE = IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_INVALID,
            IMVS_SUBSCRIBE_INDEX_TYPE_ALL = IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_NULL,
            IMVS_SUBSCRIBE_INDEX_CONSTANT = IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_CONSTANT,
            IMVS_SUBSCRIBE_INDEX_TYPE_NUM = IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_CONSTANT,
            IMVS_SUBSCRIBE_INDEX_TYPE_VAR = IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_VARIABLE,
        }

        public enum IMVS_ENUM_SUBSCRIBE_VAR_TYPE
        {
            IMVS_ENUM_SUBSCRIBE_VAR_TYPE_CONSTANT = 0,
            IMVS_ENUM_SUBSCRIBE_VAR_TYPE_SYS_VARIABLE = 1,
            IMVS_SUBSCRIBE_VAR_TYPE_CONST = IMVS_ENUM_SUBSCRIBE_VAR_TYPE_CONSTANT,
            IMVS_SUBSCRIBE_VAR_TYPE_MODULE = IMVS_ENUM_SUBSCRIBE_VAR_TYPE_SYS_VARIABLE,
            IMVS_SUBSCRIBE_VAR_TYPE_IO = IMVS_ENUM_SUBSCRIBE_VAR_TYPE_SYS_VARIABLE,
            IMVS_SUBSCRIBE_VAR_TYPE_EXT_IO = 2,
        }

        public enum IMVS_MODULE_BASE_DATA_TYPE
        {
            IMVS_MODULE_BASE_DATA_TYPE_NONE = 0,
            IMVS_MODULE_BASE_DATA_TYPE_INT,
            IMVS_MODULE_BASE_DATA_TYPE_FLOAT,
            IMVS_MODULE_BASE_DATA_TYPE_STRING,
            IMVS_MODULE_BASE_DATA_TYPE_IMAGE,
            IMVS_MODULE_BASE_DATA_TYPE_POINTSET,
            IMVS_MODULE_BASE_DATA_TYPE_BYTEARRAY,
            IMVS_MODULE_BASE_DATA_TYPE_POINT,
            IMVS_MODULE_BASE_DATA_TYPE_LINE,
            IMVS_MODULE_BASE_DATA_TYPE_CIRCLE,
            IMVS_MODULE_BASE_DATA_TYPE_ANNULUS,
            IMVS_MODULE_BASE_DATA_TYPE_RECT,
            IMVS_MODULE_BASE_DATA_TYPE_RECTF,
            IMVS_MODULE_BASE_DATA_TYPE_POLYGON,
            IMVS_MODULE_BASE_DATA_TYPE_POSTURE,
            IMVS_MODULE_BASE_DATA_TYPE_FIXTURE,
            IMVS_MODULE_BASE_DATA_TYPE_CLASSINFO,
            IMVS_MODULE_BASE_DATA_TYPE_PIXELIMAGE,
        }

        public enum IMVS_ENUM_MODULE_RESULT_TYPE
        {
            IMVS_MODU_RESULT_TYPE_INVALID = 0,
            IMVS_MODU_RESULT_TYPE_INT = 1,
            IMVS_MODU_RESULT_TYPE_FLOAT = 2,
            IMVS_MODU_RESULT_TYPE_STRING = 3,
            IMVS_MODULE_RESULT_TYPE_INT = IMVS_MODU_RESULT_TYPE_INT,
            IMVS_MODULE_RESULT_TYPE_FLOAT = IMVS_MODU_RESULT_TYPE_FLOAT,
            IMVS_MODULE_RESULT_TYPE_STRING = IMVS_MODU_RESULT_TYPE_STRING,
        }

        // ---- module tree, processes ----

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_MODULE_INFO
        {
            public uint nNodeID;
            public uint nProcessID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] strModuleName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] strDisplayName;
        }

        public struct IMVS_NODE_TREE_INFO
        {
            public int nChildNodeNum;
            public IMVS_MODULE_INFO[] astChildNodeInfo;
        }

        public struct IMVS_MODULE_INFO_LIST
        {
            public uint nNum;
            public IMVS_MODULE_INFO[] astModuleInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_PROCESS_INFO
        {
            public uint nProcID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] strProcName;
        }

        public struct IMVS_PROCESS_INFO_LIST
        {
            public uint nNum;
            public IMVS_PROCESS_INFO[] astProcessInfo;
        }

        public struct IMVS_SYNC_IMPORT_PROCESS_INFO
        {
            public uint nProcID;
        }

        public struct IMVS_MODULE_BASIC_INFO
        {
            public uint nModuleID;
            public byte[] strModuleName;
            public byte[] strDisplayName;
        }

        public struct IMVS_MODULE_BASIC_INFO_LIST
        {
            public uint nNum;
            public IMVS_MODULE_BASIC_INFO[] astModuleInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_MODULE_ID_LIST
        {
            public int nNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public uint[] anModuleId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public uint[] nReserved;
        }

        public struct IMVS_MODULE_ENABLE_STATE
        {
            public uint nModuleId;
            public uint nEnable;
        }

        public struct IMVS_MODULE_ENABLE_STATE_LIST
        {
            public int nNum;
            public IMVS_MODULE_ENABLE_STATE[] astModuState;
        }

        public struct IMVS_MODULE_STATUS_INFO
        {
            public uint nModuleID;
            /// <summary>1 while the module's process runs continuously, else 0.</summary>
            public uint nRunningState;
        }

        public struct IMVS_MODULE_RUNNING_STATE_LIST
        {
            public int nNum;
            public IMVS_MODULE_STATUS_INFO[] pstModuleStatuInfo;
        }

        public struct IMVS_UIPARAM_VALUE
        {
            public byte[] strParamName;
            public uint nLen;
            public IntPtr pData;
        }

        public struct IMVS_UIPARAM_INFO
        {
            public uint nObjectId;
            public int nValNum;
            public IMVS_UIPARAM_VALUE[] astParamVal;
        }

        public struct IMVS_UIPARAM_INFO_LIST
        {
            public int nNum;
            public IMVS_UIPARAM_INFO[] astUiParamInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_IMPORT_MODULE_DATA_INFO
        {
            public uint nParentNodeID;
            public uint nModuleID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] strModuDisplayName;
            public uint nWaitTime;
            public IntPtr pData;
            public uint nDataLen;
        }

        // ---- module IO descriptors ----

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_MODULE_IO_INFO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] szParamName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] szParamType;
            /// <summary>1: a value; 2: a structure whose fields are in pstCombInfo.</summary>
            public int nDataType;
            public int nNum;
            public IntPtr pstCombInfo;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
            public byte[] szExtraData;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_MODULE_IO_INFO_LIST
        {
            /// <summary>1: inputs; 2: outputs.</summary>
            public int nIoClass;
            public int nNum;
            public IntPtr pstModuIoInfo;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public uint[] nReserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_GROUP_IO_INFO
        {
            public uint nValueType;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] strParamName;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_GROUP_IO_INFO_LIST
        {
            public uint nGroupId;
            public uint nInputNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IMVS_GROUP_IO_INFO[] stGroupInput;
            public uint nOutputNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IMVS_GROUP_IO_INFO[] stGroupOutput;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_PROCEDURE_IO_INFO
        {
            public uint nValueType;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] strParamName;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_PROCEDURE_IO_INFO_LIST
        {
            public uint nProcedureId;
            public uint nInputNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IMVS_PROCEDURE_IO_INFO[] stProcInput;
            public uint nOutputNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IMVS_PROCEDURE_IO_INFO[] stProcOutput;
        }

        // ---- module inputs ----

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_INPUT_INT_INFO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] strParamName;
            public int nValueNum;
            /// <summary>nValueNum ints.</summary>
            public IntPtr pIntValue;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_INPUT_INT_LIST_INFO
        {
            public int nNum;
            /// <summary>nNum IMVS_INPUT_INT_INFO.</summary>
            public IntPtr pstIntValueList;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_INPUT_FLOAT_INFO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] strParamName;
            public int nValueNum;
            /// <summary>nValueNum floats.</summary>
            public IntPtr pFloatValue;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_INPUT_FLOAT_LIST_INFO
        {
            public int nNum;
            /// <summary>nNum IMVS_INPUT_FLOAT_INFO.</summary>
            public IntPtr pstFloatValueList;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_STRING_DATA_INFO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public byte[] strValue;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_INPUT_STRING_INFO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] strParamName;
            public int nValueNum;
            /// <summary>nValueNum IMVS_STRING_DATA_INFO.</summary>
            public IntPtr pstStringValue;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_INPUT_STRING_LIST_INFO
        {
            public int nNum;
            /// <summary>nNum IMVS_INPUT_STRING_INFO.</summary>
            public IntPtr pstStringValueList;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_MODULE_INPUT_DATA_INFO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] strParamName;
            public uint nDataLen;
            public IntPtr pData;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_GET_BINARY_LENGTH_INFO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] strName;
            public uint nBinaryLength;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_GET_BINARY_DATA_INFO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] strName;
            public uint nBinaryDataMallocSize;
            public uint nBinaryLength;
            public IntPtr pBinaryData;
        }

        // ---- results ----

        /// <summary>
        /// One result record of a module, as the server hands it out: the counters are plain
        /// fields, the parameters are turned into IMVS_MODULE_RESULT_INFO_LIST_EX_Data by
        /// ModuleManager.PreProData.
        /// </summary>
        public struct IMVS_MODULE_RESULT_INFO_LIST_EX
        {
            public uint nModuleID;
            /// <summary>The process whose run produced the record.</summary>
            public uint nCycleID;
            public uint nExecuteCount;
            public uint bIsSelfExecute;
            public uint nStatus;
            public uint nErrorCode;
            public int nResultNum;
            internal List<IMVS_MODULE_RESULT_INFO_EX_Data> results;
        }

        public struct IMVS_QUERY_MODULE_RES_INFO_LIST
        {
            public int nNum;
            public IMVS_MODULE_RESULT_INFO_LIST_EX[] pastModuResultList;
        }

        public struct IMVS_MODULE_STRING_VALUE_EX
        {
            public string strValue;
        }

        /// <summary>A block of bytes (image or point set) of one result value.</summary>
        public class IMVS_MODULE_CHUNK_VALUE_EX_Data
        {
            private readonly byte[] data;

            public IMVS_MODULE_CHUNK_VALUE_EX_Data(byte[] data)
            {
                this.data = data ?? new byte[0];
            }

            /// <summary>True when the bytes live in shared memory named by MemoryAddress.</summary>
            public bool IsMemory { get; internal set; }

            public string MemoryAddress { get; internal set; }

            public byte[] GetData()
            {
                return data;
            }
        }

        public struct IMVS_MODULE_RESULT_INFO_EX_Data
        {
            public string strParamName;
            /// <summary>An IMVS_MODULE_BASE_DATA_TYPE value.</summary>
            public int nParamType;
            public int nValueNum;
            /// <summary>1 when the parameter holds values, 0 when it is empty.</summary>
            public int nValueStatus;
            public int[] pIntValue;
            public float[] pFloatValue;
            public IMVS_MODULE_STRING_VALUE_EX[] pStringValue;
            public IMVS_MODULE_STRING_VALUE_EX[] pByteValue;
            public IMVS_MODULE_CHUNK_VALUE_EX_Data[] pImageValue;
            public IMVS_MODULE_CHUNK_VALUE_EX_Data[] pChunkValue;
        }

        public class IMVS_MODULE_RESULT_INFO_LIST_EX_Data
        {
            public uint nModuleID;
            public uint nCycleID;
            public uint nExecuteCount;
            public uint nStatus;
            public uint nErrorCode;
            public int nResultNum;
            public List<IMVS_MODULE_RESULT_INFO_EX_Data> pInfo = new List<IMVS_MODULE_RESULT_INFO_EX_Data>();
        }

        public class IMVS_UI_OBJECT_PARAM_INFO
        {
            public byte[] strParamName;
            public uint nLen;
            public byte[] pData;
        }

        // ---- subscriptions and bindings ----

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_CUSTOM_SUBSCRIBE_INFO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] strInputParamName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] strOutputParamName;
            public int nIfDelete;
            public int nOutputType;
            public int nSubProcessID;
            public int nPubModuleID;
        }

        public struct IMVS_SUBSCRIBE_INFO
        {
            public byte[] strSubInput;
            public byte[] strPubOutput;
            public uint nPubModuleID;
            /// <summary>EALG_RUN_MODE.CONSTANT_OUTPUT_PARAM when the publisher is a constant.</summary>
            public uint nIsPubConstant;
        }

        public struct IMVS_MODULE_SUBSCRIBE_INFO_LIST
        {
            public uint nModuleID;
            public int nNum;
            public IMVS_SUBSCRIBE_INFO[] pstSubscribeInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_SUBSCRIBE_MODULE_PARAM_INFO
        {
            public int nModuleId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] byParamName;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_VARIABLE_VALUE_INFO
        {
            public IMVS_SUBSCRIBE_MODULE_PARAM_INFO stModuleParam;
            public IMVS_ENUM_SUBSCRIBE_INDEX_TYPE eIndexType;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] strIndexConstant;
            public IMVS_SUBSCRIBE_MODULE_PARAM_INFO stIndexVariable;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_SUBSCRIBE_MODU_PARAM_INFO
        {
            public IMVS_ENUM_SUBSCRIBE_VAR_TYPE eVarType;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] strConstantValue;
            public IMVS_VARIABLE_VALUE_INFO stVariableValue;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_BIND_MODULE_PARAM_INFO
        {
            public uint nModuleId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] strParamName;
            public IMVS_ENUM_MODULE_RESULT_TYPE eVarType;
            public IMVS_SUBSCRIBE_MODU_PARAM_INFO stBindValue;
        }

        public struct IMVS_BIND_MODULE_PARAM_INFO_LIST
        {
            public int nNum;
            public IMVS_BIND_MODULE_PARAM_INFO[] astBindModuVarList;
        }

        public struct IMVS_GET_BIND_MODULE_PARAM_INFO_LIST
        {
            public int nTotalNum;
            public int nNum;
            public IMVS_BIND_MODULE_PARAM_INFO[] astBindModuVarList;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_UNBIND_MODULE_PARAM_INFO
        {
            public uint nModuleId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] strParamName;
            public IMVS_ENUM_MODULE_RESULT_TYPE eVarType;
        }

        public struct IMVS_UNBIND_MODULE_PARAM_INFO_LIST
        {
            public int nNum;
            public IMVS_UNBIND_MODULE_PARAM_INFO[] astBindModuVarList;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMVS_BIND_GLOBALVAR_PARAM_INFO
        {
            public uint nModuleId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] strParamName;
            public IMVS_ENUM_MODULE_RESULT_TYPE eGlobalVarType;
            public IMVS_SUBSCRIBE_MODU_PARAM_INFO stBindValue;
        }

        public struct IMVS_BIND_GLOBALVAR_PARAM_INFO_LIST
        {
            public int nNum;
            public IMVS_BIND_GLOBALVAR_PARAM_INFO[] astBindGlobalVarList;
        }

        public struct IMVS_GET_BIND_GLOBALVAR_PARAM_INFO_LIST
        {
            public int nTotalNum;
            public int nNum;
            public IMVS_BIND_GLOBALVAR_PARAM_INFO[] astBindGlobalVarList;
        }

        // ---- run policy ----

        public struct IMVS_PROCEDURE_POLICY_INFO
        {
            public uint nProcessID;
            public int nThreadNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] chCpuCore;
        }

        public struct IMVS_CUSTOM_RUN_POLICY
        {
            public int nNum;
            public IMVS_PROCEDURE_POLICY_INFO[] stPolicyList;
        }

        public struct IMVS_PROCEDURE_RUN_POLICY
        {
            public int nCustomIndex;
            public IMVS_CUSTOM_RUN_POLICY stCustomRunPolicy;
        }
    }
}
