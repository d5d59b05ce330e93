using VM.PlatformSDKCS;

namespace VM.Core
{
    public class VmDynamicIODefine
    {
        /// <summary>Name and base data type of a dynamic output.</summary>
        public struct IoNameInfo
        {
            public string Name;
            public ImvsSdkDefine.IMVS_MODULE_BASE_DATA_TYPE TypeName;
        }
    }
}
