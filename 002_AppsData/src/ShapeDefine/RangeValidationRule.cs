/*
 * WPF validation rule that accepts input parsing as a float between MinValue and MaxValue
 * inclusive.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Apps.Data.ShapeDefine
{
    public class RangeValidationRule : ValidationRule
    {
        public int MinValue { get; set; } = 0;
        public int MaxValue { get; set; } = int.MaxValue;
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            float rotation = 0;
            // Parsing uses the current culture. With the default bounds, "12.5" passes, while "-1"
            // or "abc" fails.
            if (float.TryParse(value.ToString(), out rotation))
            {
                if (rotation >= this.MinValue && rotation <= this.MaxValue)
                {
                    return new ValidationResult(true, null);
                }
            }
            return new ValidationResult(false, "Validation Failed");
        }
    }
}
