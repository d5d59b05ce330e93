namespace VMControls.Interface
{
    /// <summary>Something with a type name such as "IMAGE".</summary>
    public interface ITypeName
    {
        string TypeName { get; }
    }
}
