using System.ComponentModel;

namespace VMControls.RenderInterface
{
    /// <summary>
    /// A rectangle region of a sequence; it is edited like any IRectROI.
    /// </summary>
    public interface ISeqRectROI : IRectROI, INotifyPropertyChanged
    {
    }
}
