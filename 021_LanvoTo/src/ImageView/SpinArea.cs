using System.Windows.Media;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Rotation handle of a box editor.
    /// </summary>
    public class SpinArea : AreaBase
    {
        public SpinArea() : base(12)
        {
            view.Background = Brushes.Lime;
        }
    }
}
