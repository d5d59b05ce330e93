using System.Windows.Media;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// The body of a box editor: pressing it drags the whole region.
    /// </summary>
    public class MoveArea : AreaBase
    {
        public MoveArea() : base(double.NaN)
        {
            // Transparent, not null, so the whole body takes the mouse.
            view.Background = Brushes.Transparent;
        }
    }
}
