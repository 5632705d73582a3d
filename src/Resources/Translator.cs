using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace welbeTra.Core.Resources
{
    /// <summary>
    /// The interface texts. Each language is one data file, Strings.{culture}.json, built into the
    /// assembly; a key with no text in the current language gives the key itself.
    /// </summary>
    public static class Translator
    {
        private static readonly Dictionary<string, Dictionary<string, string>> Languages = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Ukrainian until the settings pick another language.
        /// </summary>
        public static CultureInfo CultureInfo { get; set; } = new CultureInfo("uk-UA");

        public static string GetText(string key)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            return Strings(CultureInfo.Name).TryGetValue(key, out var text) ? text : key;
        }

        private static Dictionary<string, string> Strings(string culture)
        {
            lock (Languages)
            {
                if (Languages.TryGetValue(culture, out var strings))
                    return strings;

                using (var stream = typeof(Translator).Assembly.GetManifestResourceStream($"welbeTra.Core.Resources.Strings.{culture}.json"))
                {
                    strings = stream == null
                        ? new Dictionary<string, string>()
                        : JsonConvert.DeserializeObject<Dictionary<string, string>>(new StreamReader(stream).ReadToEnd());
                }

                return Languages[culture] = strings;
            }
        }
    }
}
