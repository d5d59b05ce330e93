namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// The display-item editor of an AddList_SaveImage row. Its drop-down, filled by
    /// GetModuleDisplayList_FrontDisplayOperation, lists the display items of the module chosen in
    /// the row, and each FrontDisplayItem there switches its item on or off for saving.
    /// </summary>
    public class ButtonSelecter_Edit_DisplayObject : ButtonSelecter
    {
    }
}
