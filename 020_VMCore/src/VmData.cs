/*
 * Structs and read-only interfaces for data passed between managed callers and native code. The
 * attributed structs hold IO descriptors and group module lists whose strings and arrays are laid
 * out inline at fixed sizes. The result structs pair a status and a count with a plain managed
 * array. The shape interfaces (lines, circles, ROIs, fixtures, contours) all build on IVmPoint and
 * expose getters only.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel.DataAnnotations;
using VM.PlatformSDKCS;

namespace VM.Core
{
    //输入与输出数据类型
    [Serializable()]
    public struct DynamicIOInfoItem
    {
        public ObjectIODataType nIOType;         //IO类型
        /// <summary>
        /// ByValTStr embeds the name as a fixed 128-slot buffer; longer strings are truncated on
        /// marshaling, and one slot goes to the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string strIOName;        //IO名称
    }

    /// <summary>
    /// One module entry in a group; the native layout follows field order, including the trailing
    /// reserved block.
    /// </summary>
    [Serializable()]
    public struct GroupModuInfo
    {
        public uint nModuleID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string strDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string strModuleName;
        /// <summary>
        /// When this struct is marshaled to native memory, the array's length has to match
        /// SizeConst (128).
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public uint[] nReserved;
    }

    [Serializable()]
    public struct GroupModuInfoList
    {
        /// <summary>
        /// Count kept beside a fixed 1024-slot array; the marshaled array length stays 1024
        /// whatever this value is, so readers cannot use the array length as the count.
        /// </summary>
        public uint nNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public GroupModuInfo[] astModuleInfo;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] nReserved;
    }

    /// <summary>
    /// Status and count sit beside an unattributed managed array; nothing here ties
    /// pIntValue.Length to nValueNum, so code that fills or reads the struct must keep them in
    /// step.
    /// </summary>
    [Serializable()]
    public struct IntResultInfo
    {
        public int nValueStatus;
        public int nValueNum;
        public int[] pIntValue;
    }

    [Serializable()]
    public struct FloatResultInfo
    {
        public int nValueStatus;
        public int nValueNum;
        public float[] pFloatValue;
    }

    [Serializable()]
    public struct StringValueInfo
    {
        /// <summary>
        /// Each value is an inline 4096-slot string, so an array of these grows by that much per
        /// element when marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4096)]
        public string strValue;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] nReserved;
    }

    [Serializable()]
    public struct StringResultInfo
    {
        public int nValueStatus;
        public int nValueNum;
        public StringValueInfo[] astStringValue;
    }

    /// <summary>
    /// Same status-and-count pattern, with image entries carried as BaseDataInfo.
    /// </summary>
    [Serializable()]
    public struct ImageResultInfo
    {
        public int nValueStatus;
        public int nValueNum;
        public BaseDataInfo[] pstImageValue;
    }

    [Serializable()]
    public struct PointsetResultInfo
    {
        public int nValueStatus;
        public int nValueNum;
        public BaseDataInfo[] pstChunkValue;
    }

    /// <summary>
    /// Base coordinate type reused by every point-bearing shape interface below.
    /// </summary>
    public interface IVmPoint
    {
        float X
        { get; }

        float Y
        { get; }
    }

    public interface IVmCircle
    {
        IVmPoint CenterPoint
        { get; }

        float Radius
        { get; }
    }

    public interface IVmClassInfo
    {
        string ClassName
        { get; }

        int GrayValue
        { get; }
    }

    public interface IVmContourPoints
    {
        IVmLevelPoint[] LevelPoint
        { get; }

        int Num
        { get; }
    }

    public interface IVmFixture
    {
        IVmFixturePointInfo FixtureInfo
        { get; }

        IVmFixturePointInfo UnFixtureInfo
        { get; }
    }
    public interface IVmFixturePointInfo
    {
        IVmPoint Point
        { get; }

        float Angle
        { get; }

        float ScaleX
        { get; }

        float ScaleY
        { get; }
    }

    /// <summary>
    /// Data is a raw IntPtr, so the interface says nothing of ownership or lifetime; Width, Height,
    /// ImageFormat and DataLenth are needed together to read it.
    /// </summary>
    public interface IVmImageData
    {
        int Width
        { get; }

        int Height
        { get; }

        System.IntPtr Data
        { get; }

        int DataLenth
        { get; }

        ImageFormatEnum ImageFormat
        { get; }
    }

    public interface IVmLevelPoint
    {
        IVmPoint Point
        { get; }

        VmLevelEnum VmLevelEnum
        { get; }
    }

    public interface IVmLine
    {
        IVmPoint StartPoint
        { get; }

        IVmPoint EndPoint
        { get; }
    }

    public interface IVmPixelImageData
    {
        IVmImageData ImageData
        { get; }

        IVmClassInfo[] ClassInfo
        { get; }
    }

    public interface IVmPosture
    {
        IVmPoint Point
        { get; }

        float R
        { get; }
    }

    public interface IVmROIAnnulus
    {
        IVmPoint CenterPoint
        { get; }

        float InnerRadius
        { get; }

        float OuterRadius
        { get; }

        float StartAngle
        { get; }

        float AngleExtend
        { get; }
    }

    public interface IVmROIBox
    {
        IVmPoint CenterPoint
        { get; }

        float Width
        { get; }

        float Height
        { get; }

        float Angle
        { get; }
    }

    public interface IVmROIPolygon
    {
        int Num
        { get; }

        IVmPoint[] Points
        { get; }
    }

    public interface IVmRect
    {
        IVmPoint CenterPoint
        { get; }

        float Width
        { get; }

        float Height
        { get; }
    }

    /// <summary>
    /// Codes are explicit (0, 1, 2), so reordering members keeps the numeric values.
    /// </summary>
    public enum ImageFormatEnum
    {
        IMAGE_PIXEL_FORMAT_NULL = 0,           // 空
        IMAGE_PIXEL_FORMAT_MONO8 = 1,          // 单通道，灰色图
        IMAGE_PIXEL_FORMAT_RGB24 = 2           // 三通道，彩色图
    }

    /// <summary>
    /// Pairs a fixed 128-slot name with a DataType code; unlike its neighbours, it carries no
    /// Serializable attribute.
    /// </summary>
    public struct InOutParamInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string strParamName;             //参数名称
        public DataType eDataType;               //参数类型
    }

    /// <summary>
    /// Implicit values: BED 0, BELOWNORMAL 1, NORMAL 2.
    /// </summary>
    public enum VmLevelEnum
    {
        BED,
        BELOWNORMAL,
        NORMAL
    }
}
