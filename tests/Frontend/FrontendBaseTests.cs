/*
 * Tests the Frontend.Base helpers. XmlParser turns a legacy Object/Property layout into XAML for
 * the WPF controls. The toString extension formats numbers with printf-like patterns, the Resource
 * converters map names to enums with fallbacks, and paths are looked up through ServerManager with
 * a cache. Tests that change the thread culture restore it in finally. DataSourceHelperTests hands
 * ServerManager a delegate over a static list, so replacing the list changes what a reload sees.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Frontend.Base;
using Frontend.Base.Interface;
using Frontend.Base.UpgradeCore;
using Frontend.Base.Utility;
using Xunit;

namespace Tests.Frontend
{
    public class XmlParserTests
    {
        /// <summary>
        /// Appended to every legacy type name, giving the type attribute the assembly-qualified
        /// form of a legacy file.
        /// </summary>
        private const string Suffix = ", FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        /// <summary>
        /// The XML namespace every converted control element is expected to carry.
        /// </summary>
        private static readonly XNamespace Controls = "clr-namespace:FrontendUI.WPF.Controls;assembly=FrontendUI.WPF";

        /// <summary>
        /// Builds a legacy Object element. Its content may be Property elements or nested Objects.
        /// </summary>
        private static XElement Obj(string type, params object[] content)
        {
            return new XElement("Object", new XAttribute("type", "FrontedUI.Controls." + type + Suffix), content);
        }

        private static XElement Prop(string name, object value)
        {
            return new XElement("Property", new XAttribute("name", name), value);
        }

        /// <summary>
        /// A table column as base64 of its XML, the form the legacy Columns items hold.
        /// </summary>
        private static string Column(string name, string type, string path)
        {
            var xml = $"<DataColumnItem><Name>{name}</Name><ValueType>{type}</ValueType><BindingPath>{path}</BindingPath></DataColumnItem>";
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(xml));
        }

        [Fact]
        public void LegacyLayoutBecomesXamlWithMappedControlsColoursAndMargins()
        {
            // The Label's named colour and the TableControl's unreadable Location are here to
            // check that such values are dropped.
            var legacy = new XDocument(Obj("RootControl",
                Prop("Title", "Main"), Prop("BackColor", "#102030"), Prop("Size", "800, 600"),
                Obj("Label", Prop("Location", "10, 20"), Prop("Text", "Width"), Prop("ForeColor", "Red")),
                Obj("OKNGControl", Prop("Location", "5,6"),
                    Prop("OKStyle", new object[] { Prop("FontColor", "#12AB34"), Prop("DisplayText", "Good") }),
                    Prop("NGStyle", new object[] { Prop("DisplayText", "Bad") })),
                Obj("TableControl", Prop("Location", "bad"),
                    Prop("Columns", new object[] { new XElement("Item", Column("Len", "float", "P+1+Len")) }))));

            var parser = new XmlParser();
            // A document whose root is Object is treated as legacy and so needs upgrading.
            Assert.True(parser.Obsolete(legacy));
            XDocument xaml = parser.UpgradeToXAML(legacy, out string info);
            // An empty info string: nothing in this layout produced a message.
            Assert.Equal(string.Empty, info);

            // Reparsed from text, so the namespace declarations are checked as they are written
            // out.
            XElement root = XDocument.Parse(xaml.ToString()).Root;
            Assert.Equal(Controls + "Root", root.Name);
            Assert.Equal("http://schemas.openxmlformats.org/markup-compatibility/2006", root.Attribute(XNamespace.Xmlns + "mc").Value);
            Assert.Equal("Main", (string)root.Attribute("Title"));
            Assert.Equal("#102030", (string)root.Attribute("Background"));
            Assert.Equal("800, 600", (string)root.Attribute("Size"));

            // Children come out in reverse order.
            Assert.Equal(new[] { "TableControl", "OKNGControl", "Label" }, root.Elements().Select(e => e.Name.LocalName).ToArray());

            XElement label = root.Element(Controls + "Label");
            // Location "10, 20" becomes the left and top of a Margin "10,20,0,0".
            // HorizontalAlignment Left makes the margin count from the left edge.
            Assert.Equal("10,20,0,0", (string)label.Attribute("Margin"));
            Assert.Equal("Left", (string)label.Attribute("HorizontalAlignment"));
            Assert.Equal("Width", (string)label.Attribute("Text"));
            Assert.Null(label.Attribute("Foreground")); // a named colour is dropped

            XElement okng = root.Element(Controls + "OKNGControl");
            Assert.Equal("5,6,0,0", (string)okng.Attribute("Margin"));
            // The OKStyle and NGStyle sub-properties flatten into prefixed attributes: FontColor
            // becomes OKForeColor, and DisplayText becomes OKContent or NGContent.
            Assert.Equal("#12AB34", (string)okng.Attribute("OKForeColor"));
            Assert.Equal("Good", (string)okng.Attribute("OKContent"));
            Assert.Equal("Bad", (string)okng.Attribute("NGContent"));

            XElement table = root.Element(Controls + "TableControl");
            Assert.Null(table.Attribute("Margin")); // an unreadable location is dropped
            // ColumnsData is base64 XML again, with the legacy Name element renamed ColumnName.
            XElement columns = XElement.Parse(Encoding.UTF8.GetString(Convert.FromBase64String((string)table.Attribute("ColumnsData"))));
            XElement column = columns.Elements().Single();
            Assert.Equal("Len", (string)column.Element("ColumnName"));
            Assert.Equal("float", (string)column.Element("ValueType"));
            Assert.Equal("P+1+Len", (string)column.Element("BindingPath"));
        }

        [Fact]
        public void OnlyAnObjectRootIsLegacy()
        {
            var parser = new XmlParser();
            // A root other than Object is not legacy.
            Assert.False(parser.Obsolete(XDocument.Parse("<Root/>")));
            // A stream that is not XML gives false rather than an exception.
            Assert.False(parser.Obsolete(new System.IO.MemoryStream(Encoding.UTF8.GetBytes("not xml"))));
        }
    }

    public class DecimalFormatterTests
    {
        [Fact]
        public void PatternsFormatDigitsAndUnknownPatternsFallBack()
        {
            // The culture is switched to invariant so decimal points print as '.', and the old
            // culture is restored in finally.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // %5d rounds 42.7 to 43 and zero-pads it to five integer digits.
                Assert.Equal("00043", 42.7.toString("%5d"));
                // %5.2f pads the integer part to five digits and keeps two decimals.
                Assert.Equal("00003.14", 3.14159.toString("%5.2f"));
                // %s and an unknown pattern such as "abc" both give the plain number text.
                Assert.Equal("3.14159", 3.14159.toString("%s"));
                Assert.Equal("0.5", 0.5.toString("abc"));
                Assert.Equal("7", 7.toString("%d"));
                Assert.Equal(1.5.toString("%10.10f"), 1.5.toString("%15.12f")); // both counts are capped at 10
                Assert.Equal("12", 12L.toString("%5d")); // only double, int and float take the pattern
                // Here GetValue formats the array's first element, 9, with Format.
                Assert.Equal("00009", new Formatter { Format = "%5d" }.GetValue(new[] { 9, 4 }));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void StringPatternIsCultureFreeWhileNumberPatternsFollowTheCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses ',' as the decimal separator, which exposes which patterns follow the
            // culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("2.5", 2.5.toString("%s"));
                // %2.2f follows the culture's separator, while %s above still prints '.'.
                Assert.Equal("02,50", 2.5.toString("%2.2f"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }

    public class ResourceTests
    {
        [Fact]
        public void TypeNamesConvertBothWaysAndUnknownNamesFallBack()
        {
            // "floatType" maps to the enum and back to "float". An unknown value-type name such as
            // "double" falls back to stringType.
            Assert.Equal("float", Resource.EnumValueTypeConvertsToString(Resource.StringToEnumValueTypeConverts("floatType")));
            Assert.Equal(Resource.EnumValueType.intType, Resource.StringToEnumValueTypeConverts("int"));
            Assert.Equal(Resource.EnumValueType.stringType, Resource.StringToEnumValueTypeConverts("double"));
            Assert.Equal(Resource.CommandType.ParameterReset, Resource.StringToCommandTypeConverts(Resource.CommandTypeConvertsToString(Resource.CommandType.ParameterReset)));
            // A null command name falls back to ParameterConfiguration.
            Assert.Equal(Resource.CommandType.ParameterConfiguration, Resource.StringToCommandTypeConverts(null));
            Assert.Equal(Resource.Pattern.floatType, Resource.StringToPatternTypeConverts("float"));
            // Unknown pattern names fall back to intType, unlike the value-type fallback.
            Assert.Equal(Resource.Pattern.intType, Resource.StringToPatternTypeConverts("double"));
        }
    }

    public class DataSourceHelperTests
    {
        /// <summary>
        /// Static, so the delegate given to InitServer reads whichever list is assigned when
        /// sources are reloaded.
        /// </summary>
        private static List<ToolFunctionSourceModle> sources = new List<ToolFunctionSourceModle>();

        private static ToolFunctionSourceModle Tool(string address, params FunctionInfo[] infos)
        {
            return new ToolFunctionSourceModle { strPubAddress = address, DataSources = infos };
        }

        [Fact]
        public void SourceIsFoundByPathAmongTheServersToolSourcesAndCacheIsRenewedOnReload()
        {
            var width = new FunctionInfo { strPubAddress = "P1", FilterName = "Width", Type = "int" };
            var height = new FunctionInfo { strPubAddress = "P1", FilterName = "Height", Type = "float" };
            sources = new List<ToolFunctionSourceModle> { Tool("P1", width, height) };
            // The server gets sources only through this delegate, so later reloads call it again.
            ServerManager.Instance.InitServer(() => sources);

            // A full path is address, a middle part and filter name, joined by '+'.
            Assert.Same(height, "P1+0+Height".FindDataSource());
            Assert.Equal(new IDataSource[] { width, height }, "P1".FindDataSourceByModuleAddress());
            // A path with only two parts, or an address with no tool, finds nothing and gives
            // null.
            Assert.Null("P1+Height".FindDataSource());
            Assert.Null("P2+0+Height".FindDataSource());

            var moved = new FunctionInfo { strPubAddress = "P1", FilterName = "Height", Type = "float" };
            sources = new List<ToolFunctionSourceModle> { Tool("P1", moved) };
            Assert.Same(height, "P1+0+Height".FindDataSource()); // cached until the sources are reloaded
            // Reloading calls the delegate again and rebuilds the cache, so the same path now
            // finds the new object.
            ServerManager.Instance.InitiSources();
            Assert.Same(moved, "P1+0+Height".FindDataSource());
        }
    }
}
