using System.Windows;
using System.Windows.Forms;

using VMControls.Interface;
using VM.PlatformSDKCS;
using Apps.Localization;
using VM.Core;
using static VM.PlatformSDKCS.ImvsSdkDefine;

namespace VM.Core
{
    /// <summary>
    /// CH: 用户自定义模块
    /// EN: User defined module
    /// </summary>
    public class VmModuleCommon : VmModule
    {
        /// <summary>
        /// CH: 构造函数
        /// EN: Constructor of the VmModuleCommon class
        /// </summary>
        public VmModuleCommon(IMVS_MODULE_INFO moduleInfo) : base(moduleInfo)
        {

        }

    }
}
