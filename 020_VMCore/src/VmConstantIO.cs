namespace VM.Core
{
    /// <summary>
    /// Stands for a constant that an input is subscribed to: it has a name, a type and a root,
    /// but no module output behind it.
    /// </summary>
    public class VmConstantIO : VmIO
    {
    }
}
