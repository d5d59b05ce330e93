using Dorderix.Xml;

namespace Apps.Data
{
    /// <summary>
    /// normal is 0, so an unset value reads as normal.
    /// </summary>
    public enum BindingDataType
    {
        /// <summary>
        /// 常规
        /// </summary>
        normal,
        /// <summary>
        /// 列表
        /// </summary>
        list,
        /// <summary>
        /// 复合点
        /// </summary>
        custom
    }
}
