/*
 * Defines sequential-layout structs that carry single output, input, and timer settings across
 * P/Invoke calls, so field order here must match the native declarations exactly.
 */
using System;
using System.Runtime.InteropServices;

namespace Apps.XmlParser.ParamTab
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SVC2500_IO_PARAM_SINGLE_OUTPUT
    {
        public int nIndex;
        public int nSource;
        /// <summary>
        /// Marshalled as a one-byte boolean rather than the default four-byte BOOL, keeping the
        /// native layout compact.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool bInvert;
        [MarshalAs(UnmanagedType.I1)]
        public bool bStatus;
        /// <summary>
        /// Marshalled inline as a fixed four-character buffer, so the struct holds the characters
        /// rather than a pointer to a string.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public System.String chReserved;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct SVC2500_IO_PARAM_SINGLE_INPUT
    {
        public int nIndex;
        [MarshalAs(UnmanagedType.I1)]
        public bool bInvert;
        [MarshalAs(UnmanagedType.I1)]
        public bool bStatus;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public System.String chReserved;
    };

    /// <summary>
    /// Timer settings are all plain ints followed by the same fixed inline reserved buffer as the
    /// I/O structs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SVC2500_TIMER_PARAM_SINGLE
    {
        public int nIndex;
        public int nDuration;
        public int nDelay;
        public int nMode;
        public int nBurstCount;
        public int nTriggerSource;
        public int nTriggerActivation;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public System.String chReserved;
    }
}
