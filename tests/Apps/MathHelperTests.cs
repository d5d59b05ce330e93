/*
 * Checks the MathHelper classifiers for parameter text: signed integer and float forms, a combined
 * number test, a constant-name test, and the subscription form. A subscription is an ID, a space,
 * Module.Output, then exactly one bracketed index. Each case is a single call whose boolean result
 * is compared with the expected value.
 */
using Apps.XmlParser;
using Xunit;

namespace Tests.Apps
{
    /// <summary>
    /// The subscription text of a parameter is classified before it is bound: a constant, or a
    /// module output "ID Module.Output" with an index.
    /// </summary>
    public class MathHelperTests
    {
        /// <summary>
        /// A leading '+' or '-' is accepted, but any other leading character, or a decimal point,
        /// stops the text counting as an int.
        /// </summary>
        [Theory]
        [InlineData("+12", true)]
        [InlineData("-3", true)]
        [InlineData("|5", false)]
        [InlineData("1.5", false)]
        public void IsInt(string text, bool expected)
        {
            Assert.Equal(expected, MathHelper.IsInt(text));
        }

        /// <summary>
        /// A trailing point with no digits after it still counts as a float, while any trailing
        /// letter does not.
        /// </summary>
        [Theory]
        [InlineData("-2.25", true)]
        [InlineData("5.", true)]
        [InlineData("|2.5", false)]
        [InlineData("2.5a", false)]
        public void IsFloat(string text, bool expected)
        {
            Assert.Equal(expected, MathHelper.IsFloat(text));
        }

        /// <summary>
        /// Number accepts a point with no digits before it. It rejects a second point, a doubled
        /// sign and exponent notation, and gives false rather than throwing on null.
        /// </summary>
        [Theory]
        [InlineData("-.5", true)]
        [InlineData("42", true)]
        [InlineData("1.2.3", false)]
        [InlineData("--5", false)]
        [InlineData("1e5", false)]
        [InlineData(null, false)]
        public void IsNumber(string text, bool expected)
        {
            Assert.Equal(expected, MathHelper.IsNumber(text));
        }

        [Theory]
        [InlineData("abc_1", true)]
        [InlineData("3 Blob.Area", false)]
        public void IsConst(string text, bool expected)
        {
            Assert.Equal(expected, MathHelper.IsConst(text));
        }

        /// <summary>
        /// The index may be empty, a literal integer or another "ID Module.Output". The text is
        /// refused when the ID is missing or negative, the brackets are missing, a second bracket
        /// pair follows, or the index is not numeric.
        /// </summary>
        [Theory]
        [InlineData("TRIGGER_STRING[]", true)]
        [InlineData("3 Motor.Speed[]", true)]
        [InlineData("3 Motor.Speed[2]", true)]
        [InlineData("3 Motor.Speed[5 Loop.LoopIndex]", true)]
        [InlineData("3 Motor.Speed[4 Axis.Pos]", true)]
        [InlineData("3 Motor.Speed[x]", false)]
        [InlineData("3 Motor.Speed", false)]
        [InlineData("3 Motor.Speed[1][2]", false)]
        [InlineData("Motor.Speed[2]", false)]
        [InlineData("-1 Motor.Speed[2]", false)]
        public void IsSubscribeString(string text, bool expected)
        {
            Assert.Equal(expected, MathHelper.IsSubscribeString(text));
        }
    }
}
