namespace Apps.Interface
{
    /// <summary>
    /// Base of the result shapes an image view draws from its shape list.
    /// </summary>
    public class ShapeParameter
    {
    }
}
