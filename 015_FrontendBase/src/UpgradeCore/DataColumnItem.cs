using System;

namespace Frontend.Base.UpgradeCore
{
    /// <summary>
    /// 自定义列的数据结构
    /// </summary>
    public class DataColumnItem
    {
        /// <summary>
        /// 状态字段
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 参数类型
        /// </summary>
        public string ValueType { get; set; }
        /// <summary>
        /// 索引位置
        /// </summary>
        public string BindingPath { get; set; }
    }
}
