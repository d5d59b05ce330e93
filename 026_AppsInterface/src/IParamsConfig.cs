namespace Apps.Interface
{
    /// <summary>A module's parameter store as the parameter page sees it: the page XML path and the text values by name.</summary>
    public interface IParamsConfig
    {
        string XmlPath { get; }

        string this[string key] { get; }
    }
}
