/*
 * Stores the caliper layout as bindable properties set through the base SetProperty; no value is
 * checked or derived in this class.
 */
using System.Windows;

namespace Apps.Interface
{
    /// <summary>
    /// An annular sector with caliper boxes along its arc.
    /// </summary>
    public class DorderixCircleCaliperRoiParameter : RoiParameter
    {
        private Point _CenterPoint;
        public Point CenterPoint { get => _CenterPoint; set => SetProperty(ref _CenterPoint, value); }

        private double _Radius;
        public double Radius { get => _Radius; set => SetProperty(ref _Radius, value); }

        /// <summary>
        /// The angles are plain doubles kept as given, with no ordering or wrapping.
        /// </summary>
        private double _StartAngle;
        public double StartAngle { get => _StartAngle; set => SetProperty(ref _StartAngle, value); }

        private double _EndAngle;
        public double EndAngle { get => _EndAngle; set => SetProperty(ref _EndAngle, value); }

        /// <summary>
        /// As a uint, a negative caliper count cannot be assigned; zero is accepted.
        /// </summary>
        private uint _CaliperNum;
        public uint CaliperNum { get => _CaliperNum; set => SetProperty(ref _CaliperNum, value); }

        /// <summary>
        /// The box sizes are plain doubles with no range check.
        /// </summary>
        private double _CaliperWidth;
        public double CaliperWidth { get => _CaliperWidth; set => SetProperty(ref _CaliperWidth, value); }

        private double _CaliperHeight;
        public double CaliperHeight { get => _CaliperHeight; set => SetProperty(ref _CaliperHeight, value); }

        /// <summary>
        /// Starts true, unlike every other field here, which starts at its type default.
        /// </summary>
        private bool _IsLimitFlag = true;
        public bool IsLimitFlag { get => _IsLimitFlag; set => SetProperty(ref _IsLimitFlag, value); }
    }
}
