namespace VMControls.Interface
{
    /// <summary>An input or output of a module.</summary>
    public interface IVmIO
    {
        string Name { get; }

        string TypeName { get; }

        string FullName { get; }

        object Parent { get; }

        object Tag { get; set; }

        IVmModule Owner { get; }
    }
}
