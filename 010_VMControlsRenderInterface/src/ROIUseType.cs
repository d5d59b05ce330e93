namespace VMControls.RenderInterface
{
    // ROI 使用类型,是否可复制粘贴
    public enum ROIUseType
    {
        /// <summary>
        /// 可粘贴复制屏蔽
        /// </summary>
        Mul,
        Single,
        /// <summary>
        /// 区域屏蔽
        /// </summary>
        Avoid,
        /// <summary>
        /// 通用Roi，可复制粘贴
        /// </summary>
        Other,
        Default,
        FullScreen,
        Custom,
    }
}
