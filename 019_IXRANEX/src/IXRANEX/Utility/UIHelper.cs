using System.Windows;

namespace IXRANEX.Utility
{
    public static class UIHelper
    {
        /// <summary>
        /// The corners of rect clockwise from the top left: top left, top right, bottom right,
        /// bottom left.
        /// </summary>
        public static Point[] RectToPoints(Rect rect)
        {
            return new[] { rect.TopLeft, rect.TopRight, rect.BottomRight, rect.BottomLeft };
        }
    }
}
