/*
 * Carries an image either as a pixel buffer or as a shared-memory name, together with its width,
 * height and pixel format. The explicit IImageData members expose the same buffer and give the
 * format as text. SetPixelFormat turns that text back into a format. The static helpers map
 * protocol codes and formats to the codes other parts use. Saving is handed to the OpenCV save
 * helper with the whole object.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Apps.Data.Common;
using VMControls.RenderInterface;

namespace Apps.Data
{
    /// <summary>
    /// 图像数据：像素缓冲区或共享内存名，宽高和像素格式
    /// </summary>
    public class ImageData : IImageData, IImageDataExtern
    {
        /// <summary>
        /// 图像数据
        /// </summary>
        public byte[] ImageBuffer { get; set; }

        /// <summary>
        /// 图像内存地址（共享内存名）
        /// </summary>
        public string MemoryAddress { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public PixelFormat PixelFormat { get; set; }

        /// <summary>
        /// 灰度值为类别标签，显示时着色
        /// </summary>
        public bool NeedConvertColor { get; set; }

        public string PixelInfoLabel { get; set; }

        /// <summary>
        /// 像素值 -> 附加信息
        /// </summary>
        public Dictionary<string, string> PixelExtraInfo { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The interface property reads and writes the same array as ImageBuffer, so both names
        /// always see one buffer.
        /// </summary>
        byte[] IImageData.Buffer
        {
            get => ImageBuffer;
            set => ImageBuffer = value;
        }

        /// <summary>
        /// Formats are passed as text through the interface; SetPixelFormat parses such text back
        /// into a PixelFormat.
        /// </summary>
        string IImageData.PixelFormat => PixelFormat.ToString();

        public void SetPixelFormat(string format)
        {
            PixelFormat = (PixelFormat)new PixelFormatConverter().ConvertFromString(format);
        }

        /// <summary>
        /// 协议像素格式（1 单通道灰度，2 三通道彩色）转换为像素格式，其它为 Default
        /// </summary>
        public static PixelFormat GetPixelFormatByProtocol(uint protocol)
        {
            // For example, protocol 1 gives Gray8 and protocol 3 gives Default.
            switch (protocol)
            {
                case 1: return PixelFormats.Gray8;
                case 2: return PixelFormats.Rgb24;
                default: return PixelFormats.Default;
            }
        }

        public static MPixelFormat GetPixelFormatCode(PixelFormat format)
        {
            // Compares against the two known formats; any other format, Default included, gives
            // Unknow.
            if (format == PixelFormats.Gray8) return MPixelFormat.Gray8;
            if (format == PixelFormats.Rgb24) return MPixelFormat.Rgb24;
            return MPixelFormat.Unknow;
        }

        /// <summary>
        /// 保存原始图像（灰度图为单通道）
        /// </summary>
        public void SaveGrayImage(string fileName)
        {
            // Hands this object to the helper, which reads the buffer and the format from it.
            ImageSaveOpenCvHelper.SaveRawImageSyn(fileName, this);
        }
    }
}
