/*
 * Validates text typed into a numeric field as a WPF ValidationRule. It parses the string to a
 * double, then checks it against the Minimum and Maximum of the attached NumericControl, and also
 * against MinValue and MaxValue when that control's IsNeedCheckExtremumByXML is set. Container
 * must be set before validation runs.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using LanvoTo.ListView;

namespace Apps.XmlUI.ParamTabControl
{
    public class RangeRule : ValidationRule
    {
        /// <summary>
        /// Supplies the bounds; while it is null, Validate rejects every input.
        /// </summary>
        public NumericControl Container { get; set; }
        public RangeRule()
        {
        }
        public override ValidationResult Validate(object value,
            CultureInfo cultureInfo)
        {
            if (Container != null)
            {
                double result = 0;
                try
                {
                    // Empty text skips parsing, so result stays 0 and is range-checked as zero;
                    // with Minimum 1, empty text fails.
                    if (((string)value).Length > 0)
                        result = double.Parse((String)value);

                    // Parsed NaN or infinity values are sent to the same failure path as illegal
                    // characters.
                    if (Double.IsNaN(result) || Double.IsInfinity(result))
                    {
                        throw new Exception("not a number");
                    }
                }
                catch (Exception e)
                {
                    // A parse failure, a non-string value or a null value all end here, so
                    // Validate returns a result instead of throwing.
                    return new ValidationResult(false, "Illegal characters or " + e.Message);
                }

                // Both bound pairs must hold when IsNeedCheckExtremumByXML is true; with Minimum
                // 0, Maximum 100 and MinValue 10, the value 5 is rejected.
                if ((result < Container.Minimum || result > Container.Maximum) ||
                    Container.IsNeedCheckExtremumByXML && (result < Container.MinValue || result > Container.MaxValue))
                {
                    return new ValidationResult(false,
                     "Please enter an age in the range: " + Container.Minimum + " - " + Container.Maximum + ".");
                }
                else
                {
                    return new ValidationResult(true, null);
                }
            }
            else
            {
                return new ValidationResult(false, "Container is null");
            }
        }
    }
}
