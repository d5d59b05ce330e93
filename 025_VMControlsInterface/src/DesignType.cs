namespace VMControls.Interface.Attributes
{
    /// <summary>
    /// How a property is shown in the property grid.
    /// </summary>
    public enum DesignType
    {
        Display,
    }
}
