/*
 * Declares value types and enums that mirror native structures for rectangles, sizes, memory
 * tables, multi-plane image descriptors and indexed configuration parameter lists. Field order and
 * the fixed array lengths set the marshaled layout, so they must not change unless the native side
 * changes with them.
 */
using System;
using System.Runtime.InteropServices;
using DaltaNor.Common;

namespace DaltaNor.MvbOCR
{
    /*! 
     * @brief 矩形向量结构体
     */
    public struct CYTAVIA_RECT_I
    {
        public int x;                       //!< 矩形左上角坐标x
        public int y;                       //!< 矩形左上角坐标y
        public int width;                   //!< 矩形宽度
        public int height;                  //!< 矩形高度
    };
    /*! 
    * @brief 矩形大小结构体
    */
    public struct CYTAVIA_SIZE_I
    {
        public int width;                   //!< 矩形宽度
        public int height;                  //!< 矩形高度
    };

    #region 内存管理宏定义
    /*! 
     * @brief 对齐方式
     */
    public enum CYTAVIA_MEM_ALIGNMENT
    {
        /// <summary>
        /// Each value is the alignment in bytes, so casting to int gives the boundary directly,
        /// from 4 up to 256.
        /// </summary>
        CYTAVIA_MEM_ALIGN_4BYTE = 4,
        CYTAVIA_MEM_ALIGN_8BYTE = 8,
        CYTAVIA_MEM_ALIGN_16BYTE = 16,
        CYTAVIA_MEM_ALIGN_32BYTE = 32,
        CYTAVIA_MEM_ALIGN_64BYTE = 64,
        CYTAVIA_MEM_ALIGN_128BYTE = 128,
        CYTAVIA_MEM_ALIGN_256BYTE = 256
    };

    #region old member struct
    /*! 
     * @brief 内存表
     */
    public struct CYTAVIA_MEM_TAB
    {
        /// <summary>
        /// The enum field marshals as a 4-byte integer and p is pointer-sized, so the record is 12
        /// bytes in a 32-bit process and 16 bytes in a 64-bit one.
        /// </summary>
        public uint size;                  // 默认对齐大小 16 Byte对齐
        public CYTAVIA_MEM_ALIGNMENT alignment;            //  对齐方式
        public IntPtr p;
    };
    #endregion
    #endregion

    #region 枚举类型
    /*! 
     * @brief 图像像素格式定义
     */
    public enum CYTAVIA_IMAGE_FORMAT
    {
        /// <summary>
        /// Values are grouped by hundreds: 1 to 3 for mono, the 100s for YUV, the 200s for RGB and
        /// the 300s for Bayer.
        /// </summary>
        CYTAVIA_IMG_MONO_08 = 1,        //!< mono 单通道灰度图
        CYTAVIA_IMG_MONO_12 = 2,
        CYTAVIA_IMG_MONO_16 = 3,      //!< mono 单通道灰度图，目前暂不支持

        CYTAVIA_IMG_YUV_I420 = 100,     //!< IYUV格式 YYYY UU VV  yuv三通道分开存储
        CYTAVIA_IMG_YUV_YV12 = 101,     //!< YV12    格式 YYYY VV UU  yuv三通道分开存储，目前暂不支持
        CYTAVIA_IMG_YUV_NV12 = 102,	    //!< NV12	 格式 YYYY UVUV   yvu双通道，一个亮度通道，一个双色度通道，目前暂不支持
        CYTAVIA_IMG_YUV_422 = 103,      //!< YUV422  
        CYTAVIA_IMG_YUV_UYVY = 104,     //!< UYVY  
        CYTAVIA_IMG_YUV_444 = 105,      //!< YUV444  目前暂不支持

        CYTAVIA_IMG_RGB_RGB24_P3 = 200, //!< RGB三通道，3个分量分平面存储  目前暂不支持
        CYTAVIA_IMG_RGB_RGB24_C3 = 201, //!< RGB三通道，按RGBRGB格式连续存储
        CYTAVIA_IMG_RGB_RGBA_P4 = 202,  //!< RGB四通道，4个分量分平面存储，目前暂不支持
        CYTAVIA_IMG_RGB_RGBA_C4 = 203,  //!< RGB四通道，按ARGBARGB格式连续存储
        CYTAVIA_IMG_RGB_RGBD_P4 = 204,  //!< RGB四通道，第四通道为深度信息，平面存储，目前暂不支持
        CYTAVIA_IMG_RGB_RGBD_C4 = 205,  //!< RGB四通道，第四通道为深度信息，连续存储，目前暂不支持

        CYTAVIA_IMG_BAYER_GRBG_10 = 300,    //!< 单通道bayer图像(此处以GR/BG为例,目前暂不支持)
        CYTAVIA_IMG_BAYER_RGGB_10 = 301,
        CYTAVIA_IMG_BAYER_BGGR_10 = 302,
        CYTAVIA_IMG_BAYER_GBRG_10 = 303,

        CYTAVIA_IMG_BAYER_GRBG_12 = 304,
        CYTAVIA_IMG_BAYER_RGGB_12 = 305,
        CYTAVIA_IMG_BAYER_BGGR_12 = 306,
        CYTAVIA_IMG_BAYER_GBRG_12 = 307,
    };

    /*! 
     * @brief 图像信息 
     * @date : 2016/11/8 9:34
     */
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct CYTAVIA_IMAGE
    {
        public CYTAVIA_IMAGE_FORMAT format;   //!< 见 CYTAVIA_IMAGE_FORMAT
        public int width;                 //!< 宽度
        public int height;                //!< 高度
        /// <summary>
        /// step and data always marshal as exactly four inline entries. When the struct is written
        /// to native memory, each array must be allocated with four elements, or marshaling throws.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Int32[] step;              //!< 数据跨度，若是传入的原图数据不是对齐的那么此变量的值可以大于宽度
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public IntPtr[] data;             //!< 数据
    };

    #region 设置配置参数
    /*! 
     * @brief 配置类型
     */
    public enum CYTAVIA_SET_CFG_TYPE
    {
        /// <summary>
        /// Values start at 1, so 0 matches no configuration type.
        /// </summary>
        CYTAVIA_SET_CFG_SINGLE_PARAM= 1,       //!< 单个参数配置
        CYTAVIA_SET_CFG_PARAM_LIST  = 2,       //!< 多参数配置
        CYTAVIA_SET_CFG_DEFAULT_PARAM = 3,     //!< 设置默认配置参数
        CYTAVIA_SET_CFG_RESTART_LIB = 4,       //!< 重启配置
        CYTAVIA_SET_CFG_CALLBACK = 5,          //!< 回调配置
        CYTAVIA_SET_CFG_CHECK_PARAM = 6,       //!< 检查参数 
    };

    /*! 
     * @brief 配置参数
     */
    public struct CYTAVIA_KEY_PARAM
    {
        public int index;                      //!< 参数序号
        public int value;                      //!< 参数值
    };

    /*! 
     * @brief 配置参数列表
     */
     [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct CYTAVIA_KEY_PARAM_LIST
    {
        public int param_num;                   //!< 参数个数
        /// <summary>
        /// param_num tells how many of the 256 inline entries are used. The list always marshals at
        /// full size: 4 + 256 × 8 = 2052 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public CYTAVIA_KEY_PARAM[] param;           //!< 参数列表
    }
    #endregion
    #endregion
}
