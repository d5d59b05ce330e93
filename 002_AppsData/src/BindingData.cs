using Dorderix.Xml;
using System.Collections.Generic;

namespace Apps.Data
{
    /// <summary>
    /// 数据绑定类
    /// </summary>
    public class BindingData : BaseNode
    {
        /// <summary>
        /// 自定义图形属性名称
        /// </summary>
        public const string CustomShapePropertyName = "ConstShape";
        /// <summary>
        /// 类型：自定义图形绑定
        /// </summary>
        public int type;
        /// <summary>
        /// 属性名称
        /// </summary>
        public string propertyName;
        /// <summary>
        /// 绑定路径
        /// </summary>
        public string bindingPath;
        /// <summary>
        /// 输出阀门变量名称
        /// </summary>
        public List<string> valveNames;
    }
}
