namespace Apps.XmlParser.ParamTab
{
    /// <summary>An enumeration whose choices are modules; the page root lists these selectors.</summary>
    public class Enumeration_ModuleSelector : Enumeration
    {
    }
}
