/*
 * A centre point and an integer Index; each setter raises PropertyChanged only when the value
 * actually changes.
 */
using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// A numbered point region.
    /// </summary>
    public class DorderixIndexPointRoiParameter : RoiParameter
    {
        private Point _CenterPoint;
        public Point CenterPoint { get => _CenterPoint; set => SetProperty(ref _CenterPoint, value); }

        private int _Index;
        public int Index { get => _Index; set => SetProperty(ref _Index, value); }
    }
}
