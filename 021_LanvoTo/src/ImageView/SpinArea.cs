using System.Windows.Media;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Rotation handle of a box editor.
    /// </summary>
    public class SpinArea : AreaBase
    {
        public SpinArea()
        {
            view.Background = Brushes.Lime;
        }
    }
}
