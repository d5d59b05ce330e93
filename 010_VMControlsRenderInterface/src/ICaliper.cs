namespace VMControls.RenderInterface
{
    /// <summary>
    /// 卡尺ROI定义. 
    /// </summary>
    public interface ICaliper
    {
        /// <summary>
        /// 卡尺的宽度— 卡尺平均宽度
        /// </summary>
        double CaliperWidth { get; set; }

        /// <summary>
        /// 卡尺的长度 — 卡尺平均长度
        /// </summary>
        double CaliperHeight { get; set; }

        /// <summary>
        /// 卡尺数量
        /// </summary>
        uint CaliperNum { get; set; }
    }
}
