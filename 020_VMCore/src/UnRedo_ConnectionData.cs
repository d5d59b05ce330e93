/*
 * Names the source and target modules at either end of a connection for undo/redo.
 */
using VM.PlatformSDKCS;
using VMControls.Interface;

namespace VM.Core
{
    /// <summary>
    /// 记录连接对象的数据
    /// </summary>
    public class UnRedo_ConnectionData
    {
        public string SourceModuleFullName;
        public string TargetModuleFullName;
    }
  
}
