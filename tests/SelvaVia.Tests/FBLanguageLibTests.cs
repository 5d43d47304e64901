/*
 * Checks that Dict picks label text by language number (0 simplified, 1 traditional, 2 English, 3
 * Tibetan script). The choice is shared by every Dict object, and numbers outside the enum fall
 * back to traditional.
 */
using FBLanguageLib;
using Xunit;

namespace FBLanguageLib.Tests
{
    public class FBLanguageLibTests
    {
        [Fact]
        public void NewDictPicksTheLanguageOfEveryLabel()
        {
            var en = new Dict(2);
            Assert.Equal("Install", en.安装.InCurrentLanguage);
            Assert.Equal("Dictionary", en.词典.InCurrentLanguage);

            var chr = new Dict(1);
            Assert.Equal("安裝", chr.安装.InCurrentLanguage);
            // The language is shared: the first Dict's labels follow the second.
            Assert.Equal("詞典", en.词典.InCurrentLanguage);
            Assert.Equal("ལྷུ་སྒྲིག", new Dict(3).安装.InCurrentLanguage);
            Assert.Equal("安装", new Dict(0).安装.InCurrentLanguage);
        }

        [Fact]
        public void ValueOutsideTheEnumReadsTraditionalAndDropsWrites()
        {
            var d = new Dict(7);
            Assert.Equal("幫助", d.帮助.InCurrentLanguage);

            var stc = new STC();
            // A write to an undefined enum value is dropped, and reading that value returns the
            // traditional entry.
            stc[(LanguageType)9] = "lost";
            stc[LanguageType.chr] = "kept";
            Assert.Equal("kept", stc[(LanguageType)9]);
        }

        [Fact]
        public void LabelKeysDropFullWidthCommas()
        {
            var d = new Dict(2);
            // The property name drops the full-width commas of the Chinese key.
            Assert.StartsWith("Setup is complete", d.安装完成稍后将自动关闭您也可以手动关闭.InCurrentLanguage);
        }
    }
}
