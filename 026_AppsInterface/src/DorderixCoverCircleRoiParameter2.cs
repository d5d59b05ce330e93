using System.Windows;
using System.Windows.Media;

namespace Apps.Interface
{
    /// <summary>
    /// A ring sector that also keeps its sweep direction.
    /// </summary>
    public class DorderixCoverCircleRoiParameter2 : DorderixCoverCircleRoiParameter
    {
        private SweepDirection _ClockWise;
        public SweepDirection ClockWise { get => _ClockWise; set => SetProperty(ref _ClockWise, value); }
    }
}
