/*
 * Lists the dongle states as codes 0 through 3, each tagged with a Description for display.
 */
using System.ComponentModel;

namespace Apps.Data
{
    [Description("加密狗状态的枚举")]
    public enum DogStateEnum
    {
        [Description("默认")]
        Default = 0x00,
        [Description("正常")]
        NORMAL = 0x01,
        [Description("过期")]
        OVERDUE = 0x02,
        [Description("未检测")]
        UNDETECTED = 0x03
    }
}
