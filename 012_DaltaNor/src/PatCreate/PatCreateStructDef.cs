/*
 * Declares the blittable and fixed-size structs passed to native code when building a cross-mark
 * template and a general pattern template from an image. Native memory follows declaration order,
 * so fields must not be reordered, and every ByValArray must be allocated with exactly its
 * SizeConst length before marshalling. The edge point list is embedded inline in both the mark
 * input and the pattern output, which makes those structs large to marshal.
 */
using System;
using System.Runtime.InteropServices;

namespace DaltaNor.PatCreate
{
    // 创建浮点型矩形结构体
    public struct FILTER_BOX_F
    {
        public float center_x;            //中心点坐标X
        public float center_y;            //中心点坐标Y
        public float width;               //矩形宽
        public float height;              //矩形高
        public float angle;               //矩形框和X正方向的夹角，顺时针为正,-PI — PI
    };

    /// <summary>
    /// Marshals as 12 bytes: two 4-byte floats followed by two 2-byte shorts, with no padding under
    /// the default sequential layout.
    /// </summary>
    public struct FILTER_EDGEPOINT_INFO
    {
        public float fPointX;
        public float fPointY;
        public short nWeight;
        /// <summary>
        /// The stated 0–32767 range is the full non-negative range of a short, so no wider type is
        /// needed.
        /// </summary>
        public short nScore;            // 边缘点强度信息 (0 – 32767)
    };

    /// <summary>
    /// 边缘点列表类型
    /// </summary>
    public struct FILTER_EDGEPOINT_LIST
    {
        /// <summary>
        /// Tells how many leading entries of the fixed array below are meaningful; the array itself
        /// always marshals at full length.
        /// </summary>
        public int nPointNum;                        ///< 边缘点列表中边缘点的个数
        /// <summary>
        /// 100000 entries of 12 bytes each take 1,200,000 bytes inline, so the whole list is 4 +
        /// 1,200,000 + 16 = 1,200,020 bytes per copy.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100000)]
        public FILTER_EDGEPOINT_INFO[] stEdgePointList; ///< 边缘点列表
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] nReserved;                ///< 保留参数，以备以后扩展
    };

    /// <summary>
    /// ROI尺寸定义（整型）
    /// </summary>
    public struct FILTER_SIZE_I    //ROI尺寸定义（整型）
    {
        public int width;          //region width
        public int height;         //region height
    };

    /// <summary>
    /// 对位点的结构体
    /// </summary>
    [Serializable]
    public struct FILTER_POINT_I
    {
        /// <summary>
        /// Unsigned coordinates cannot hold points left of or above the origin.
        /// </summary>
        public uint x;          //X坐标
        public uint y;            //Y坐标
    }

    /// <summary>
    /// 点的结构体
    /// </summary>
    [Serializable]
    public struct FILTER_POINT_F
    {
        public float x;             // X坐标
        public float y;             // Y坐标
    }

    /// <summary>
    /// 直线的结构体
    /// </summary>
    [Serializable]
    public struct FILTER_LINE_I
    {
        public FILTER_POINT_I point_start; //直线起始点坐标
        public FILTER_POINT_I point_end;   //直线终止点坐标
        public float angle;                //直线角度
    }

    /// <summary>
    /// 创建mark模板输入信息
    /// </summary>
    public struct CREATE_MARK_PAT_INPUT_INFO
    {
        public uint nImageWidth;                      /// 图像宽度
        public uint nImageHeight;                     /// 图像高度
        public uint nParamRotateAngle;                /// 十字架旋转的角度
        /// <summary>
        /// Float, unlike the other nParam fields, so fractional step values survive marshalling
        /// despite the n prefix.
        /// </summary>
        public float nParamRotateStep;                /// 十字架旋转的步长
        public uint nParamProjectOffset;              /// 选点离轴的距离，2倍照片宽度
        public uint nParamMarkType;                   /// mark类型
        public FILTER_SIZE_I roi_size;                /// 感兴趣区域的宽度，高度；
        /// <summary>
        /// Holds four boxes; the array must have exactly four elements when the struct is passed to
        /// native code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public FILTER_BOX_F[] box;                    /// 感兴趣区域的坐标信息
        /// <summary>
        /// Embedded by value, so this input struct carries the full 1,200,020-byte edge list even
        /// when nPointNum is small.
        /// </summary>
        public FILTER_EDGEPOINT_LIST stEdgePointList; /// 边缘点列表
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] nReserved;                      /// 预留
    };

    /// <summary>
    /// 建立模板输出信息
    /// 结构体
    /// </summary>
    public struct CREATE_MARK_PAT_OUTPUT_INFO
    {
        public System.IntPtr pModelData;                 /// 模板数据数据
        /// <summary>
        /// Kept beside the pointer so the buffer length travels with pModelData.
        /// </summary>
        public uint nDataSize;                        /// 缓存大小
        public FILTER_POINT_F center_point;           /// 中心点坐标，mark的中心坐标，框中心相交的点坐标
        /// <summary>
        /// Four lines, matching the four input boxes in length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public FILTER_LINE_I[] out_put_line;          /// 输出结果测试用的
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] nReserved;                      /// 预留，备用
    };

    /// <summary>
    /// 创建模板参数类型
    /// </summary>
    public struct CREATE_PAT_INPUT_INFO
    {
        /// <summary>
        /// Raw pointers; the image and mask buffers must stay valid and pinned for the duration of
        /// the native call that reads them.
        /// </summary>
        public System.IntPtr pImageData;              /// 图像数据
        public System.IntPtr pMaskData;               /// 图像掩模数据
        public uint nWidth;                           /// 图像宽度
        public uint nHeight;                          /// 图像高度
        public float fFixPointX;                      /// 定位点横坐标
        public float fFixPointY;                      /// 定位点纵坐标
        /// <summary>
        /// The comments on the following fields give their defaults; nParamGranularity applies only
        /// when this is set to 1.
        /// </summary>
        public uint nParamGranularityMode;            /// 建模粒度模式。0－快速模式，1－高质量模式（默认为0）
        public float fParamCoarseGranularity;         /// 建模粗粒度（默认为8.0）
        public uint nParamFineGranularity;            /// 建模细粒度（默认为1）
        public uint nParamGranularity;                /// 建模粒度，仅高质量模式有效（默认为2）
        public uint nParamHighThreshold;              /// 建模高阈值（默认为30）
        public uint nParamLowThreshold;               /// 建模低阈值（默认为15）
        public uint nParamAngleStep;                  /// 建模角度步长（默认为360）
        public uint nParamNumLevel;                   /// 建模金字塔层数（默认为0）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] nReserved;                      /// 预留
    };

    /// <summary>
    /// 建模输出信息
    /// </summary>
    public struct CREATE_PAT_OUTPUT_INFO
    {
        public System.IntPtr pModelData;                 /// 模板数据
        public uint nDataSize;                        /// 缓存大小
        /// <summary>
        /// Differs from nDataSize: one is the buffer capacity, the other the valid model bytes
        /// within it.
        /// </summary>
        public uint nModelSize;                       /// 模板有效数据大小
        /// <summary>
        /// Again a full inline 1,200,020-byte list, so returning this struct copies the whole
        /// array.
        /// </summary>
        public FILTER_EDGEPOINT_LIST stEdgePointList; /// 边缘点列表
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] nReserved;                      /// 预留
    };
}
