using System.ComponentModel;
using System.Windows;

namespace VMControls.RenderInterface
{
    /// <summary>
    /// An arc-shaped caliper region that combines the caliper width, height and count with the arc
    /// geometry.
    /// </summary>
    public interface ICircleCaliperROI : ICaliper, IROI, INotifyPropertyChanged
    {
        /// <summary>
        /// 圆弧起始角
        /// </summary>
        double StartAngle { get; set; }

        /// <summary>
        /// 圆弧中心点
        /// </summary>
        Point CenterPoint { get; set; }



        /// <summary>
        /// 圆弧半径
        /// </summary>
        double Radius { get; set; }
    }
}
