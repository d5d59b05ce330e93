/*
 * Declares kernel32 calls for named file mappings, plus a pointer-size check. A caller opens a
 * mapping by name, maps a view, reads through the returned address, then unmaps the view and
 * closes the handle. A zero IntPtr from the open or map call means failure, and the error code is
 * kept because SetLastError is true.
 */
using System;
using System.Runtime.InteropServices;

namespace VM.Utility
{
    /// <summary>
    /// Win32 named shared memory (kernel32 file mapping). The long overloads serve the 64-bit
    /// branch of the callers; access rights are FILE_MAP_* values (4 = read).
    /// </summary>
    public static class MemoryHelper
    {
        public enum FileAccessRight : uint
        {
            /// <summary>
            /// 6 is FILE_MAP_WRITE (2) combined with FILE_MAP_READ (4).
            /// </summary>
            ReadAndWrite = 6
        }

        public static bool Is64
        {
            // IntPtr is 8 bytes only in a 64-bit process.
            get { return IntPtr.Size == 8; }
        }

        [DllImport("kernel32.dll", EntryPoint = "OpenFileMappingW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr OpenFileMapping(uint dwDesiredAccess, bool bInheritHandle, string lpName);

        [DllImport("kernel32.dll", EntryPoint = "OpenFileMappingW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr OpenFileMapping(long dwDesiredAccess, bool bInheritHandle, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, uint dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, IntPtr dwNumberOfBytesToMap);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, long dwDesiredAccess, long dwFileOffsetHigh, long dwFileOffsetLow, IntPtr dwNumberOfBytesToMap);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);
    }
}
