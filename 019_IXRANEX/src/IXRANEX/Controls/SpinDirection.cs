namespace IXRANEX.Controls
{
    /// <summary>
    /// Direction of a spin carried by SpinEventArgs.
    /// </summary>
    public enum SpinDirection
    {
        Increase,
        Decrease
    }
}
