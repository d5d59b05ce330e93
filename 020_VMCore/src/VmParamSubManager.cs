/*
 * Creates, reads and removes the bindings that tie one module's parameters to a constant or to
 * another module's output, through the server SDK's module manager. Each binding is keyed by the
 * owning module's ID plus a parameter name, written into fixed-length UTF-8 byte fields. Setting
 * and deleting each send a one-entry list. Reading fetches the module's binding list and rebuilds
 * a text form from module path names and an optional index. SDK failures are logged and reported
 * as false or an empty string instead of being thrown.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using VM.PlatformSDKCS;
using Apps.Log;
using static VM.PlatformSDKCS.ImvsSdkDefine;

namespace VM.Core
{
    /// <summary>
    /// [变量管理器]
    /// </summary>
    public class VmParamSubManager
    {
        /// <summary>
        /// The module whose parameters are bound. Its ID fills every request, and its FrontModules
        /// are searched first when a binding is resolved.
        /// </summary>
        private VmModule Owner;
        public VmParamSubManager(VmModule module)
        {
            Owner = module;
        }

        //客户端设置模块索引图参数（变量索引、参考变量、常量）
        public bool SetModuleParamBinding(string paramName, string paramType, IMVS_ENUM_SUBSCRIBE_VAR_TYPE subType, string constantValue = "", uint targetModuleId = 0, string targetParamName = "",
            IMVS_ENUM_SUBSCRIBE_INDEX_TYPE indexType = IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_INVALID, string indexConstantValue = "", uint indexModuleId = 0, string indexParamName = "")
        {
            // Describes the source: a constant, or a module output plus an optional index that is
            // itself a constant or another output. Fields that don't apply keep their default
            // arguments.
            IMVS_SUBSCRIBE_MODU_PARAM_INFO stSubModuVar = new IMVS_SUBSCRIBE_MODU_PARAM_INFO();
            stSubModuVar.eVarType = subType;
            // Text goes into fixed UTF-8 buffers: 256 bytes for constant values and 128 bytes for
            // parameter names.
            stSubModuVar.strConstantValue = StringUtil.UTF8GetFixLenBytes(constantValue,256);
            stSubModuVar.stVariableValue.stModuleParam.nModuleId = (int)targetModuleId;
            stSubModuVar.stVariableValue.stModuleParam.byParamName = StringUtil.UTF8GetFixLenBytes(targetParamName,128);
            stSubModuVar.stVariableValue.eIndexType = indexType;
            stSubModuVar.stVariableValue.strIndexConstant = StringUtil.UTF8GetFixLenBytes(indexConstantValue,256);
            stSubModuVar.stVariableValue.stIndexVariable.nModuleId = (int)indexModuleId;
            stSubModuVar.stVariableValue.stIndexVariable.byParamName = StringUtil.UTF8GetFixLenBytes(indexParamName,128);

            IMVS_BIND_MODULE_PARAM_INFO_LIST stBindList = new IMVS_BIND_MODULE_PARAM_INFO_LIST();
            // Only entry 0 is filled and nNum marks one valid entry, although the array has 128
            // slots. The unbind list below has the same shape.
            stBindList.nNum = 1;
            stBindList.astBindModuVarList = new IMVS_BIND_MODULE_PARAM_INFO[128];
            stBindList.astBindModuVarList[0].nModuleId = Owner.ID;
            // paramType must be exactly "int", "float" or "string". Any other text maps to the
            // invalid result type, which is still sent.
            stBindList.astBindModuVarList[0].eVarType = this.GetVarType(paramType);
            stBindList.astBindModuVarList[0].strParamName = StringUtil.UTF8GetFixLenBytes(paramName, 128);
            stBindList.astBindModuVarList[0].stBindValue = stSubModuVar;
            // True only means the SDK call didn't throw. A VmException is logged as its code
            // followed by its message, any other exception by its message, and both return false.
            try
            {
                ServerSDKManager.serverSDKManager.mModuleManager.SetModuleParamBinding(stBindList);
                return true;
            }
            catch (VmException vmException)
            {
                LogHelper.Error($"{vmException.errorCode}{vmException.errorMessage}");
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.Message);
            }
            return false;
        }

        //获取参数绑定关系
        public string GetModuleParamBinding(string paramName)
        {
            try
            {
                // Fetches the owning module's binding list. If nothing comes back, control goes
                // straight to the empty-string return.
                IMVS_GET_BIND_MODULE_PARAM_INFO_LIST? pBindList = ServerSDKManager.serverSDKManager.mModuleManager.GetModuleParamBindingList(Owner.ID, 0, 50);
                if (pBindList.HasValue)
                {
                    #region 取得索引图参数条件
                    IMVS_GET_BIND_MODULE_PARAM_INFO_LIST bindList = pBindList.GetValueOrDefault();
                    // Takes the first entry whose decoded name equals paramName, using an ordinal,
                    // case-sensitive comparison.
                    var bindItem = bindList.astBindModuVarList.FirstOrDefault(p => StringUtil.UTF8GetString(p.strParamName) == paramName);
                    switch (bindItem.stBindValue.eVarType)
                    {
                        case IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_ENUM_SUBSCRIBE_VAR_TYPE_CONSTANT:
                            // A constant binding returns its decoded text with no index suffix.
                            return StringUtil.UTF8GetString(bindItem.stBindValue.strConstantValue);
                        case IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_ENUM_SUBSCRIBE_VAR_TYPE_SYS_VARIABLE:
                            int targetModuleId = bindItem.stBindValue.stVariableValue.stModuleParam.nModuleId;
                            string targetModuleio = StringUtil.UTF8GetString(bindItem.stBindValue.stVariableValue.stModuleParam.byParamName);
                            // The owner's front modules are searched before the whole solution, so
                            // an ID found in both resolves to the front module.
                            var targetModule = Owner.FrontModules.OfType<VmModule>().FirstOrDefault(p => p.ID == targetModuleId);
                            if (targetModule == null) { targetModule = VmSolution.Instance.Modules.FirstOrDefault(p => p.ID == targetModuleId); }

                            VmIO targetIo = (VmIO)targetModule[targetModuleio];
                            // If the output is missing on module 13000, that module's global IO is
                            // initialised and the lookup is tried once more.
                            if (targetIo == null && targetModule?.ID == 13000u)
                            {
                                targetModule.InitGlobalIo();
                                targetIo = (VmIO)targetModule[targetModuleio];
                            }
                            // Suffix cases: a null index gives "[]", a constant index 2 gives
                            // "[2]", and a variable index gives that output's path in brackets.
                            // Other index types add nothing.
                            string indexStr = "";
                            switch (bindItem.stBindValue.stVariableValue.eIndexType)
                            {
                                case IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_NULL:
                                    indexStr = "[]";
                                    break;
                                case IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_CONSTANT:
                                    string constantStr = StringUtil.UTF8GetString(bindItem.stBindValue.stVariableValue.strIndexConstant);
                                    indexStr = $"[{constantStr}]";
                                    break;
                                case IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_VARIABLE:
                                    // The index source module uses the same search order as the
                                    // target: front modules first, then the whole solution.
                                    var refModule = Owner.FrontModules.OfType<VmModule>().FirstOrDefault(p => p.ID == bindItem.stBindValue.stVariableValue.stIndexVariable.nModuleId);
                                    if (refModule == null) { refModule = VmSolution.Instance.Modules.FirstOrDefault(p => p.ID == bindItem.stBindValue.stVariableValue.stIndexVariable.nModuleId); }
                                    string refModuleIo = StringUtil.UTF8GetString(bindItem.stBindValue.stVariableValue.stIndexVariable.byParamName);

                                    var refIo = (VmIO)refModule[refModuleIo];
                                    indexStr = $"[{refIo.ModulePathName}]";
                                    break;
                                default:
                                    break;
                            }
                            // For example, a target path P with constant index 2 returns "P[2]".
                            // Binding types other than constant and system variable leave the
                            // switch without returning.
                            return targetIo.ModulePathName + indexStr;
                    }
                    #endregion
                }
            }
            catch (VmException vmException)
            {
                LogHelper.Error($"{vmException.errorCode}{vmException.errorMessage}");
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.Message);
            }
            // Reached when no list came back, when the binding type isn't handled, or after an
            // exception was logged. An empty string doesn't tell these cases apart.
            return "";
        }

        //删除参数绑定关系
        public bool DelModuleParamBinding(string paramName, string type)
        {
            // Removal is keyed by owner ID, parameter name and result type, and type uses the same
            // text mapping as when setting.
            IMVS_UNBIND_MODULE_PARAM_INFO_LIST stUnBindList = new IMVS_UNBIND_MODULE_PARAM_INFO_LIST();
            stUnBindList.nNum = 1;
            stUnBindList.astBindModuVarList = new IMVS_UNBIND_MODULE_PARAM_INFO[128];
            stUnBindList.astBindModuVarList[0].nModuleId = Owner.ID;
            stUnBindList.astBindModuVarList[0].strParamName = StringUtil.UTF8GetFixLenBytes(paramName, 128);
            stUnBindList.astBindModuVarList[0].eVarType = GetVarType(type);
            try
            {
                // As when setting, true only means the SDK call raised no exception.
                ServerSDKManager.serverSDKManager.mModuleManager.DelModuleParamBinding(stUnBindList);
                return true;
            }
            catch (VmException vmException)
            {
                LogHelper.Error($"{vmException.errorCode}{vmException.errorMessage}");
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.Message);
            }
            return false;
        }
        #region 转换索引图参数结构体
        /// <summary>
        /// Case-sensitive mapping from type text to the SDK result type, so "Int" or "double"
        /// becomes invalid.
        /// </summary>
        IMVS_ENUM_MODULE_RESULT_TYPE GetVarType(string type)
        {
            switch (type)
            {
                case "int": return IMVS_ENUM_MODULE_RESULT_TYPE.IMVS_MODU_RESULT_TYPE_INT;
                case "float": return IMVS_ENUM_MODULE_RESULT_TYPE.IMVS_MODU_RESULT_TYPE_FLOAT;
                case "string": return IMVS_ENUM_MODULE_RESULT_TYPE.IMVS_MODU_RESULT_TYPE_STRING;
                default: return IMVS_ENUM_MODULE_RESULT_TYPE.IMVS_MODU_RESULT_TYPE_INVALID;
            }
        }
        #endregion
    }
}
