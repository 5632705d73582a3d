/*
 * Switches Translator's static CultureInfo between Ukrainian and Russian and checks that one key
 * yields different translated texts. An unknown key comes back as the key itself. The shared
 * static culture is saved first and restored in finally, even when an assertion fails.
 */
using System.Globalization;
using welbeTra.Core.Resources;
using Xunit;

namespace welbeTra.Core.Tests
{
    public class TranslatorTests
    {
        [Fact]
        public void Texts_follow_the_chosen_language_and_a_key_without_text_gives_the_key()
        {
            var saved = Translator.CultureInfo;
            try
            {
                Translator.CultureInfo = new CultureInfo("uk-UA");
                var ukrainian = Translator.GetText("invalid_credentials");
                Translator.CultureInfo = new CultureInfo("ru-RU");
                var russian = Translator.GetText("invalid_credentials");

                Assert.NotEqual("invalid_credentials", ukrainian);
                Assert.NotEqual(ukrainian, russian);
                Assert.Equal("NoSuchKey", Translator.GetText("NoSuchKey"));
            }
            finally
            {
                Translator.CultureInfo = saved;
            }
        }
    }
}
