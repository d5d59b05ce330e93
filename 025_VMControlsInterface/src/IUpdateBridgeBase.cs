namespace VMControls.Interface
{
    /// <summary>A display object whose settings are re-read from the module's user data.</summary>
    public interface IUpdateBridgeBase
    {
        void UpdateAllUserData();

        void UpdateSignleBase(string key, IRefreshBridgeObject brigeBase);
    }
}
