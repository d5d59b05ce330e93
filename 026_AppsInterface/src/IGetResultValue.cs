using System.Collections.Generic;

namespace Apps.Interface
{
    /// <summary>Gives the result value of one execution.</summary>
    public interface IGetResultValue
    {
        object GetValue(uint excuteCount, int index = -1, Dictionary<string, string> customConfig = null);
    }
}
