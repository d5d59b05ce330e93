/*
 * Plain holders for undo/redo state, each keyed by a module's full name and carrying the values
 * before and after a change: user data by property key, parameter lists, and whole models.
 */
using VM.PlatformSDKCS;
using VMControls.Interface;

namespace VM.Core
{
   /// <summary>
   /// 用户参数的undo/redo撤销管理
   /// </summary>
    public class UnRedo_UserData
    {
        public string ModuleFullName;
        public bool IsAllUserData;
        public string PropertyKey;
        public object OldValue;
        public object NewValue;
        public bool IsEnd;//判断是不是最后一次撤销，最后一次还原要刷新控件区
    }

    public class UnRedo_ParamsData
    {
        public string ModuleFullName;
        public object OldParamList;
        public object NewParamList;
    }

    public class UnRedo_ModelData
    {
        public string ModuleFullName;
        public object OldModel;
        public object NewModel;
    }
}
