namespace VMControls.Interface
{
    /// <summary>
    /// Priority class of an undo operation (normal, higher, preferred, all data, part of the data).
    /// </summary>
    public enum ExecutePriority
    {
        通常,
        较高,
        优先,
        存储所有数据,
        存储一部分数据,
    }
}
