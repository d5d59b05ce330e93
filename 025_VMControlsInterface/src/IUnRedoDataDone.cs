namespace VMControls.Interface
{
    /// <summary>
    /// An operation that carries its data record.
    /// </summary>
    public interface IUnRedoDataDone<T>
    {
        T Data { get; set; }
    }
}
