/*
 * Names four image features: the image, height, width and pixel format.
 */
namespace Apps.Data
{
    public enum ImageFeatureName
    {
        Image,
        Height,
        Width,
        PixelFormat,
    }
}
