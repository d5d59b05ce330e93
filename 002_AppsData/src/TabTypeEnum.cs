/*
 * Tabs of the program editor: list view (0) or panel view (1).
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Apps.Data
{
    [Description("程序编辑界面的选择Tab")]
    public enum TabTypeEnum
    {
        [Description("列表显示")]
        List = 0x00,
        [Description("面板显示")]
        Panal = 0x01
    }
}
