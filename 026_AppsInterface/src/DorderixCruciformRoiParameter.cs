using System.Collections.ObjectModel;

namespace Apps.Interface
{
    /// <summary>
    /// A cross: twelve outer then twelve inner corners, and its angle.
    /// </summary>
    public class DorderixCruciformRoiParameter : RoiParameter
    {
        private ObservableCollection<PolygonPoint> _PolygonPoints = new ObservableCollection<PolygonPoint>();
        public ObservableCollection<PolygonPoint> PolygonPoints { get => _PolygonPoints; set => SetProperty(ref _PolygonPoints, value); }

        private double _Angle;
        public double Angle { get => _Angle; set => SetProperty(ref _Angle, value); }

        /// <summary>
        /// The copy gets its own points, so moving them leaves the original in place.
        /// </summary>
        public override object Clone()
        {
            var copy = (DorderixCruciformRoiParameter)base.Clone();
            copy._PolygonPoints = new ObservableCollection<PolygonPoint>();
            foreach (var p in PolygonPoints)
                copy._PolygonPoints.Add(new PolygonPoint { X = p.X, Y = p.Y, Index = p.Index });
            return copy;
        }
    }
}
