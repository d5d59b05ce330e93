using System.Windows.Media;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Side drag handle of a box editor (resizes one side).
    /// </summary>
    public class RectangleArea : AreaBase
    {
        public RectangleArea() : base(double.NaN)
        {
            view.Background = Brushes.Lime;
        }
    }
}
