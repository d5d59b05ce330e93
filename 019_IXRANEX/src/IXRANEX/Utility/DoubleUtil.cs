using System;

namespace IXRANEX.Utility
{
    /// <summary>
    /// Comparisons of layout doubles within a small relative tolerance, and the system DPI scale
    /// (1.0 at 96 dpi).
    /// </summary>
    public static class DoubleUtil
    {
        // Smallest double such that 1.0 + DBL_EPSILON != 1.0.
        private const double DBL_EPSILON = 2.2204460492503131e-016;

        private static double dpiScaleX;
        private static double dpiScaleY;

        public static bool AreClose(double value1, double value2)
        {
            // Exact equality first also covers equal infinities, where the tolerance test below
            // would fail.
            if (value1 == value2)
            {
                return true;
            }
            // The tolerance grows with magnitude: 1000 and 1000 give about 2010 * 2.2e-16, roughly
            // 4.5e-13. The +10 keeps a floor near zero, and NaN is never close to anything.
            double eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * DBL_EPSILON;
            double delta = value1 - value2;
            return -eps < delta && eps > delta;
        }

        public static bool GreaterThan(double value1, double value2)
        {
            // A value only slightly larger, within the AreClose tolerance, does not count as
            // greater.
            return value1 > value2 && !AreClose(value1, value2);
        }

        public static bool IsZero(double value)
        {
            // Zero means smaller in magnitude than about 2.2e-15.
            return Math.Abs(value) < 10.0 * DBL_EPSILON;
        }

        public static bool IsNaN(double value)
        {
            return double.IsNaN(value);
        }

        public static double DpiScaleX
        {
            get
            {
                // A stored 0 means the DPI has not been read yet; both axes are read together.
                if (dpiScaleX == 0)
                {
                    ReadDpi();
                }
                return dpiScaleX;
            }
        }

        public static double DpiScaleY
        {
            get
            {
                if (dpiScaleY == 0)
                {
                    ReadDpi();
                }
                return dpiScaleY;
            }
        }

        private static void ReadDpi()
        {
            // The Graphics for the null window handle is the screen's, so this is the system DPI,
            // read once and cached.
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                // 144 dpi gives a scale of 1.5.
                dpiScaleX = graphics.DpiX / 96.0;
                dpiScaleY = graphics.DpiY / 96.0;
            }
        }
    }
}
