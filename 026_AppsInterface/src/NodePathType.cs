namespace Apps.Interface
{
    /// <summary>The form of a node path asked of ISaveNode.GetSaveString.</summary>
    public enum NodePathType
    {
    }
}
