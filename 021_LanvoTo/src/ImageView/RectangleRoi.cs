using System.Windows;
using System.Windows.Input;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// A region editor that its handles report to: Doth starts a drag from a handle, DoCallBack
    /// reports the region's parameter once an edit is done.
    /// </summary>
    public interface RectangleRoi
    {
        void Doth(FrameworkElement rectangleArea, MouseEventArgs e);

        void DoCallBack();
    }
}
