using VM.PlatformSDKCS;

namespace VM.Core
{
    /// <summary>
    /// CH: 管理基类 | EN: Management base class
    /// </summary>
    public class VmModuleResultBase
    {
        #region 初始化

        /// <summary>
        /// CH: 构造函数 | EN: Constructor of the VmModuleResultBase class
        /// </summary>
        public VmModuleResultBase()
        {

        }

        #endregion

    }
}
