/*
 * Turns printf-style format strings into .NET custom numeric formats. "%Nd" pads the integer part
 * to N digits, "%N.Mf" also fixes M decimals, and "%s" or no format prints the plain invariant
 * value; widths above MaxLen are capped at 10. Formatter pairs a value with such a format and, for
 * arrays, formats only the first element.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Frontend.Base.Utility
{
    public static class DecimalFormatter
    {
        public const int MaxLen = 10;  //保留小数如果超过10位，四舍五入应该保留10位，防止后面的位数对小数点前面的数据有影响

        private const string DefaultF = "0.###############";

        private const string DefaultD = "0";

        private const string DPattern = "^%\\d+d$";

        private const string FPattern = "^%\\d+\\.\\d+f$";

        private const string SPattern = "^%s$";

        private const string IntegerPattern = "\\d+";

        /// <summary>
        /// Returns every run of digits as an int, so "%5.2f" gives [5, 2]. With no digits it
        /// returns a single 0. A run too large for int makes int.Parse throw OverflowException.
        /// </summary>
        public static int[] GeInt(string input)
        {
            var matches = Regex.Matches(input, IntegerPattern);

            return matches.Count > 0 ? matches.Cast<object>().Select(match => int.Parse(match.ToString())).ToArray() : new int[1];
        }

        /// <summary>
        /// Only boxed double, int and float go through toString2. Other types, including decimal
        /// and long, use their own ToString and ignore the format. Null gives an empty string.
        /// </summary>
        public static string toString(this object value, string format)
        {
            if (null == value)
                return string.Empty;
            var type = value.GetType();
            if (type == typeof(double) || type == typeof(int) || type == typeof(float))
            {
                return Convert.ToDouble(value).toString2(format);
            }
            return value.ToString();
        }

        public static string toString2(this double value, string format)
        {
            var integer = DefaultD;
            var floating = DefaultF;
            if (string.IsNullOrEmpty(format) || Regex.IsMatch(format, SPattern))
                return value.ToString(CultureInfo.InvariantCulture);
            var matchD = Regex.Match(format, DPattern); //对于int类型数据统一使用%5d形式并过滤%f
            if (matchD.Length > 0)
            {
                // For "%3d" the mask is "000", so 7.6 prints as "008" and 1234 as "1234". "%0d"
                // keeps the default mask "0".
                var signIntegerLen = GeInt(matchD.Value)[0];
                if (signIntegerLen > MaxLen) signIntegerLen = MaxLen;
                if (signIntegerLen > 0)
                    integer = new string(Enumerable.Repeat('0', signIntegerLen).ToArray());
                return value.ToString(integer);
            }

            var matchF = Regex.Match(format, FPattern); //对于浮点数据统一使用%5.2f形式并过滤%d
            // Any pattern that matches neither form uses the default "0.###############", which
            // rounds to 15 decimals and keeps the leading zero of a value below one.
            if (matchF.Length == 0)
                return value.ToString($"{integer}{floating.Substring(1)}");

            var signs = GeInt(matchF.Value);

            if (signs.Length != 2)
                return value.ToString($"{integer}{floating}".Substring(1));

            // "%5.2f" builds "00000" + "0.00". Substring(1) then drops the zero of "0.00" to give
            // "00000.00", so 3.14159 prints as "00003.14".
            integer = new string(Enumerable.Repeat('0', signs[0] < MaxLen ? signs[0] : MaxLen).ToArray());
            floating = "0." + new string(Enumerable.Repeat('0', signs[1] < MaxLen ? signs[1] : MaxLen).ToArray());
            // A precision above 10 is cut to MaxLen, so "%5.20f" keeps only 10 decimals. This
            // ToString call has no culture argument, so the decimal separator follows the current
            // culture.
            return value.ToString($"{integer}{floating}".Substring(1));
        }
    }

    public class Formatter
    {
        public object Value { get; set; }
        public string Format { get; set; }

        public override string ToString() { return DecimalFormatter.toString(Value, Format); }

        /// <summary>
        /// Formats the argument, not the Value property. An InvalidValue or any non-array value
        /// returns its plain ToString without Format. An array returns its first element formatted
        /// with Format, and null or an empty array returns an empty string.
        /// </summary>
        public string GetValue(object value)
        {
            if (value is InvalidValue)
            {
                return value.ToString();
            }

            if (null != value && !(value is Array))
            {
                return value.ToString();
            }


            if (!(value is Array array)) return string.Empty;
            return array.Length == 0 ? string.Empty : array.GetValue(0).toString(Format);
        }
    }
}
