/*
 * An ROI defined by a settable start point and end point, plus the notification and clone contract
 * of IROI.
 */
using System.ComponentModel;
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface ILineROI : IROI, INotifyPropertyChanged
    {
        Point StartPoint { get; set; }
        Point EndPoint { get; set; }
    }
}
