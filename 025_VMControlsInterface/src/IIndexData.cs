namespace VMControls.Interface
{
    /// <summary>A named buffer kept in the cache.</summary>
    public interface IIndexData
    {
        string ParamKey { get; }

        byte[] ParamValue { get; }

        bool IsLoad { get; set; }
    }
}
