/*
 * Checks how CultureInfoEx sets DisplayLanName: the two Chinese cultures get fixed names in any
 * letter case, other cultures get CultureInfo's NativeName, and a malformed name throws.
 */
using System.Globalization;
using Dragon;
using Xunit;

namespace Dragon.Tests
{
    public class CultureInfoExTests
    {
        [Theory]
        [InlineData("ZH-cn", "简体中文")]
        [InlineData("zh-tw", "繁體中文")]
        public void ChineseCulturesShowTheirFixedNames(string name, string displayName)
        {
            Assert.Equal(displayName, new CultureInfoEx(name).DisplayLanName);
        }

        [Fact]
        public void OtherCulturesShowTheirNativeName()
        {
            CultureInfoEx culture = new CultureInfoEx("en-US");

            Assert.Equal(new CultureInfo("en-US").NativeName, culture.DisplayLanName);
        }

        [Fact]
        public void AMalformedNameIsNoCulture()
        {
            // Assert.Throws passes only for exactly this exception type, not a subclass.
            Assert.Throws<CultureNotFoundException>(() => new CultureInfoEx("not a culture!"));
        }
    }
}
