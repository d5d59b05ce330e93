/*
 * Sequential-layout structs for exchanging module, process and generic data records with native
 * code, plus a managed list type that groups parameters. Fixed-size text fields are held as byte
 * arrays and become strings on read by decoding them as UTF-8 and trimming trailing NUL
 * characters. A null array yields a null string.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace VM.Core
{
    //用于获取模块信息的数据结构体
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ModuInfo
    {
        public uint nModuleID;     //模块Module Index
  
        public uint nProcessID;    //进程ID

        /// <summary>
        /// ByValArray marshals the array inline as a fixed block of SizeConst elements, here 256
        /// bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        internal Byte[] pDisplayName;    //模块显示名

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        internal Byte[] pModuleName;    //模块类型名
	
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public uint[] nReserved;      //128保留字段

        public string strDisplayName
        {
            get
            {
                string str = null;
                if (pDisplayName != null)
                {
                    // Only trailing NULs are trimmed and the whole buffer is decoded, so non-NUL
                    // bytes after an inner NUL stay in the string.
                    str = Encoding.UTF8.GetString(pDisplayName).TrimEnd('\0');
                }
                return str;
            }
        }

        public string strModuleName
        {
            get
            {
                string str = null;
                if (pModuleName != null)
                {
                    str = Encoding.UTF8.GetString(pModuleName).TrimEnd('\0');
                }
                return str;
            }
        }
    };

    //基本数据信息在网络中的结构声明
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct BaseDataInfo
    {
        public  Byte[]      pData;                                               //数据源
        public uint          nLen;                                               //数据长度
        /// <summary>
        /// 260 bytes of text, exposed read-only through strReserved.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        private Byte[]      btReserved;                                           //保留字段1
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] nReserved;                                          //保留字段2

        public string strReserved
        {
            get
            {
                string str = null;
                if (btReserved != null)
                {
                    str = Encoding.UTF8.GetString(btReserved).TrimEnd('\0');
                }
                return str;
            }
        }
    };

    //进程信息在网络中的结构声明
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ProcessInfo
    {
        public uint       nProcessID;                 //进程ID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        internal Byte[]   pProcessName;              //进程名
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] nReserved;             // 保留字段

        public string strProcessName
        {
            get
            {
                string str = null;
                if (pProcessName != null)
                {
                    str = Encoding.UTF8.GetString(pProcessName).TrimEnd('\0');
                }
                return str;
            }
        }
    };

    /// <summary>
    /// Managed grouping of InOutParamInfo entries under one name and data type. The constructor
    /// makes all three fields non-null, with DATA_TYPE_INVALID marking a type not yet set.
    /// </summary>
    public class AllInOutParamList
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string strParamName;
        public DataType eDataType;
        public List<InOutParamInfo> listAllParam;
        public AllInOutParamList() 
        {
            listAllParam = new List<InOutParamInfo>();
            eDataType = DataType.DATA_TYPE_INVALID;
            strParamName = "";
        }
    };
}
