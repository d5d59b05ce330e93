using System.Collections.ObjectModel;

namespace Apps.Interface
{
    /// <summary>
    /// A polyline ("track") region; SelectItem is the selected vertex.
    /// </summary>
    public class DorderixPolylineRoiParameter : RoiParameter
    {
        private ObservableCollection<PolygonPoint> _PathPoints = new ObservableCollection<PolygonPoint>();
        public ObservableCollection<PolygonPoint> PathPoints { get => _PathPoints; set => SetProperty(ref _PathPoints, value); }

        private string _Name;
        public string Name { get => _Name; set => SetProperty(ref _Name, value); }

        private object _SelectItem;
        public object SelectItem { get => _SelectItem; set => SetProperty(ref _SelectItem, value); }

        /// <summary>
        /// The copy gets its own points, so moving them leaves the original in place.
        /// </summary>
        public override object Clone()
        {
            var copy = (DorderixPolylineRoiParameter)base.Clone();
            copy._PathPoints = new ObservableCollection<PolygonPoint>();
            foreach (var p in PathPoints)
                copy._PathPoints.Add(new PolygonPoint { X = p.X, Y = p.Y, Index = p.Index });
            copy._SelectItem = null;
            return copy;
        }
    }
}
