/*
 * A whole-number parameter held as its decimal text, checked against a range before it is written.
 */
using Dorderix.Xml;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>A whole-number parameter within MinValue..MaxValue.</summary>
    public class Integer : NameValueItem
    {
        public int CurValue;

        public int DefaultValue;

        public int MinValue;

        /// <summary>
        /// With no maximum given, the limit is int.MaxValue.
        /// </summary>
        public int MaxValue = int.MaxValue;

        public int CurValueA
        {
            get { return CurValue; }
            set
            {
                if (CurValue != value)
                {
                    CurValue = value;
                    OnPropertyChanged("CurValueA");
                }
            }
        }

        public override string Value
        {
            get { return CurValueA.ToString(); }
            set { CurValueA = int.Parse(value); }
        }

        public override void Check(string value)
        {
            // Example: with MinValue 0 and MaxValue 10, "12" throws out of range and "abc" fails
            // to parse. SetParamUnitByZmq then puts CurValue back to DefaultValue.
            int v = int.Parse(value);
            if (v < MinValue || v > MaxValue)
                throw new System.ArgumentOutOfRangeException(Name, v, MinValue + "~" + MaxValue);
        }

        protected override void ReSetCurValueA()
        {
            CurValueA = DefaultValue;
        }
    }
}
