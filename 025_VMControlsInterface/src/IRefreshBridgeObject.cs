namespace VMControls.Interface
{
    /// <summary>An object that a display setting is refreshed through.</summary>
    public interface IRefreshBridgeObject
    {
    }
}
