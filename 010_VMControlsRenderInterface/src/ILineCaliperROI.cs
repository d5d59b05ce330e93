using System.ComponentModel;
using System.Windows;

namespace VMControls.RenderInterface
{
    /// <summary>
    /// 卡尺ROI的工作参数
    /// </summary>
    public interface ILineCaliperROI : ICaliper, IROI, INotifyPropertyChanged
    {
        /// <summary>
        /// 直线起点
        /// </summary>
        Point StartPoint { get; set; }

        /// <summary>
        /// 直线终点
        /// </summary>
        Point EndPoint { get; set; }

        /// <summary>
        /// 卡尺旋转角
        /// </summary>
        double CaliperRotateAngle { get; set; }
    }
}
