/*
 * An arc-style ROI given by start and end points, a radius, and large-arc and clockwise flags,
 * plus the caliper size and count from ICaliper.
 */
using System.ComponentModel;
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface ISectorCaliperROI : IROI, INotifyPropertyChanged, ICaliper
    {
        Point StartPoint { get; set; }
        Point EndPoint { get; set; }
        double Radius { get; set; }
        bool IsLargeArc { get; set; }
        bool IsClockwise { get; set; }
    }
}
