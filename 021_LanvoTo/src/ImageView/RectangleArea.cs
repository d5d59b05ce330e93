using System.Windows.Media;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Side drag handle of a box editor (resizes one side).
    /// </summary>
    public class RectangleArea : AreaBase
    {
        public RectangleArea()
        {
            view.Background = Brushes.Lime;
        }
    }
}
