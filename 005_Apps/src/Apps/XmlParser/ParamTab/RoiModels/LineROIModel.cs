using System.Windows;
using VMControls.RenderInterface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>A line ROI: start and end point.</summary>
    public class LineROIModel : RoiBaseParameter, ILineROI
    {
        private Point startPoint;
        private Point endPoint;

        public Point StartPoint { get => startPoint; set => SetProperty(ref startPoint, value); }

        public Point EndPoint { get => endPoint; set => SetProperty(ref endPoint, value); }

        /// <summary>Moves the line so that its middle is at center.</summary>
        public override void PastROI(Point center)
        {
            Vector shift = center - new Point((StartPoint.X + EndPoint.X) / 2, (StartPoint.Y + EndPoint.Y) / 2);
            StartPoint += shift;
            EndPoint += shift;
        }
    }
}
