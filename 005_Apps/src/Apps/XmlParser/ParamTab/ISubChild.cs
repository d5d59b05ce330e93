/*
 * Declares lookup of a child output item by name and an untyped list of sub-children held as
 * object.
 */
using System.Collections.Generic;

namespace Apps.XmlParser.ParamTab
{
    public interface ISubChild
    {
        /// <summary>
        /// 获取子图所属的输出元素
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        NameValueItem GetChildByName(string name);
        IList<object> SubChildren { get; }
    }
}
