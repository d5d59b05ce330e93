/*
 * Declares the records and enums that describe images exchanged with the native image library.
 * MVIMAGE carries a native buffer pointer with its byte size, dimensions and pixel format code,
 * and the enums number the file types and pixel colour formats.
 */
using DaltaNor.Common;
using System;
using System.Runtime.InteropServices;

namespace DaltaNor.ImageProcess
{
    /// <summary>
    /// 图像数据结构(任意类型)
    /// </summary>
    public struct MVIMAGE
    {
        /// <summary>
        /// 图像数据（分配内存大小为uMemSize）
        /// </summary>
        public IntPtr pData;
        /// <summary>
        /// 图像数据大小（bytes为单位）
        /// </summary>
        public uint nSize;
        /// <summary>
        /// 图像宽度
        /// </summary>
        public uint nWidth;
        /// <summary>
        /// 图像高度
        /// </summary>
        public uint nHeight;
        /// <summary>
        /// 图像的颜色类型，详见图像结构体定义处"类型定义 Pixel Type Define:"描述
        /// </summary>
        public uint nPixelFormat;
        /// <summary>
        /// 预留
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] nReserved;
    }

    /// <summary>
    /// 图像数据结构
    /// </summary>
    public struct ST_IMAGE_BUFFER
    {
        /// <summary>
        /// Fields are marshaled in declaration order, so this order must match the native
        /// structure; nSize is a signed int here, unlike MVIMAGE.nSize.
        /// </summary>
        public IntPtr pImgData;                     //Buffer数据缓存
        public int nSize;                           //Buffer大小
    }

    /// <summary>
    /// 文件格式定义
    /// </summary>
    public enum ImgProcImageType
    {
        /// <summary>
        /// Undefined is 0, so a default-initialized value of this enum means no file type.
        /// </summary>
        Image_Undefined = 0,
        Image_Bmp = 1,
        Image_Jpeg = 2,
        Image_Png = 3,
        Image_Tif = 4
    }

    /// <summary>
    /// 图像颜色格式定义
    /// </summary>
    public enum ImgProcPixelType
    {
        /// <summary>
        /// Undefined is -1 so that 0 can be Mono8. Every later member takes the previous value plus
        /// one, so inserting or reordering a member shifts every number after it.
        /// </summary>
        PixelType_Undefined = -1,

        PixelType_Mono8 = 0,        //ImgProcPixelType_Gvsp_Mono8

        PixelType_Mono10,           //ImgProcPixelType_Gvsp_Mono10          
        PixelType_Mono12,           //ImgProcPixelType_Gvsp_Mono12       
        PixelType_Mono10_Packed,    //ImgProcPixelType_Gvsp_Mono10_Packed   
        PixelType_Mono12_Packed,    //ImgProcPixelType_Gvsp_Mono12_Packed   

        /// <summary>
        /// The Bayer members run from 5 (BayerGB8) to 24 (BayerGR12_Packed).
        /// </summary>
        PixelType_BayerGB8,         //ImgProcPixelType_Gvsp_BayerGB8       
        PixelType_BayerBG8,         //ImgProcPixelType_Gvsp_BayerBG8       
        PixelType_BayerRG8,         //ImgProcPixelType_Gvsp_BayerRG8       
        PixelType_BayerGR8,         //ImgProcPixelType_Gvsp_BayerGR8      

        PixelType_BayerGB10,        //ImgProcPixelType_Gvsp_BayerGB10       
        PixelType_BayerGB10_Packed, //ImgProcPixelType_Gvsp_BayerGB10_Packed
        PixelType_BayerBG10,        //ImgProcPixelType_Gvsp_BayerBG10       
        PixelType_BayerBG10_Packed, //ImgProcPixelType_Gvsp_BayerBG10_Packed
        PixelType_BayerRG10,        //ImgProcPixelType_Gvsp_BayerRG10       
        PixelType_BayerRG10_Packed, //ImgProcPixelType_Gvsp_BayerRG10_Packed
        PixelType_BayerGR10,        //ImgProcPixelType_Gvsp_BayerGR10      
        PixelType_BayerGR10_Packed, //ImgProcPixelType_Gvsp_BayerGR10_Packed

        PixelType_BayerGB12,        //ImgProcPixelType_Gvsp_BayerGB12     
        PixelType_BayerGB12_Packed, //ImgProcPixelType_Gvsp_BayerGB12_Packed
        PixelType_BayerBG12,        //ImgProcPixelType_Gvsp_BayerBG12    
        PixelType_BayerBG12_Packed, //ImgProcPixelType_Gvsp_BayerBG12_Packed
        PixelType_BayerRG12,        //ImgProcPixelType_Gvsp_BayerRG12    
        PixelType_BayerRG12_Packed, //ImgProcPixelType_Gvsp_BayerRG12_Packed
        PixelType_BayerGR12,        //ImgProcPixelType_Gvsp_BayerGR12     
        PixelType_BayerGR12_Packed, //ImgProcPixelType_Gvsp_BayerGR12_Packed

        /// <summary>
        /// The last four members are 25 to 28 in order, so RGB24_Packed is 27 and YV12 is 28.
        /// </summary>
        PixelType_YUV422_Packed,
        PixelType_YUV422_YUYV_Packed,
        PixelType_RGB24_Packed,
        PixelType_YV12,
    }
}
