/*
 * Lists the serializable view kinds a module can present, including a shell view and no view.
 */
using System;
using System.Windows;

namespace Apps.XmlParser.ParamTab
{
    [Serializable]
    public enum ModuleViewType
    {
        COMMON_MODULE_VIEW,
        USER_ENTRY_VIEW,
        USER_UI_VIEW,
        SHELL_VIEW,
        NO_VIEW,//没有参数
    }
}
