using VM.PlatformSDKCS;
using static VM.PlatformSDKCS.ImvsSdkDefine;

namespace Frontend.Base
{
    //解析模块结果数据结构
    public class IMVS_MODULE_RESULT_INFO
    {
        //如果是gig或者rect这种模块，nProcessId都是流程Id；如果是localTest等SDK，则nProcessID为用户设置的ID
        public uint nProcessID { get; internal set; }

        //参数名称
        public string strParamName { get; internal set; }

        //Int & Float & String & Point & Matrix & Color & Image & 3D Chunk
        public int nParamType { get; internal set; }

        //具体有多少个Value，如 Point此数值为2.
        public int nValueNum { get; internal set; }

        //此数据只针对Int & Float & String & Point & Matrix & Color &Rect，
        //用来指示是否真有值空间 1为有值，0表示该参数无效（只有Size同时为0时才标记为无效）。
        public int nValueStatus { get; internal set; }

        //Int value, only while function IMVS_CheckParamType check a Int type
        public int[] pIntValue { get; internal set; }

        // Float value, only while function IMVS_CheckParamType check a Float type
        public float[] pFloatValue { get; internal set; }

        // String value, only while function IMVS_CheckParamType check a String type
        public IMVS_MODULE_STRING_VALUE_EX[] pStringValue { get; internal set; }

        // Image value, only while function IMVS_CheckParamType check a Image type
        public IMVS_MODULE_CHUNK_VALUE_EX_Data[] pImageValue { get; internal set; }

        // Chunk value, only while function IMVS_CheckParamType check a Chunk type
        public IMVS_MODULE_CHUNK_VALUE_EX_Data[] pChunkValue { get; internal set; }
    }
}
