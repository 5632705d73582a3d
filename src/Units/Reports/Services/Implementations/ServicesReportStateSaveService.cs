/*
 * Keeps a ServicesReportState in the settings store under the key ServicesReportState. The
 * constructor loads it once, callers read or replace ReportState, and SaveState writes the current
 * object back.
 */
using welbeTra.Core.Units.Reports.Models;
using welbeTra.Core.Units.Reports.Services.Abstractions;

namespace welbeTra.Core.Units.Reports.Services.Implementations
{
    public class ServicesReportStateSaveService : IReportStateService<ServicesReportState>
    {
        private readonly PlatformAbstractions.ISettingsBaseService _settingsBaseService;
        private ServicesReportState _reportState;

        public ServicesReportStateSaveService(PlatformAbstractions.ISettingsBaseService settingsBaseService)
        {
            _settingsBaseService = settingsBaseService;
            // Loaded only here, so later changes reach the store only through SaveState; this key
            // must match the one SaveState writes.
            _reportState = _settingsBaseService.Get<ServicesReportState>(key: "ServicesReportState");
        }

        public ServicesReportState ReportState { get => _reportState; set => _reportState = value; }

        public void SaveState()
        {
            // Writes whatever ReportState holds at the time of the call, including null if it was
            // set to null.
            _settingsBaseService.Set(ReportState, "ServicesReportState");
        }
    }
}
