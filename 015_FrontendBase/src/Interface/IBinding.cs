using System;

namespace Frontend.Base.Interface
{
    /// <summary>
    /// Binds a control to one data source; BindingPath selects the value inside it, and
    /// BindingDataContextChanged fires when the bound source changes.
    /// </summary>
    public interface IBinding
    {
        /// <summary>
        /// DataContext改变时发生的事件
        /// </summary>
        event EventHandler BindingDataContextChanged;
        /// <summary>
        /// 绑定的datacontext
        /// </summary>
        IDataSource BindingDataContext { get; }
        /// <summary>
        /// 绑定的数据源
        /// </summary>
        string ValueType { get; }
        /// <summary>
        /// 数据绑定的位置
        /// </summary>
        string BindingPath { get; set; }
    }
}
