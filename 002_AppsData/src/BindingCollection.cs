using System.Collections.Generic;
using Dorderix.Xml;

namespace Apps.Data
{
    /// <summary>
    /// 数据绑定集合
    /// </summary>
    public class BindingCollection : BaseNode
    {
        /// <summary>
        /// 数据绑定集合
        /// </summary>
        public List<BindingData> bindingDatas = new List<BindingData>();
    }
}
