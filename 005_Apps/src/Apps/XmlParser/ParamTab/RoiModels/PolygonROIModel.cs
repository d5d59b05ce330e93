/*
 * Keeps a polygon as ordered points; pasting shifts every point alike, and a clone gets its own
 * list.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>A polygon ROI: its corner points in order.</summary>
    public class PolygonROIModel : RoiBaseParameter, IPolygonROI
    {
        private ObservableCollection<Point> polygonPoints = new ObservableCollection<Point>();

        public ObservableCollection<Point> PolygonPoints { get => polygonPoints; set => SetProperty(ref polygonPoints, value); }

        public override IROI Clone()
        {
            var clone = (PolygonROIModel)base.Clone();
            // MemberwiseClone would share the list; a copy keeps edits to one shape's points off
            // the other.
            clone.polygonPoints = new ObservableCollection<Point>(polygonPoints);
            return clone;
        }

        /// <summary>Moves every point so that the points' centre is at center.</summary>
        public override void PastROI(Point center)
        {
            // Average throws on an empty sequence, so an empty polygon is left as it is.
            if (PolygonPoints.Count == 0)
                return;
            // Corners (0,0), (4,0), (4,4), (0,4) average (2,2), so pasting at (10,10) adds (8,8)
            // to each.
            double dx = center.X - PolygonPoints.Average(p => p.X);
            double dy = center.Y - PolygonPoints.Average(p => p.Y);
            PolygonPoints = new ObservableCollection<Point>(PolygonPoints.Select(p => new Point(p.X + dx, p.Y + dy)));
        }
    }
}
