/*
 * Keeps a rotated rectangle; pasting moves only the centre, so width, height and angle survive a
 * paste.
 */
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>A rotated rectangle ROI: centre, size and angle.</summary>
    public class RectROIModel : RoiBaseParameter, IRectROI
    {
        private Point centerPoint;
        /// <summary>
        /// Width and Height take any double; nothing here checks them for zero or negative values.
        /// </summary>
        private double width;
        private double height;
        private double angle;

        public Point CenterPoint { get => centerPoint; set => SetProperty(ref centerPoint, value); }

        public double Width { get => width; set => SetProperty(ref width, value); }

        public double Height { get => height; set => SetProperty(ref height, value); }

        public double Angle { get => angle; set => SetProperty(ref angle, value); }

        public override void PastROI(Point center)
        {
            CenterPoint = center;
        }
    }
}
