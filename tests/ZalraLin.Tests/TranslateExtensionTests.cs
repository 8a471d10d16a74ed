/*
 * Checks the translate markup extension with no service provider: a known key gives its text, an
 * unknown key comes back unchanged, and no key gives an empty string.
 */
using Xunit;
using ZalraLin.Localization;

namespace ZalraLin.Tests
{
    public class TranslateExtensionTests
    {
        [Fact]
        public void Gives_the_text_of_a_known_key_the_key_itself_when_unknown_and_empty_without_key()
        {
            Assert.Equal("Log in", new TranslateExtension { Text = "login_title" }.ProvideValue(null));
            Assert.Equal("no_such_key", new TranslateExtension { Text = "no_such_key" }.ProvideValue(null));
            Assert.Equal("", new TranslateExtension().ProvideValue(null));
        }
    }
}
