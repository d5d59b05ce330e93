/*
 * Tests ExternalCallHelper's conversions between structs, byte arrays and unmanaged pointers, as
 * well as its reflection deep copy. Each test builds values with Make, converts them through one
 * or more helper calls, and compares the result field by field with AssertSame. Pointers taken
 * from the helper are freed by the test itself, through the helper or through Marshal.
 */
using System;
using System.Runtime.InteropServices;
using DaltaNor.Common;
using Xunit;

namespace Tests.Imaging
{
    public class ExternalCallHelperTests
    {
        /// <summary>
        /// Sequential layout with a fixed four-byte Tag gives a marshalled size of 12 bytes (4 for
        /// Id, 4 for Value, 4 for Tag), and the offsets in the tests rely on that size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Sample
        {
            public int Id;
            public float Value;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Tag;
        }

        private static Sample Make(int id)
        {
            // Make(7), for example, gives Id 7, Value 1.75 and Tag {7, 2, 3, 4}, so every field
            // differs between ids.
            return new Sample { Id = id, Value = id / 4f, Tag = new byte[] { (byte)id, 2, 3, 4 } };
        }

        private static void AssertSame(Sample expected, Sample actual)
        {
            Assert.Equal(expected.Id, actual.Id);
            Assert.Equal(expected.Value, actual.Value);
            Assert.Equal(expected.Tag, actual.Tag);
        }

        [Fact]
        public void StructBytesRoundTrip()
        {
            byte[] bytes = ExternalCallHelper.StructToBytes(Make(7));

            // Id comes first in the layout, so bytes 0 to 3 hold 7 as a little-endian Int32.
            Assert.Equal(12, bytes.Length);
            Assert.Equal(7, BitConverter.ToInt32(bytes, 0));
            AssertSame(Make(7), ExternalCallHelper.BytesToStruct<Sample>(bytes, 0, bytes.Length));
        }

        [Fact]
        public void StructArrayRoundTripReadsWholeStructsAndOffsets()
        {
            byte[] bytes = ExternalCallHelper.StructsToBytes(new[] { Make(1), Make(2), Make(3) });
            // The five tail bytes are fewer than one 12-byte struct, and the count of 3 expects
            // them to be skipped rather than read as a fourth struct.
            byte[] withTail = new byte[bytes.Length + 5];
            bytes.CopyTo(withTail, 0);

            var list = ExternalCallHelper.BytesToStructs<Sample>(withTail);

            Assert.Equal(3, list.Count);
            AssertSame(Make(3), list[2]);
            // An offset of 12 and a length of 12 select the second struct, which was built by
            // Make(2).
            AssertSame(Make(2), ExternalCallHelper.BytesToStruct<Sample>(bytes, 12, 12));
        }

        [Fact]
        public void PointerRoundTrips()
        {
            byte[] bytes = { 1, 0, 0, 0, 2, 0, 0, 0, 255 };
            IntPtr ptr = ExternalCallHelper.Bytes2IntPtr(bytes);
            try
            {
                Assert.Equal(bytes, ExternalCallHelper.IntPtr2Bytes(ptr, bytes.Length));
                // The nine bytes start with the Int32 values 1 and 2, so reading two ints ignores
                // the trailing 255.
                Assert.Equal(new[] { 1, 2 }, ExternalCallHelper.IntPtr2Ts<int>(ptr, 2));
            }
            finally
            {
                ExternalCallHelper.FreeBytesIntPtr(ptr);
            }

            IntPtr pinned = ExternalCallHelper.Bytes2IntPtr(bytes, out GCHandle handle);
            Assert.Equal(bytes, ExternalCallHelper.IntPtr2Bytes(pinned, bytes.Length));
            ExternalCallHelper.FreeGCHandle(handle);
            // The second free of the same handle is expected not to throw.
            ExternalCallHelper.FreeGCHandle(handle);

            IntPtr structPtr = ExternalCallHelper.StructureToPtr(Make(5));
            Sample fromPtr = default(Sample);
            ExternalCallHelper.PtrToStructureWithoutFree(structPtr, ref fromPtr);
            Assert.Equal(new[] { 5 }, Array.ConvertAll(ExternalCallHelper.IntPtr2Structures<Sample>(structPtr, 1), s => s.Id));
            Marshal.FreeCoTaskMem(structPtr);
            AssertSame(Make(5), fromPtr);

            IntPtr copy = ExternalCallHelper.ArrayToIntptr(ExternalCallHelper.StructsToBytes(new[] { Make(8), Make(9) }));
            AssertSame(Make(9), ExternalCallHelper.PtrToStructurs<Sample>(copy, 2)[1]);
            Sample freed = default(Sample);
            ExternalCallHelper.PtrToStructure(copy, ref freed);
            AssertSame(Make(8), freed);
        }

        private class Holder
        {
            public int[] Values = { 1, 2 };
            public System.Collections.Generic.List<string> Names = new System.Collections.Generic.List<string> { "a" };
            public Holder Self;
        }

        [Fact]
        public void DeepCopyCopiesArraysListsAndBackReferences()
        {
            var original = new Holder();
            // The cycle checks that the deep copy maps a repeated reference back to the copy
            // instead of recursing forever.
            original.Self = original;
            Holder copy = ExternalCallHelper.DeepCopyByReflection(original);
            original.Values[0] = 9;
            original.Names.Add("b");

            Assert.Equal(new[] { 1, 2 }, copy.Values);
            Assert.Equal(new[] { "a" }, copy.Names);
            Assert.Same(copy, copy.Self);
        }

        [Fact]
        public void EmptyAndUnsupportedInputs()
        {
            Assert.Equal(IntPtr.Zero, ExternalCallHelper.ArrayToIntptr(null));
            Assert.Null(ExternalCallHelper.IntPtr2Bytes(IntPtr.Zero, 4));
            Assert.Null(ExternalCallHelper.IntPtr2Ts<int>(IntPtr.Zero, 4));
            // An empty range is expected to give a default struct, whose Id is 0.
            Assert.Equal(0, ExternalCallHelper.BytesToStruct<Sample>(new byte[0], 0, 0).Id);
            Assert.Null(ExternalCallHelper.BytesToStructs<Sample>(null));

            IntPtr ptr = ExternalCallHelper.Bytes2IntPtr(new byte[8]);
            try
            {
                // The test expects null for double, even though the eight bytes would hold one
                // value.
                Assert.Null(ExternalCallHelper.IntPtr2Ts<double>(ptr, 1));
            }
            finally
            {
                ExternalCallHelper.FreeBytesIntPtr(ptr);
            }
        }
    }
}
