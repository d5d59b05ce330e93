/*
 * Pixel formats. Mono and PixelFormatMono8 alias Gray8; RGB24 and PixelFormatMono24 alias Rgb24.
 */
namespace Apps.Data
{
    public enum MPixelFormat
    {
        Unknow, Gray8, Rgb24,
        Mono = Gray8, RGB24 = Rgb24,
        PixelFormatMono8 = Gray8, PixelFormatMono24 = Rgb24
    }
}
