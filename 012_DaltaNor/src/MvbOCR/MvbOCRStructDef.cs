using System.Runtime.InteropServices;

namespace DaltaNor.MvbOCR.StructDef
{
    ///<summary>
    /// 状态码定义
    /// </summary>
    public enum CYTAVIA_STATUS_CODE
    {
        //错误码
        CYTAVIA_STS_ERR_CPUID = -29,
        /// <summary>
        /// Values are fixed by the native library and returned as plain ints; renumbering any
        /// member breaks the mapping of native results to this enum.
        /// </summary>
        CYTAVIA_STS_ERR_STEP = -28,
        CYTAVIA_STS_ERR_DATA_SIZE = -27,
        CYTAVIA_STS_ERR_BAD_ARG = -26,
        CYTAVIA_STS_ERR_EXPIRE = -25,
        CYTAVIA_STS_ERR_ENCRYPT = -24,
        CYTAVIA_STS_ERR_CALL_BACK = -23,
        CYTAVIA_STS_ERR_OVER_MAX_MEM = -22,
        CYTAVIA_STS_ERR_NULL_PTR = -21, //空指针，无效指针
        CYTAVIA_STS_ERR_PARAM_NUM = -20,
        CYTAVIA_STS_ERR_PARAM_VALUE = -19,
        CYTAVIA_STS_ERR_PARAM_INDEX = -18,
        CYTAVIA_STS_ERR_FUNC_SIZE = -17,
        CYTAVIA_STS_ERR_FUNC_TYPE = -16,
        CYTAVIA_STS_ERR_PRC_SIZE = -15,
        CYTAVIA_STS_ERR_PRC_TYPE = -14,//PRC指针类型错误
        CYTAVIA_STS_ERR_CFG_SIZE = -13,
        CYTAVIA_STS_ERR_CFG_TYPE = -12,//CFG指针类型错误
        CYTAVIA_STS_ERR_IMG_DATA_NULL = -11,//图像指针类型错误
        CYTAVIA_STS_ERR_IMG_STEP = -10,
        CYTAVIA_STS_ERR_IMG_SIZE = -9,
        CYTAVIA_STS_ERR_IMG_FORMAT = -8,//图像格式非法
        CYTAVIA_STS_ERR_MEM_ADDR_ALIGN = -7,
        CYTAVIA_STS_ERR_MEM_SIZE_ALIGN = -6,
        CYTAVIA_STS_ERR_MEM_LACK = -5,
        CYTAVIA_STS_ERR_MEM_ALIGN = -4,
        CYTAVIA_STS_ERR_MEM_NULL = -3,
        CYTAVIA_STS_ERR_ABILITY_ARG = -2,
        CYTAVIA_STS_ERR = -1,
        /// <summary>
        /// Zero is success and one is a warning, so callers should test for negative values as
        /// errors rather than compare against OK alone.
        /// </summary>
        CYTAVIA_STS_OK = 0,
        CYTAVIA_STS_WARNING = 1,
    }

    /// <summary>
    /// MVCodeOCR功能码
    /// </summary>
    public enum MVBOCR_MODULES
    {
        /// <summary>
        /// MIN shares 0x01 with CHARACTER_SEGMENT, and MAX 0x07 is the three module bits OR-ed
        /// together (1 | 2 | 4), so these values act as flags.
        /// </summary>
        MVBOCR_MODU_MIN = 0x01,
        MVBOCR_MODU_CHARACTER_SEGMENT = 0x01,
        MVBOCR_MODU_CHARACTER_PREDICT = 0x02,
        MVBOCR_MODU_FONT_TRAIN = 0x04,
        /// <summary>
        /// A new module must take the next free bit and MAX must be widened to keep covering every
        /// bit.
        /// </summary>
        MVBOCR_MODU_MAX = 0x07
    };


    /// <summary>
    /// 处理类型定义，D类型
    /// </summary>
    public enum MVBOCR_PRC_TYPE
    {
        /// <summary>
        /// Unlike the module flags, these are sequential values; MIN and MAX alias the first and
        /// last types, so MAX must move if a type is appended.
        /// </summary>
        MVBOCR_PRC_MIN = 1,
        MVBOCR_PRC_CHARACTER_SEGMENT = 1,
        MVBOCR_PRC_FONT_TRAIN = 2,
        MVBOCR_PRC_CHARACTER_PREDICT = 3,
        MVBOCR_PRC_CHARACTER_GENERATE = 4,
        MVBOCR_PRC_MAX = 4,
    };


    /// <summary>
    /// F，参数域
    /// </summary>
    public enum MVBOCR_PARAM_KEY
    {
        /// <summary>
        /// Keys are sparse (0x002 and 0x00D are not used) and the 0x1xx block is separate from the
        /// 0x0xx block, so do not renumber to fill the gaps.
        /// </summary>
        MVBOCR_IDX_CHARACTER_POLARITY = 0x001,
        MVBOCR_IDX_BINARY_COEF = 0x003,
        MVBOCR_IDX_CHARACTER_FRAGMENT_MIN_AREA = 0x004,
        MVBOCR_IDX_CHARACTER_FRAGMENT_MAX_AREA = 0x005,
        MVBOCR_IDX_STROKE_WIDTH_FILTER_ENABLE = 0x006,
        MVBOCR_IDX_CHARACTER_MIN_STROKE_WIDTH = 0x007,
        MVBOCR_IDX_CHARACTER_MAX_STROKE_WIDTH = 0x008,
        MVBOCR_IDX_IGNORE_BORDER_FRAGMENT_ENABLE = 0x009,

        MVBOCR_IDX_MAIN_LINE_DIST_THRE = 0x00A,
        MVBOCR_IDX_ORIENT_HALF_RANGE = 0x00B,
        MVBOCR_IDX_SLANT_HALF_RANGE = 0x00C,


        MVBOCR_IDX_GAP_MERGE_ENABLE = 0x00E,
        MVBOCR_IDX_MIN_INTER_CHARACTER_GAP = 0x00F,
        MVBOCR_IDX_CHARACTER_MIN_WIDTH = 0x010,
        MVBOCR_IDX_CHARACTER_MAX_WIDTH = 0x011,
        MVBOCR_IDX_CHARACTER_MIN_HEIGHT = 0x012,
        MVBOCR_IDX_CHARACTER_MAX_HEIGHT = 0x013,
        MVBOCR_IDX_MAX_LENTH_WIDTH_RATIO = 0x014,
        MVBOCR_IDX_WIDTH_TYPE = 0x015,
        MVBOCR_IDX_MIN_INTER_TEXT_GAP = 0x016,


        MVBOCR_IDX_CHARACTER_FEATURE = 0x101,

        MVBOCR_IDX_KNN_DISTANCE = 0x104,
        MVBOCR_IDX_KNN_CLASSES_METHOD = 0x105,
        MVBOCR_IDX_ACCEPT_THRESHOLD = 0x107
    };


    /// <summary>
    /// 字符串定位代码
    /// </summary>
    public struct OCR_SEGMENT_PARAM
    {
        /// <summary>
        /// Field order and the all-uint layout must match the native segment parameter record
        /// exactly, since the struct is passed by layout rather than by name.
        /// </summary>
        public uint nPolarity;                   //极性
        public uint nMinCharWidth;               //Minimum character width
        public uint nMaxCharWidth;               //Maximum character width
        public uint nMinCharHeight;              //Minimum character height
        public uint nMaxCharHeight;              //Maximum character height
        public uint nMainLineDistThresh;         //Main line distance threshold
        public uint nMinInterCharGap;            //Minimum inter character gap
        public uint nWidthType;                  //Character width type
        public uint nBinaryCoef;                 //二值化阈值
        public uint nMinCharArea;                //Minimum character fragment area
        public uint nMaxCharArea;                //Maximum character fragment area
        public uint nIgnoreBorder;               //Ignore border fragment or not
        public uint nOrientHalfRange;            //Character orient half range
        public uint nSlantHalfRange;             //Character slant half range
        public uint nTextGap;                    //Inter text gap
        public uint nMaxLengthWidthRatio;        //Maximun length width ratio
        public uint nStrokeFilter;               //enable filter according to stroke or not
        public uint nMinStrokeWidth;             //min stroke width
        public uint nMaxStrokeWidth;             //max stroke width
    };


    public struct CYTAVIA_SIZE_I
    {
        public int width;        //image width
        public int height;       //image height
    }

    public struct MVBI_BOX_F
    {
        public float center_x;                 //中心点坐标X,Y0x的偏移
        public float center_y;                 //中心点坐标Y, 相对于Y0y的偏移
        public float width;                    //矩形宽(m)
        public float height;                   //矩形高(n)
        /// <summary>
        /// The angle is in radians, from -PI to PI, with clockwise taken as positive.
        /// </summary>
        public float angle;                     //矩形框和X正方向的夹角，顺时针为正,-PI — PI
    }

    public struct MVBI_RHOMBOID_I
    {
        /// <summary>
        /// The center is an offset derived from the position and rotation as the comment's formula
        /// shows, not the raw position.
        /// </summary>
        public int center_x;           //posX + Height * sin(fRotation)
        public int center_y;           //posY + Height * cos(fRotation)
        public int width;              //长半轴
        public int height;             //短半轴
        public float rotation;          //长轴旋转角度
        public float skew;              //短轴旋转角度
    };

    /// <summary>
    /// 结构体定义
    /// </summary>
    public struct OCR_IMAGE                           //图像输入数据
    {
        /// <summary>
        /// The buffer behind this pointer is owned by the caller and must stay pinned or allocated
        /// for the length given below while native code reads it.
        /// </summary>
        public System.IntPtr pImgData;               //图像数据指针
        public uint nImgDataLen;                   //图像缓存长度
        public uint nImgWidth;                     //图像宽度
        public uint nImgHeight;                    //图像高度
        public uint nImgFormat;                    //图像格式
    };

    /// <summary>
    /// 单字符对齐用的信息
    /// </summary>
    public struct MVBOCR_CHARACTER_SEGMENT_PROC_RESULT
    {
        public CYTAVIA_SIZE_I img_size;                            ///< 图像的尺寸
        public System.IntPtr normalize_data;                              ///< 对齐后的图像数据 - 粗边 - 正面 - 粗边
        public System.IntPtr binary_data;                                  ///< 对齐后的图像二值化数据 -粗边 - 正面 - 粗边
        public System.IntPtr foreground_data;                               ///< 对齐后的图像二值化数据 - 前景图像
        public System.IntPtr character_external_box;                        ///< 原图中的ROI区域*2 + 原图中的文字ROI；
    }


    /// <summary>
    /// 结构体，单个字符的数据类型
    /// </summary>
    public struct MVBOCR_CHARACTER_DATA
    {
        public CYTAVIA_SIZE_I character_size;  ///< 字符的尺寸
        public System.IntPtr character_gray_data;  ///< 字符的灰度数据 (对齐后、不一定粗边)
        public System.IntPtr character_binary_data; ///< 字符的二值数据 ( 0 / 255)
    };

    
    /// <summary>
    /// 结构体，主要输出，检出的字符数据及字符位置
    /// </summary>
    public struct MVBOCR_CHARACTER_SEGMENT_OUTPUT
    {
        public uint nCharNum;                                                               ///< 输出的字符个数
        /// <summary>
        /// Points to nCharNum native records that the caller reads with Marshal.PtrToStructure; the
        /// pointer is only valid while the native side keeps that memory.
        /// </summary>
        public System.IntPtr pCharList;
        ///< 单字符的所有信息，MVBOCR_CHARACTER_SEGMENT_PROC_RESULT 对应32个字符的，32*40
        public System.IntPtr pCharBoxList;   ///< 单字符的位置，
    };


    /// <summary>
    /// 结构体，MaxCharacters字符数量 定义
    /// </summary>
    public struct MVBOCR_CHARACTER_FIELD_TYPE
    {
        /// <summary>
        /// The two 64-bit halves together form a 128-bit field value; LOW_U64 comes first in memory
        /// to match the native layout.
        /// </summary>
        public ulong LOW_U64;
        public ulong HIGH_U64;
    };

    /// <summary>
    /// 结构体，字符生成输入
    /// </summary>
    public struct MVBOCR_CHARACTER_GENERATE_INPUT
    {
        /// <summary>
        /// All three arrays must hold exactly 32 elements before marshaling, or the marshaler
        /// cannot lay out the fixed buffer; character_num says how many are used.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public MVBOCR_CHARACTER_DATA[] character_data;  ///< 32字符的个数，MVBOCR_CHARACTER_DATA类型
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public int[] character_label;          ///< 字符对应的标签
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public MVBOCR_CHARACTER_FIELD_TYPE[] character_field;        ///< 字符出现的域
        public int character_num;          ///< 字符个数
    };

    /// <summary>
    /// 结构体，字符生成输出
    /// </summary>
    public struct MVBOCR_CHARACTER_GENERATE_OUTPUT
    {
        /// <summary>
        /// Output arrays are fixed at 320 entries each; generate_num gives how many the native side
        /// filled in.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 320)]
        public MVBOCR_CHARACTER_DATA[] generate_data;  ///< MaxCharacterPerClass字符的个数，MVBOCR_CHARACTER_DATA类型
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 320)]
        public int[] generate_label;          ///< 字符对应的标签
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 320)]
        public MVBOCR_CHARACTER_FIELD_TYPE[] generate_field;    ///< 字符对应的域
        public int generate_num;          ///< 字符个数
    };

    /// <summary>
    /// 字符定位输入
    /// </summary>
    public struct MVBOCR_CHARACTER_SEGMENT_INPUT
    {
        public OCR_IMAGE image;        ///< 输入待处理图像
        public MVBI_BOX_F text_box;   ///< 字符边界框
    };

    public struct MVBOCR_FONT_TRAIN_INPUT
    {
        /// <summary>
        /// Each array must be allocated at exactly 1000 elements; train_num may be smaller and
        /// marks the used count.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public MVBOCR_CHARACTER_DATA[] train_instance;     ///< 字符的个数，MVBOCR_CHARACTER_DATA类型
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public int[] train_label;          ///< 字符对应的标签
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public MVBOCR_CHARACTER_FIELD_TYPE[] train_field;    ///< 字符对应的域
        public int train_num;             ///< 字符的个数
        /// <summary>
        /// Leave as IntPtr.Zero when training from scratch.
        /// </summary>
        public System.IntPtr pre_trained_font;     ///< 若要fine tune,此处写入预训字体
    };

    /// <summary>
    /// 结构体信息，训练输出数据
    /// </summary>
    public struct MVBOCR_FONT_TRAIN_OUTPUT
    {
        /// <summary>
        /// Passing a null pointer asks only for the model size in file_size, so callers can query
        /// the size, allocate, then call again.
        /// </summary>
        public System.IntPtr font_file; //if null is param , only get model size
        public uint file_size;
    };


    /// <summary>
    /// 能力结构体
    /// </summary>
    public struct MVBOCR_ABILITY
    {
        public int max_img_width;
        public int max_img_height;
        public int max_character_width;
        public int max_character_height;
        /// <summary>
        /// Holds MVBOCR_MODULES flag bits, for example 0x07 to enable all three modules.
        /// </summary>
        public int modu_enable;
    };


    /// <summary>
    /// 字符串定位代码
    /// </summary>
    public struct OCR_ENHANCE_OUTPUT
    {
        public uint nCharNum;                                                             ///< 输出的字符个数
        public System.IntPtr pCharList;/// 字符列表
    };


    public struct OCR_TRAIN_INPUT
    {
        public uint nCharNum;                                                                ///< 字符个数
        public System.IntPtr pCharList;          ///< 字符训练输入的图像列表
    };


    /// <summary>
    /// 字符训练的输出
    /// </summary>
    public struct OCR_TRAIN_OUTPUT
    {
        public System.IntPtr pFontData;                    ///< 训练得到的结果
        public uint nFontDataLen;                  ///<内存长度

    };


}
