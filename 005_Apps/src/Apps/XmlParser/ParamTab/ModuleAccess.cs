/*
 * Lists module access directions; values run from InputOnly at 0 to None at 3.
 */
namespace Apps.XmlParser.ParamTab
{
    public enum ModuleAccess : int
    {
        InputOnly,
        OutputOnly,
        InputOutput,
        None
    }
}
