/*
 * Holds the data types shared by the frontend: event arguments for a process's work status, a
 * placeholder value that prints as a dash, and the tool function source hosts with their function
 * entries. ServerManager keeps the hosts, and DataSourceHelper searches their DataSources.
 */
using System;
using System.Collections.Generic;
using Apps.Data;
using Frontend.Base.Interface;

namespace Frontend.Base
{
    public class ProcessStatusArgs : EventArgs
    {
        /// <summary>
        /// Both values are fixed at construction because the setters are private.
        /// </summary>
        public ProcessStatusArgs(WORKSTATUS workstatus, uint pid)
        {
            Workstatus = workstatus;
            ProcessId = pid;
        }
        public WORKSTATUS Workstatus { get; private set; }
        public uint ProcessId { get; private set; }
    }
    public class InvalidValue
    {
        public InvalidStatus  InvalidStatus { get; internal set; }
        public override string ToString()
        {
            // The three listed statuses all print as "-", and any other status throws
            // ArgumentOutOfRangeException.
            switch (InvalidStatus)
            {
                case InvalidStatus.Filter:
                    return "-";
                case InvalidStatus.Unknown:
                    return "-";
                case InvalidStatus.Module:
                    return "-";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public class ToolFunctionSourceModle : IDataSourceHost
    {
        /// <summary>
        /// DataSourceHelper does not read this list; it searches DataSources instead.
        /// </summary>
        public List<FunctionInfo> FunctionInfos { get; set; }
        public string strPubAddress { get; set; }
        /// <summary>
        /// These entries are what DataSourceHelper matches by strPubAddress, FilterName and Type.
        /// </summary>
        public IList<IDataSource> DataSources { get; set; }
        public Action[] Actions { get; set; }
        public string DisplayName { get; set; }
        public uint  ProcessId { get; set; }
        public int nNodeID { get; set; }
        public string HashId { get; set; }

        public IDataSource[] InputParamInfoTitle_Frontend { get; set; }
        public IDataSource[] OutputParamInfoTitle_Frontend { get; set; }
        public Dictionary<IDataSource, IDataSource> RelationDic_Frontend { get; set; }
        public string ProcessName { get; set; }
        public List<VM.Utility.DelegateCommand> RunCommands { get; set; }
        /// <summary>
        /// This always throws NotSupportedException, so callers must not depend on module
        /// parameters from this host.
        /// </summary>
        public object GetModuleParams()
        {
            throw new NotSupportedException();
        }
    }

    public class FunctionInfo : IDataSource
    {
        public int NodeId { get; set; }
        /// <summary>
        /// Compared with the first '+'-separated part of an address, or with the whole module
        /// address, during lookups.
        /// </summary>
        public string strPubAddress { get; set; }
        public bool IsValueRegister { get; set; }
        public object Value { get; set; }

        //功能枚举类型
        public string Type { get; set; }
        //功能名称，用于访问SDK
        public string FilterName { get; set; }
        public event EventHandler ValueChanged;
    }
}
