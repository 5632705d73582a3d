/*
 * Holds an OrderReportState in memory, read from settings in the constructor and persisted only on
 * an explicit SaveState call.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Helpers;
using welbeTra.Core.Common.Network;
using welbeTra.Core.Units.Reports.Models;
using welbeTra.Core.Units.Reports.Services.Abstractions;

namespace welbeTra.Core.Units.Reports.Services.Implementations
{
    public class OrderReportStateSaveService : IReportStateService<OrderReportState>
    {
        private readonly ISettingsBaseService _settingsBaseService;
        private OrderReportState _reportState;

        public OrderReportStateSaveService(ISettingsBaseService settingsBaseService)
        {
            _settingsBaseService = settingsBaseService;
            // Loads under the type name, the same key SaveState uses.
            _reportState = _settingsBaseService.Get<OrderReportState>(null, nameof(OrderReportState));
        }

        /// <summary>
        /// Changes made through this property stay in memory until SaveState runs.
        /// </summary>
        public OrderReportState ReportState { get => _reportState; set => _reportState = value; }

        public void SaveState()
        {
            _settingsBaseService.Set(ReportState, nameof(OrderReportState));
        }
    }
}
