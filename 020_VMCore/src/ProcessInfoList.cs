/*
 * Fixed-layout block for native interop: a count, a 1000-slot inline ProcessInfo array and four
 * reserved uints, marshaled by value.
 */
using System;
using System.Runtime.InteropServices;

namespace VM.Core
{
    //流程信息列表
    [Serializable()]
    public struct ProcessInfoList
    {
        public uint nNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public ProcessInfo[] astProcessInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] nReserved;
    }
}
