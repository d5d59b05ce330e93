/*
 * Contract for a read-write Value with a Type, node id and ValueChanged event.
 */
using System;

namespace Frontend.Base.Interface
{
    public interface IDataSource
    {
        int NodeId { get; }
        string strPubAddress { get; }
        bool IsValueRegister { get; }
        event EventHandler ValueChanged;
        object Value { get; set; }
        string Type { get; }
        string FilterName { get; }
    }
}
