/*
 * Five report-state services follow one pattern, each bound to its own state type and settings
 * key. The constructor reads the stored state through ISettingsBaseService under that key. Callers
 * then read or replace ReportState in memory. SaveState writes the current object back under the
 * same key. Nothing reaches the settings store until SaveState is called, so edits made after
 * construction and before a save exist only in memory.
 */
using welbeTra.Core.Units.Reports.Services.Abstractions;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Reports.Models;

namespace welbeTra.Core.Units.Reports.Services.Implementations
{
    /// <summary>
    /// Uses the key "CashboxReportState" for both loading and saving.
    /// </summary>
    public class CashboxReportStateSaveService : IReportStateService<CashboxReportState>
    {
        private readonly ISettingsBaseService _settingsBaseService;
        /// <summary>
        /// Holds whatever the settings service returned at construction until a caller replaces it.
        /// </summary>
        private CashboxReportState _reportState;

        /// <summary>
        /// Assigning here does not persist anything; SaveState must follow for the change to be
        /// stored.
        /// </summary>
        public CashboxReportState ReportState { get => _reportState; set => _reportState = value; }

        public CashboxReportStateSaveService(ISettingsBaseService settingsBaseService)
        {
            _settingsBaseService = settingsBaseService;
            // The key must match the one in SaveState exactly, otherwise a saved state would never
            // be read back.
            _reportState = _settingsBaseService.Get<CashboxReportState>(null, "CashboxReportState");
        }

        public void SaveState()
        {
            // Writes the current ReportState, which may have been replaced through the setter,
            // under the same key it was loaded from.
            _settingsBaseService.Set(ReportState, "CashboxReportState");
        }
    }

    /// <summary>
    /// Same load-then-save flow as the cashbox service, under the key "CreditReportState".
    /// </summary>
    public class CreditReportStateSaveService : IReportStateService<CreditReportState>
    {
        private readonly ISettingsBaseService _settingsBaseService;
        private CreditReportState _reportState;

        public CreditReportState ReportState { get => _reportState; set => _reportState = value; }

        public CreditReportStateSaveService(ISettingsBaseService settingsBaseService)
        {
            _settingsBaseService = settingsBaseService;
            _reportState = _settingsBaseService.Get<CreditReportState>(null, "CreditReportState");
        }

        public void SaveState()
        {
            _settingsBaseService.Set(ReportState, "CreditReportState");
        }
    }

    /// <summary>
    /// Same flow, under the key "DebitCreditReportState".
    /// </summary>
    public class DebitCreditReportStateSaveService : IReportStateService<DebitCreditReportState>
    {
        private readonly ISettingsBaseService _settingsBaseService;
        private DebitCreditReportState _reportState;

        public DebitCreditReportState ReportState { get => _reportState; set => _reportState = value; }

        public DebitCreditReportStateSaveService(ISettingsBaseService settingsBaseService)
        {
            _settingsBaseService = settingsBaseService;
            _reportState = _settingsBaseService.Get<DebitCreditReportState>(null, "DebitCreditReportState");
        }

        public void SaveState()
        {
            _settingsBaseService.Set(ReportState, "DebitCreditReportState");
        }
    }

    /// <summary>
    /// Same flow, under the key "DiscountTypesReportState".
    /// </summary>
    public class DiscountTypesReportSaveService : IReportStateService<DiscountTypesReportState>
    {
        private readonly ISettingsBaseService _settingsBaseService;
        private DiscountTypesReportState _reportState;

        public DiscountTypesReportState ReportState { get => _reportState; set => _reportState = value; }

        public DiscountTypesReportSaveService(ISettingsBaseService settingsBaseService)
        {
            _settingsBaseService = settingsBaseService;
            _reportState = _settingsBaseService.Get<DiscountTypesReportState>(null, "DiscountTypesReportState");
        }

        public void SaveState()
        {
            _settingsBaseService.Set(ReportState, "DiscountTypesReportState");
        }
    }

    /// <summary>
    /// Same flow, under the key "DoctorReportState".
    /// </summary>
    public class DoctorReportStateSaveService : IReportStateService<DoctorReportState>
    {
        private readonly ISettingsBaseService _settingsBaseService;
        private DoctorReportState _reportState;

        public DoctorReportState ReportState { get => _reportState; set => _reportState = value; }

        public DoctorReportStateSaveService(ISettingsBaseService settingsBaseService)
        {
            _settingsBaseService = settingsBaseService;
            _reportState = _settingsBaseService.Get<DoctorReportState>(null, "DoctorReportState");
        }

        public void SaveState()
        {
            _settingsBaseService.Set(ReportState, "DoctorReportState");
        }
    }
}
