/*
 * An ROI defined only by a settable center point, plus the contract of IROI.
 */
using System.ComponentModel;
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IPointROI : IROI, INotifyPropertyChanged
    {
        Point CenterPoint { get; set; }
    }
}
