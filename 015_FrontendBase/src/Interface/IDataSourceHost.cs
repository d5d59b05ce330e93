/*
 * Contract for an object that owns data sources and input and output parameter arrays, identified
 * by display name, node, process and hash id.
 */
using System;
using System.Collections.Generic;

namespace Frontend.Base.Interface
{
    public interface IDataSourceHost
    {
        Action[] Actions { get; }
        IList<IDataSource> DataSources { get; }
        string DisplayName { get; }
        uint ProcessId { get; }
        int nNodeID { get; }
        string strPubAddress { get; }
        string HashId { get; }
        /// <summary>
        /// The return type is object, so callers cast to whatever concrete type the implementer
        /// returns.
        /// </summary>
        object GetModuleParams();

        /// <summary>
        /// 输入参数
        /// </summary>
        IDataSource[] InputParamInfoTitle_Frontend { get;} 

        /// <summary>
        /// 输出参数
        /// </summary>
        IDataSource[] OutputParamInfoTitle_Frontend { get; }


        /// <summary>
        /// 筛选结果
        /// </summary>
        Dictionary<IDataSource, IDataSource> RelationDic_Frontend { get; }

        string ProcessName { get; }
    }
}
