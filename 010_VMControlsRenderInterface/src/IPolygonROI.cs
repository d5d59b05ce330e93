/*
 * An ROI given by an observable, replaceable collection of vertex points, plus the contract of
 * IROI.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IPolygonROI : IROI, INotifyPropertyChanged
    {
        ObservableCollection<Point> PolygonPoints { get; set; }
    }
}
