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
        Succeed,            // 成功
        Faile,              // 失败
        Param_OK,           // 参数正常
        Initioned,          // 已初始化
        NeedInit,           // 需要初始化
        Uninitial,          // 未初始化
        Error,              // 错误
        ErrorUpload,        // 上传错误
        GetFailed = GetParamErro,
        SetFailed = SetParamErro,
    }
}
