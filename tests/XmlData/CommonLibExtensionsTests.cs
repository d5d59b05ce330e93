/*
 * Checks the name-based property extensions on two kinds of target: a plain object reached through
 * a dotted path, where text is converted to the int property, and a dynamic object, where only
 * members added beforehand keep a value.
 */
using Apps.Data;
using Xunit;

namespace Tests.XmlData
{
    public class CommonLibExtensionsTests
    {
        public class Inner
        {
            public int Count { get; set; }
        }

        public class Outer
        {
            public Inner Inner { get; } = new Inner();
        }

        [Fact]
        public void ADottedPathIsWalkedAndTextIsConvertedToThePropertyType()
        {
            var target = new Outer();

            target.SetPropertyValueByName("Inner.Count", "12");

            Assert.Equal(12, target.Inner.Count);
            Assert.Equal(12, target.GetPropertyValueByName("Inner.Count"));
        }

        [Fact]
        public void ADynamicObjectTakesTheValueThroughItsMemberBinder()
        {
            var target = new DefaultDynamicObject();
            target.AddProperty("Score", 1);

            target.SetPropertyValueByName("Score", 5);
            // An unknown name is expected to be ignored rather than added, so reading it back
            // yields null.
            target.SetPropertyValueByName("Unknown", 7);

            Assert.Equal(5, target.GetValue("Score"));
            Assert.Null(target.GetValue("Unknown"));
        }
    }
}
