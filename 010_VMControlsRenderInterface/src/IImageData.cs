namespace VMControls.RenderInterface
{
    /// <summary>
    /// Image pixels and their size; only Buffer is writable through this interface.
    /// </summary>
    public interface IImageData
    {
        int Width { get; }
        int Height { get; }
        /// <summary>
        /// 图像数据/灰度图
        /// </summary>
        byte[] Buffer { get; set; }
        /// <summary>
        /// 图像内存地址
        /// </summary>
        string MemoryAddress { get; }
        /// <summary>
        /// 图像像素格式
        /// </summary>
        string PixelFormat { get; }
    }
}
