namespace Apps.Data
{
    /// <summary>
    /// Normal is 0, so an unset field reads as Normal.
    /// </summary>
    public enum ItemState
    {
        Normal,             // 正常
        GetParamErro,       // 获取参数失败
        SetParamErro,       // 设置参数失败
    }
}
