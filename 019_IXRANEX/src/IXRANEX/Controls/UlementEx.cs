/*
 * Rounds a layout length to whole device pixels for a given DPI scale.
 */
using System;
using System.Windows;
using IXRANEX.Utility;

namespace IXRANEX.Controls
{
    public static class UlementEx
    {
        public static double RoundLayoutValue(double value, double dpiScale)
        {
            double newValue;
            if (!DoubleUtil.AreClose(dpiScale, 1.0))
            {
                // E.g. 1.3 at scale 1.25 becomes 1.625, rounds to 2 and returns 1.6; a scale of 0
                // gives NaN, so value is returned unchanged.
                newValue = Math.Round(value * dpiScale) / dpiScale;
                if (DoubleUtil.IsNaN(newValue) || Double.IsInfinity(newValue) || DoubleUtil.AreClose(newValue, double.MaxValue))
                {
                    newValue = value;
                }
            }
            else
            {
                newValue = Math.Round(value);
            }
            return newValue;
        }
    }
}
