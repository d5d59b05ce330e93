/*
 * An ROI given by a center point, width, height and angle, all settable, plus the contract of
 * IROI.
 */
using System.ComponentModel;
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IRectROI : IROI, INotifyPropertyChanged
    {
        Point CenterPoint { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        double Angle { get; set; }

    }
}
