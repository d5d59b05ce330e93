using System.Windows;
using System.Windows.Controls;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// A drag handle of a region editor: pressed state, the point inside the handle where it was
    /// grabbed, the editor it belongs to, and its zoom compensation.
    /// </summary>
    public interface IArea
    {
        bool IsPressed { get; set; }

        Point CurPoint { get; set; }

        Control Container { get; set; }

        void OnScaleChange(object sender, object Tag);
    }
}
