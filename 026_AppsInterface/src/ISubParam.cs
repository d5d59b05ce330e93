namespace Apps.Interface
{
    /// <summary>One parameter subscription: type, bound value and parameter name.</summary>
    public interface ISubParam
    {
        string Type { get; set; }

        string CurValue { get; set; }

        string ParamName { get; set; }
    }
}
