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

        private uint _Index;
        public uint Index { get => _Index; set => SetProperty(ref _Index, value); }
    }
}
