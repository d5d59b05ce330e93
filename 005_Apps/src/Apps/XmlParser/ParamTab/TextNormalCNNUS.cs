/*
 * Text display parameter with a notifying font size and a margin string that MarginA turns into a
 * WPF Thickness on each read. Empty text maps to zero. A lone number becomes a uniform margin.
 * Exactly four comma-separated numbers map in left, top, right, bottom order. Every other input,
 * including parse failures, also maps to zero.
 */
using System;
using System.Linq;
using System.Globalization;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    ///   文本参数类
    /// </summary>
    public class TextNormalCNNUS : NameValueItem
    {
        // 字体大小
        public double FontSize = 12;

        public string Margin;
        public double FontSizeA
        {
            get
            {
                return FontSize;

            }
            set
            {
                FontSize = value;
                OnPropertyChanged("FontSizeA");
            }
        }

        /// <summary>
        /// Because the value is computed from Margin on demand without a notification, bindings
        /// pick up a changed string only when they re-read MarginA.
        /// </summary>
        public System.Windows.Thickness MarginA
        {
            get
            {
                return CovertStringToThickness(Margin);
            }
        }

        private System.Windows.Thickness CovertStringToThickness(string inputString)
        {
            try
            {
                if (string.IsNullOrEmpty(inputString))
                    return new System.Windows.Thickness(0.0, 0.0, 0.0, 0.0);

                // 1、单个值
                double doubleValue;
                // The whole string is tried as one number in the current culture before splitting,
                // so "8" becomes a margin of 8 on all four sides.
                if (double.TryParse(inputString, NumberStyles.Float, CultureInfo.CurrentCulture, out doubleValue))
                {
                    return new System.Windows.Thickness(doubleValue);
                }

                // 4个值
                else if (inputString.Contains(",") && inputString.Split(',').Count() == 4)
                {
                    // Trace: "0,4,0,4" gives Left 0, Top 4, Right 0, Bottom 4. A non-numeric part
                    // makes double.Parse throw.
                    string[] stringList = inputString.Split(',');
                    double valueOne = double.Parse(stringList[0]);
                    double valueTwo = double.Parse(stringList[1]);
                    double valueThree = double.Parse(stringList[2]);
                    double valueFour = double.Parse(stringList[3]);
                    return new System.Windows.Thickness(valueOne, valueTwo, valueThree, valueFour);
                }
                return new System.Windows.Thickness(0.0, 0.0, 0.0, 0.0);
            }
            catch (Exception ex)
            {
                // Conversion errors of any kind fall back to an all-zero margin.
                return new System.Windows.Thickness(0.0, 0.0, 0.0, 0.0);
            }
        }
    }
}
