/*
 * Pins down RegexCheckHelper's rules: which characters and lengths a name may have, and that an
 * image path with an accepted extension gets its folder created, while other extensions and paths
 * with no folder are refused.
 */
using System;
using System.IO;
using Apps.Data.Common;
using Xunit;

namespace Tests.XmlData
{
    public class RegexCheckHelperTests
    {
        [Theory]
        [InlineData("相机_Camera1", true)]
        [InlineData("a b", false)]
        [InlineData("a-b", false)]
        [InlineData("", false)]
        public void NameCharCheckAcceptsLettersDigitsUnderscoreAndCjkOnly(string name, bool expected)
        {
            Assert.Equal(expected, RegexCheckHelper.NameCharCheck(name));
        }

        [Fact]
        public void NameLengthCheckAllowsAtMost32Characters()
        {
            // Length counts characters, so 32 CJK characters still pass.
            Assert.True(RegexCheckHelper.NameLengthCheck(new string('图', 32)));
            Assert.False(RegexCheckHelper.NameLengthCheck(new string('a', 33)));
        }

        [Fact]
        public void ImagePathCheckCreatesTheFolderOfAnImagePath()
        {
            string dir = Path.Combine(Path.GetTempPath(), "regex-" + Guid.NewGuid().ToString("N"), "sub");
            try
            {
                Assert.True(RegexCheckHelper.ImagePathCheck(Path.Combine(dir, "a.png")));
                Assert.True(Directory.Exists(dir));
            }
            finally
            {
                // Deletes the uniquely named parent rather than sub, so both folders the check
                // created are removed.
                Directory.Delete(Path.GetDirectoryName(dir), true);
            }
        }

        [Fact]
        public void ImagePathCheckRefusesOtherExtensionsAndBareNames()
        {
            Assert.False(RegexCheckHelper.ImagePathCheck(Path.Combine(Path.GetTempPath(), "a.gif")));
            Assert.False(RegexCheckHelper.ImagePathCheck("a.jpg"));
        }
    }
}
