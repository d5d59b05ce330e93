/*
 * ModuleInfoList pairs a count with a fixed 1024-slot ModuInfo array for marshaling.
 * LinkModuleInfo holds two IDs and a managed list of SDK module records, so it cannot be blitted.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VM.PlatformSDKCS;

namespace VM.Core
{
    //模块信息列表
    [Serializable()]
    public struct ModuleInfoList
    {
        public uint nNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public ModuInfo[] astModuleInfo;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] nReserved;
    }

    public struct LinkModuleInfo
    {
        public uint RootID;
        public uint ID;
        public List<ImvsSdkDefine.IMVS_MODULE_INFO> astStackModuleInfo;
    }
}
