/*
 * An ROI with a settable center, radius and minimum radius, plus a start angle, end angle and
 * angle range.
 */
using System.ComponentModel;
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface ISectorROI : IROI, INotifyPropertyChanged
    {
        Point CenterPoint { get; set; }
        double Radius { get; set; }
        double MinRadius { get; set; }
        double StartAngle { get; set; }
        double EndAngle { get; set; }
        double AngleRange { get; set; }
    }
}
