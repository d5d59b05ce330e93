using System.Windows;
using System.Windows.Controls;

namespace LanvoTo.ListView
{
    /// <summary>
    /// Text box for a number, with the range a RangeRule checks it against.
    /// </summary>
    public class NumericControl : TextBox
    {
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(NumericControl), new PropertyMetadata(double.MinValue));
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(NumericControl), new PropertyMetadata(double.MaxValue));
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Whether MinValue/MaxValue (the limits given by the parameter XML) are checked as well.
        /// </summary>
        public bool IsNeedCheckExtremumByXML { get; set; }

        public double MinValue { get; set; } = double.MinValue;

        public double MaxValue { get; set; } = double.MaxValue;

        /// <summary>
        /// Writes the typed text to the bound source now.
        /// </summary>
        public void ForceUpdateSource()
        {
            GetBindingExpression(TextProperty)?.UpdateSource();
        }
    }
}
