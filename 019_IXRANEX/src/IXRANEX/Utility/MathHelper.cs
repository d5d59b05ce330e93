using System;
using System.Windows;

namespace IXRANEX.Utility
{
    public static class MathHelper
    {
        /// <summary>
        /// The point at distance r from start in the direction angle (degrees, clockwise on screen,
        /// 0 pointing right): (10, 10), 90, 5 gives (10, 15).
        /// </summary>
        public static Point GetEndPoint(Point start, double angle, double r)
        {
            double radian = angle * Math.PI / 180;
            return new Point(start.X + r * Math.Cos(radian), start.Y + r * Math.Sin(radian));
        }
    }
}
