/*
 * An ROI with a settable center, X and Y radii, and angle, plus the notification, selection and
 * clone contract of IROI.
 */
using System.ComponentModel;
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IEllipseROI : IROI, INotifyPropertyChanged
    {
        Point CenterPoint { get; set; }
        double RadiusX { get; set; }
        double RadiusY { get; set; }
        double Angle { get; set; }
    }
}
