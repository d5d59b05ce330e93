/*
 * Declares two font library layouts and a character field type enum for passing recognition fonts
 * to native code. Both structures hold parallel arrays of 1000 slots indexed by font number, and
 * nFontCount tells how many slots are filled.
 */
using System;
using System.Runtime.InteropServices;
using DaltaNor.Common;

namespace DaltaNor.MvbOCR
{
    #region 字体库
    /*! 
     * @brief 数字识别输入字库结构
     * @date : 2017/2/10 10:18
     */
    public struct FONT_LIBRARY_OLD
    {
        /// <summary>
        /// Every array must hold exactly 1000 elements when the struct is marshaled, since each is
        /// inlined at that fixed length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public uint[] nFontImgHeight;             //!< 字体高度
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public uint[] nFontImgWidth;              //!< 字体宽度
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public uint[] pGrayFontImgBuf;              //!< 灰度字体数据指针,长度为单字体宽X高
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public uint[] nGrayFontImgBufLen;              //!< 灰度字体长度
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public uint[] pBitFontImgBuf;            //!< 二值化字体数据，长度为单字体宽X高/8
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public uint[] nBitFontImgBufLen;              //!< 二值化字体长度
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public byte[] chFontLabel; //!< 字体对应的标签，如果标签是1，那么chFontLabel[0]='1'
        /// <summary>
        /// C# long is 8 bytes, so each nFontType slot here marshals as a 64-bit value, while the
        /// newer layout uses the 4-byte enum.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public long[] nFontType;                  //!< 字体类型，0数字字体，1负数字体
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public uint[] nFontTranNum;               //!< 字体及翻转字体个数
        public uint nFontCount;                      //!< 字体库字体总数
    };

    /*! 
     * @brief 字体类型
     */
    public enum MVBOCR_CHARACTER_FIELD_TYPE
    {
        MVBOCR_CHARACTER_FIELD_TYPE_NUM = 0,          //0数字字段
        MVBOCR_CHARACTER_FIELD_TYPE_NEG_NUM,       //1负数字字段
        MVBOCR_CHARACTER_FIELD_TYPE_COMMA,         //2逗号字段
        MVBOCR_CHARACTER_FIELD_TYPE_RADIX_POINT,    //3小数点字段
        MVBOCR_CHARACTER_FIELD_TYPE_TEXT,          //4文本字段
        /// <summary>
        /// Has no explicit value, so it follows TEXT as 5.
        /// </summary>
        MVBOCR_CHARACTER_FIELD_TYPE_OTHER,          //其他文本
    };

    /*! 
     * @brief 字体库结构
     * @date : 2017/6/9 10:10:10
     */
    public struct FONT_LIBRARY
    {
        /// <summary>
        /// An inline fixed-length string of 50 characters, including the terminating null,
        /// marshaled with the struct's default ANSI character set.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string version;              //!<（out）字库版本
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public uint[] nFontImgHeight;        //!<（in）字体高度
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public uint[] nFontImgWidth;         //!<（in）字体宽度
        /// <summary>
        /// In this layout the font buffers are pointers, so each used slot must point to native
        /// memory that holds the glyph bytes, with the matching length array giving their count.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public IntPtr[] pGrayFontImgBuf;      //!<（in）灰度字体数据指针,长度为单字体宽X高
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public uint[] nGrayFontImgBufLen;    //!<（in）灰度字体长度
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public IntPtr[] pBitFontImgBuf;       //!<（in）二值化字体数据，长度为单字体宽X高/8
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public uint[] nBitFontImgBufLen;     //!<（in）二值化字体长度
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public Byte[] chFontLabel;           //!<（in）字体对应的标签，如果标签是1，那么chFontLabel[0]='1'
        /// <summary>
        /// Each enum slot marshals as a 4-byte integer holding a MVBOCR_CHARACTER_FIELD_TYPE value.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public MVBOCR_CHARACTER_FIELD_TYPE[] nFontType;            //!<（in）字体类型，@ref MVBOCR_CHARACTER_FIELD_TYPE
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public uint[] nFontTranNum;          //!<（in）字体及翻转字体个数
        public uint nFontCount;              //!<（in）输入字体个数
        /// <summary>
        /// 4000 reserved 32-bit slots, 16000 bytes, kept at the end of the layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4000)]
        /// 预留
        public uint[] nReserved;          //!<（in）保留参数	 
    };
    #endregion
}
