/*
 * Declares an output-tree node extending IPropertyChanged, with an enable flag, a nullable check
 * flag, and a link to its parent tree.
 */
using Apps.Interface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// 这个接口支持展示输出结果，勾选对应的checkbox进行关联，
    /// 这样手动改变关联条件就等价于改变Checked属性。
    /// </summary>
    public interface IOutputTree : IPropertyChanged
    {
        bool OutputEnabled { get; set; }

        bool? CheckEnabled { get; set; }

        IOutputTree ParentTree { get; set; }

        void OnPropertyChangedParentTree(string name);
    }
}
