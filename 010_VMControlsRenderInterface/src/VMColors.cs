/*
 * Six named colors, each fixed to a signed integer value.
 */
namespace VMControls.RenderInterface
{
    public enum VMColors
    {
        Green = -16711936,
        Red = -65536,
        Yellow = -256,
        Blue = -16776961,
        Black = -16777216,
        White = -1
    }
}
