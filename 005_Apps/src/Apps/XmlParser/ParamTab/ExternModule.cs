/*
 * Holds an extern VM module's custom filters and resolves one by a key made from its owner's Guid
 * and its name.
 */
using System.Collections.Generic;
using System.Linq;
using Apps.Data;
using Apps.Interface;
using Dorderix.Xml;
using VM.Core;

namespace Apps.XmlParser.ParamTab
{
    public class ExternModule : VmModule, IItemsRoot
    {
        /// <summary>
        /// 自定义滤波参数，包含了该模块中所有已定义滤波器
        /// </summary>
        public List<IFilter> ConstomFilters { get; set; } = new List<IFilter>();

        /// <summary>
        /// The key is Guid, underscore, name: owner Guid "a1" and filter "Blur" give "a1_Blur". A
        /// null Guid gives "_Blur". No match returns null.
        /// </summary>
        object IItemsRoot.GetItemByName(string name)
        {
            //同模块定义的滤波，都设置了guid，用guid获取
            IFilter filter = ConstomFilters.FirstOrDefault(p => p.Owner.GetPropertyValueByName("Guid")?.ToString() + "_" + ((IName)p).Name == name);
            return filter;
        }
    }
}
