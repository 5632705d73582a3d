/*
 * Current culture key and culture strings, the list of available languages, and a switch by key.
 */
using System.Collections.Generic;

namespace welbeTra.Core.Common.Abstractions
{
    public interface ISettingsService
    {
        string CurrentCultureInfoKey { get; }
        string CurentCultureInfo { get; }

        void ChangeLanguage(string key);

        List<string> Languages { get; }
    }
}
