using System.Collections.Generic;

namespace Apps.Interface
{
    /// <summary>A parameter node that can give its entries and its save text.</summary>
    public interface ISaveNode
    {
        List<object> EnumEntrysA { get; }

        string GetSaveString(NodePathType mode);
    }
}
