/*
 * Holds a PatientsReportState in memory, read from settings once at construction and written back
 * only when SaveState is called.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Helpers;
using welbeTra.Core.Common.Network;
using welbeTra.Core.Units.Reports.Models;
using welbeTra.Core.Units.Reports.Services.Abstractions;

namespace welbeTra.Core.Units.Reports.Services.Implementations
{
    public class PatientsReportStateSaveService : IReportStateService<PatientsReportState>
    {
        private readonly ISettingsBaseService _settingsBaseService;
        private PatientsReportState _reportState;

        public PatientsReportStateSaveService(ISettingsBaseService settingsBaseService)
        {
            _settingsBaseService = settingsBaseService;
            // Loading and saving share the type name as key, so a new instance sees the last saved
            // state.
            _reportState = _settingsBaseService.Get<PatientsReportState>(null, nameof(PatientsReportState));
        }

        /// <summary>
        /// Replacing the state here does not persist it; call SaveState afterwards.
        /// </summary>
        public PatientsReportState ReportState { get => _reportState; set => _reportState = value; }

        public void SaveState()
        {
            _settingsBaseService.Set(ReportState, nameof(PatientsReportState));
        }
    }
}
