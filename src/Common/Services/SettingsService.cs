/*
 * Keeps the selected UI language as a display-name key, saves it through the settings base service
 * and maps it to a culture name. Changing the language sets the translator's culture first, then
 * stores the key and sends a localization-changed notification.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Resources;

namespace welbeTra.Core.Common.Services
{
    public class SettingsService : ISettingsService
    {
        private readonly ISettingsBaseService _settingsBaseService;
        private readonly IInternalNotificationHubService _internalNotificationHubService;
        private string _currentCultureInfoKeyKey;
        private Dictionary<string, string> _cultures;

        public SettingsService(
            ISettingsBaseService settingsBaseService,
            IInternalNotificationHubService internalNotificationHubService)
        {
            _settingsBaseService = settingsBaseService;
            _internalNotificationHubService = internalNotificationHubService;

            // When no value is stored, the Ukrainian key is the default.
            _currentCultureInfoKeyKey = _settingsBaseService.Get<string>("Українська", "CurrentCultureInfoKey");
        }

        public string CurrentCultureInfoKey
        {
            get => _currentCultureInfoKeyKey;
            // Only ChangeLanguage assigns this, and each assignment saves the key and notifies
            // listeners.
            private set
            {
                _currentCultureInfoKeyKey = value;
                _settingsBaseService.Set<string>(value, "CurrentCultureInfoKey");
                _internalNotificationHubService.LocalizationChanged(value);
            }
        }

        /// <summary>
        /// Built once on first use; its keys are what Languages lists and what ChangeLanguage
        /// accepts.
        /// </summary>
        private Dictionary<string, string> Cultures => _cultures
            ?? (_cultures = new Dictionary<string, string>
            {
                { "Русский", "ru-RU" },
                { "Українська", "uk-UA" }
            });

        /// <summary>
        /// For example, the key "Русский" gives "ru-RU".
        /// </summary>
        public string CurentCultureInfo => Cultures[CurrentCultureInfoKey];

        public System.Collections.Generic.List<string> Languages => Cultures.Select(x => x.Key).ToList();

        public void ChangeLanguage(string key)
        {
            // Picking the current language again returns early, so nothing is saved and no
            // notification is sent.
            if (key == CurrentCultureInfoKey)
                return;

            // An unknown key is ignored, leaving the culture and the stored setting unchanged.
            if (!Cultures.TryGetValue(key, out var value))
                return;

            // The culture is set before the property setter sends its notification, so listeners
            // already see the new culture.
            Translator.CultureInfo = new CultureInfo(value);
            CurrentCultureInfoKey = key;
        }
    }
}
