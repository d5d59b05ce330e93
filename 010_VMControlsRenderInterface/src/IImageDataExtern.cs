/*
 * Lets callers set a pixel format string, and read a conversion flag, a pixel info label and extra
 * info as string key-value pairs.
 */
using System.Collections.Generic;

namespace VMControls.RenderInterface
{
    public interface IImageDataExtern
    {
        void SetPixelFormat(string format);
        bool NeedConvertColor { get; }
        string PixelInfoLabel { get; }
        Dictionary<string, string> PixelExtraInfo { get; }
    }
}
