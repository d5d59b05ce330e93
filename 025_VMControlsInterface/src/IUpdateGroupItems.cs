namespace VMControls.Interface
{
    /// <summary>A group whose cached items can be dropped so that they are rebuilt.</summary>
    public interface IUpdateGroupItems
    {
        string CurrentParamName { get; }

        void SetItemsNull();
    }
}
