/*
 * Enumerations and one fixed-layout struct used across the core: relation kinds between modules,
 * composite and leaf IO kinds, data type codes and native IO codes. DataType assigns its codes in
 * sequence and then adds alias names that reuse those same values, so an alias and its original
 * compare equal. ProcedureRunPolicy sizes its arrays inline for marshaling.
 */
using System.Runtime.InteropServices;
using System.ComponentModel.DataAnnotations;
using VM.PlatformSDKCS;

namespace VM.Core
{
    //枚举类型
    public enum RelationType
    {
        Contain,//包含
        Connect,//连接
        SubScribe,//订阅
    }

    //复合类型 - 组合IO
    public enum CombinationIOTypeEnum
    {
        IMAGE,
        PIXELIMAGE,
        /// <summary>
        /// Display names differ from member names here: ROIBOX shows as "BOX", and ROIANNULUS shows
        /// as "ANNULUS", the same text as the ANNULUS member name, so a lookup by display text
        /// cannot tell those two apart.
        /// </summary>
        [Display(Name = "BOX")]
        ROIBOX,
        POINT,
        LINE,
        CIRCLE,
        FIXTURE,
        ANNULUS,
        [Display(Name = "ANNULUS")]
        ROIANNULUS,
        CONTOURPOINTS,
        [Display(Name = "RECT")]
        Rect,
        CLASSINFO,
        [Display(Name = "POLYGON")]
        ROIPOLYGON,
        POSTURE,
        ELLIPSE,
    }

    public enum DataType
    {
        /// <summary>
        /// Codes count up from 0: DATA_TYPE_INVALID is 0, DATA_TYPE_INT 1, through
        /// DATA_TYPE_POLYGON 20; inserting a member shifts every later code, and each alias shifts
        /// with the member it names.
        /// </summary>
        DATA_TYPE_INVALID,
        DATA_TYPE_INT,
        DATA_TYPE_FLOAT,
        DATA_TYPE_STRING,
        DATA_TYPE_BYTE,
        DATA_TYPE_POINTSET,
        DATA_TYPE_IMAGEDATA,
        DATA_TYPE_IMAGE,
        DATA_TYPE_PIXELIMAGE,
        DATA_TYPE_ROIBOX,
        DATA_TYPE_POINT,
        DATA_TYPE_LINE,
        DATA_TYPE_CIRCLE,
        DATA_TYPE_FIXTURE,
        DATA_TYPE_ANNULUS,
        DATA_TYPE_ROIANNULUS,
        DATA_TYPE_CONTOURPOINTS,
        DATA_TYPE_RECT,
        DATA_TYPE_CLASSINFO,
        DATA_TYPE_DEBUG,
        DATA_TYPE_POLYGON,
        // The names the group tool (IMVSGroupCs) lists its parameters with.
        INT = DATA_TYPE_INT, FLOAT = DATA_TYPE_FLOAT, STRING = DATA_TYPE_STRING, BYTE = DATA_TYPE_BYTE,
        /// <summary>
        /// Some aliases do not match the name they map to: IMAGEINFO is DATA_TYPE_IMAGEDATA (6),
        /// IMAGE is DATA_TYPE_IMAGE (7) and POINT2D is DATA_TYPE_POINT (10). When several names
        /// share a value, Enum.ToString does not guarantee which one it returns.
        /// </summary>
        POINTSET = DATA_TYPE_POINTSET, IMAGE = DATA_TYPE_IMAGE, IMAGEINFO = DATA_TYPE_IMAGEDATA, PIXELIMAGE = DATA_TYPE_PIXELIMAGE,
        ROIBOX = DATA_TYPE_ROIBOX, POINT2D = DATA_TYPE_POINT, LINE = DATA_TYPE_LINE, CIRCLE = DATA_TYPE_CIRCLE,
        FIXTURE = DATA_TYPE_FIXTURE, ANNULUS = DATA_TYPE_ANNULUS, ROIANNULUS = DATA_TYPE_ROIANNULUS, CONTOURPOINTS = DATA_TYPE_CONTOURPOINTS,
        RECT = DATA_TYPE_RECT, CLASSINFO = DATA_TYPE_CLASSINFO, DEBUGDATA = DATA_TYPE_DEBUG, ROIPOLYGON = DATA_TYPE_POLYGON,
    }

    //叶子类型 - 简单IO
    public enum LeafIOTypeEnum
    {
        /// <summary>
        /// Values start at 0, so INT here is 0 while DataType.INT is 1; an integer cast between the
        /// two enums does not line up.
        /// </summary>
        INT,
        FLOAT,
        STRING,
        BYTE,
        pointset,
        image,
    }

    //IO数据类型
    public enum ObjectIODataType
    {
        /// <summary>
        /// Explicit codes 0 to 5, kept stable against reordering.
        /// </summary>
        OBJECT_IO_DATA_TYPE_INVALID = 0,	//无效
        OBJECT_IO_DATA_TYPE_INT = 1,		//整数
        OBJECT_IO_DATA_TYPE_FLOAT = 2,		//浮点数
        OBJECT_IO_DATA_TYPE_STRING = 3,		//字符串
        OBJECT_IO_DATA_TYPE_IMAGE = 4,		//图片容器
        OBJECT_IO_DATA_TYPE_CHUNK = 5		//点集容器
    }

    //程序运行策略
    public struct ProcedureRunPolicy
    {
        public int nThreadNum;												//线程个数
        /// <summary>
        /// Inline 64-byte array; once marshaled, the length is fixed regardless of nThreadNum.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] chCpuCore;	//绑定的CPU核 
        /// <summary>
        /// ArraySubType U4 marshals each element as a 4-byte unsigned value.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.U4)]
        public uint[] nReserved; //用作字节对齐的保留字段
    }
}
