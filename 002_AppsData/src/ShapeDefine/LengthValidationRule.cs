/*
 * WPF validation rule that accepts text whose length lies between MinValue and MaxValue inclusive.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Apps.Data.ShapeDefine
{
    public class LengthValidationRule : ValidationRule
    {
        public int MinValue { get; set; } = 0;
        public int MaxValue { get; set; } = int.MaxValue;
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var val = value.ToString();
            // Whitespace-only input fails, but the length check uses the untrimmed string, so " ab
            // " counts as 4.
            if (!string.IsNullOrEmpty(val.Trim()))
            {
                if (val.Length >= MinValue && val.Length <= this.MaxValue)
                {
                    return new ValidationResult(true, null);
                }
            }
            return new ValidationResult(false, "Validation Failed");
        }
    }
}
