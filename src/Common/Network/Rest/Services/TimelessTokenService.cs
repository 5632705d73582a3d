/*
 * Holds the timeless token in memory and persists it under the "TimelessToken" settings key,
 * loading it once at construction so reads never touch settings.
 */
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.PlatformAbstractions;

namespace welbeTra.Core.Common.Network.Rest.Services
{
    public class TimelessTokenService : ITimelessTokenService
    {
        private readonly ISettingsBaseService _settingsBaseService;

        private string _timelessToken;

        public TimelessTokenService(ISettingsBaseService settingsBaseService)
        {
            _settingsBaseService = settingsBaseService;

            _timelessToken = _settingsBaseService.Get<string>(null, "TimelessToken");
        }

        public string TimelessToken
        {
            get => _timelessToken;

            set
            {
                _timelessToken = value;

                // Null is stored as an empty string, while the in-memory value stays null until
                // the service is constructed again.
                _settingsBaseService.Set(value ?? string.Empty, "TimelessToken");
            }
        }
    }
}
