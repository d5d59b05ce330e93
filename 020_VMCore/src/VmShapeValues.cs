/*
 * Immutable value objects behind the SDK's IVm* shape and result interfaces: each constructor
 * stores its arguments unchanged in get-only properties, and compound shapes such as lines,
 * circles, boxes and fixtures hold IVmPoint or other IVm* values rather than raw coordinates.
 * VmImageData is the one type with behaviour: FromRow picks the pixel bytes and the width, height
 * and format integers out of a mixed row of leaf values, copies the bytes to unmanaged memory and
 * frees that memory in its finalizer.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using VM.PlatformSDKCS;

namespace VM.Core
{
    // The shape values that VmModule.GetVmIO*Value builds from a composite output's leaves.

    internal class VmPoint : IVmPoint
    {
        public VmPoint(float x, float y) { X = x; Y = y; }
        public float X { get; }
        public float Y { get; }
    }

    internal class VmLine : IVmLine
    {
        public VmLine(IVmPoint start, IVmPoint end) { StartPoint = start; EndPoint = end; }
        public IVmPoint StartPoint { get; }
        public IVmPoint EndPoint { get; }
    }

    internal class VmCircle : IVmCircle
    {
        public VmCircle(IVmPoint center, float radius) { CenterPoint = center; Radius = radius; }
        public IVmPoint CenterPoint { get; }
        public float Radius { get; }
    }

    internal class VmROIBox : IVmROIBox
    {
        public VmROIBox(IVmPoint center, float width, float height, float angle) { CenterPoint = center; Width = width; Height = height; Angle = angle; }
        public IVmPoint CenterPoint { get; }
        public float Width { get; }
        public float Height { get; }
        public float Angle { get; }
    }

    internal class VmRect : IVmRect
    {
        public VmRect(IVmPoint center, float width, float height) { CenterPoint = center; Width = width; Height = height; }
        public IVmPoint CenterPoint { get; }
        public float Width { get; }
        public float Height { get; }
    }

    internal class VmFixturePointInfo : IVmFixturePointInfo
    {
        public VmFixturePointInfo(IVmPoint point, float angle, float scaleX, float scaleY) { Point = point; Angle = angle; ScaleX = scaleX; ScaleY = scaleY; }
        public IVmPoint Point { get; }
        public float Angle { get; }
        public float ScaleX { get; }
        public float ScaleY { get; }
    }

    internal class VmFixture : IVmFixture
    {
        public VmFixture(IVmFixturePointInfo fixture, IVmFixturePointInfo unFixture) { FixtureInfo = fixture; UnFixtureInfo = unFixture; }
        public IVmFixturePointInfo FixtureInfo { get; }
        public IVmFixturePointInfo UnFixtureInfo { get; }
    }

    internal class VmROIAnnulus : IVmROIAnnulus
    {
        public VmROIAnnulus(IVmPoint center, float innerRadius, float outerRadius, float startAngle, float angleExtend)
        {
            CenterPoint = center; InnerRadius = innerRadius; OuterRadius = outerRadius; StartAngle = startAngle; AngleExtend = angleExtend;
        }
        public IVmPoint CenterPoint { get; }
        public float InnerRadius { get; }
        public float OuterRadius { get; }
        public float StartAngle { get; }
        public float AngleExtend { get; }
    }

    internal class VmClassInfo : IVmClassInfo
    {
        public VmClassInfo(string className, int grayValue) { ClassName = className; GrayValue = grayValue; }
        public string ClassName { get; }
        public int GrayValue { get; }
    }

    internal class VmPosture : IVmPosture
    {
        public VmPosture(IVmPoint point, float r) { Point = point; R = r; }
        public IVmPoint Point { get; }
        public float R { get; }
    }

    internal class VmROIPolygon : IVmROIPolygon
    {
        public VmROIPolygon(IVmPoint[] points) { Points = points; }
        /// <summary>
        /// Derived from the array on each read, so the count can never disagree with Points.
        /// </summary>
        public int Num => Points.Length;
        public IVmPoint[] Points { get; }
    }

    internal class VmPixelImageData : IVmPixelImageData
    {
        public VmPixelImageData(IVmImageData imageData, IVmClassInfo[] classInfo) { ImageData = imageData; ClassInfo = classInfo; }
        public IVmImageData ImageData { get; }
        public IVmClassInfo[] ClassInfo { get; }
    }

    /// <summary>
    /// An image result: its bytes, copied to unmanaged memory that lives as long as this object,
    /// and width, height and pixel format in the order the image's int leaves come.
    /// </summary>
    internal class VmImageData : IVmImageData
    {
        /// <summary>
        /// Block from AllocHGlobal owned by this object; it is released only by the finalizer, so
        /// Data stays valid just while this instance is reachable.
        /// </summary>
        private IntPtr data;

        private VmImageData(byte[] bytes, int width, int height, ImageFormatEnum format)
        {
            DataLenth = bytes.Length;
            // At least one byte is allocated, so an empty byte array still yields an allocated
            // block; copying zero bytes then writes nothing and DataLenth stays 0.
            data = Marshal.AllocHGlobal(Math.Max(1, bytes.Length));
            Marshal.Copy(bytes, 0, data, bytes.Length);
            Width = width;
            Height = height;
            ImageFormat = format;
        }

        /// <summary>
        /// Runs when the garbage collector reclaims the object, so a caller passing Data to native
        /// code must keep a reference to this instance until that code is done with the pointer.
        /// </summary>
        ~VmImageData()
        {
            Marshal.FreeHGlobal(data);
        }

        internal static IVmImageData FromRow(object[] row)
        {
            // Only the first byte array in the row is the pixel data; later arrays are ignored.
            var bytes = row.OfType<byte[]>().FirstOrDefault();
            // Only leaves boxed as int count, in row order: first width, second height, third
            // pixel format; further ints and leaves of other types such as long or float are
            // skipped.
            var ints = row.Where(p => p is int).Cast<int>().ToArray();
            // Without pixel bytes or all three ints there is no image, and null is returned.
            if (bytes == null || ints.Length < 3) return null;
            // Either the packed-RGB pixel type or the RGB24 enum value counts as colour; any other
            // code becomes MONO8. For example a byte array, 640, 480 and the RGB24 code give a
            // 640x480 RGB24 image, while any other third int gives a 640x480 MONO8 one.
            bool rgb = ints[2] == (int)PixelFormatDefine.PixelType_Gvsp_RGB8_Packed || ints[2] == (int)ImageFormatEnum.IMAGE_PIXEL_FORMAT_RGB24;
            return new VmImageData(bytes, ints[0], ints[1], rgb ? ImageFormatEnum.IMAGE_PIXEL_FORMAT_RGB24 : ImageFormatEnum.IMAGE_PIXEL_FORMAT_MONO8);
        }

        public int Width { get; }
        public int Height { get; }
        public IntPtr Data => data;
        public int DataLenth { get; }
        public ImageFormatEnum ImageFormat { get; }
    }
}
