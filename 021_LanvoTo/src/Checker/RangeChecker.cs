/*
 * Validates a text value against a numeric range given as two parameters, and reports any failure
 * by throwing rather than by returning a result.
 */
using System;
using System.Globalization;

namespace VM.PcUI.Checker
{
    /// <summary>
    /// Checks that an entered value is a number inside [Params[0], Params[1]]; throws otherwise.
    /// </summary>
    public class RangeChecker
    {
        public void Check(object[] Params, string Value, string TargetName)
        {
            double minValue = Convert.ToDouble(Params[0], CultureInfo.InvariantCulture);
            double maxValue = Convert.ToDouble(Params[1], CultureInfo.InvariantCulture);
            double value;
            if (!double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new FormatException(TargetName + ": " + Value);
            }
            // Both bounds are inclusive. With Params {0, 10}, "10" passes and "10.5" throws, while
            // "1,5" has already failed the invariant-culture parse above.
            if (value < minValue || value > maxValue)
            {
                throw new ArgumentOutOfRangeException(TargetName, value, minValue + "~" + maxValue);
            }
        }
    }
}
