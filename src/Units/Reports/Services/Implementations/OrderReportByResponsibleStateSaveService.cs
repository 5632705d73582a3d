/*
 * Keeps an OrderReportByResponsibleState in memory, loading it from settings once when constructed
 * and writing it back only when SaveState is called.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Helpers;
using welbeTra.Core.Common.Network;
using welbeTra.Core.Units.Reports.Models;
using welbeTra.Core.Units.Reports.Services.Abstractions;

namespace welbeTra.Core.Units.Reports.Services.Implementations
{
    public class OrderReportByResponsibleStateSaveService : IReportStateService<OrderReportByResponsibleState>
    {
        private readonly ISettingsBaseService _settingsBaseService;
        private OrderReportByResponsibleState _reportState;

        public OrderReportByResponsibleStateSaveService(ISettingsBaseService settingsBaseService)
        {
            _settingsBaseService = settingsBaseService;
            // The type name serves as the key for both Get and Set, so what SaveState writes is
            // what the next instance loads.
            _reportState = _settingsBaseService.Get<OrderReportByResponsibleState>(null, nameof(OrderReportByResponsibleState));
        }

        /// <summary>
        /// Assigning here replaces only the in-memory copy; nothing is persisted until SaveState.
        /// </summary>
        public OrderReportByResponsibleState ReportState { get => _reportState; set => _reportState = value; }

        public void SaveState()
        {
            _settingsBaseService.Set(ReportState, nameof(OrderReportByResponsibleState));
        }
    }
}
