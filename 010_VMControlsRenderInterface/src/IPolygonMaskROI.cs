using System.ComponentModel;

namespace VMControls.RenderInterface
{
    /// <summary>
    /// A polygon that masks the image area it covers; it is edited like any IPolygonROI.
    /// </summary>
    public interface IPolygonMaskROI : IPolygonROI, INotifyPropertyChanged
    {
    }
}
