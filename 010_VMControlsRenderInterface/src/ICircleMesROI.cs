/*
 * An ROI defined by a settable center point and radius, plus the contract of IROI.
 */
using System.ComponentModel;
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface ICircleMesROI : IROI, INotifyPropertyChanged
    {
        Point CenterPoint { get; set; }
        double Radius { get; set; }
    }
}
