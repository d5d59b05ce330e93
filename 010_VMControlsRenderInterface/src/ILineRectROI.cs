using System.ComponentModel;

namespace VMControls.RenderInterface
{
    /// <summary>
    /// A rectangle region shown with its centre line; it is edited like any IRectROI.
    /// </summary>
    public interface ILineRectROI : IRectROI, INotifyPropertyChanged
    {
    }
}
