/*
 * Loads a financial list state from settings under one key and keeps it in memory. Changes made
 * through ListState stay in memory until SaveState writes them back under the same key the
 * constructor read.
 */
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Financial.Models;
using welbeTra.Core.Units.Financial.Services.Abstractions;

namespace welbeTra.Core.Units.Financial.Services.Implementations
{
	public class FinancialListStateSaveService: IFinancialListStateSaveService
	{
		private readonly ISettingsBaseService _settingsBaseService;

		private FinancialInfoListState _listState;

		public FinancialListStateSaveService(ISettingsBaseService settingsBaseService)
		{
			 _settingsBaseService = settingsBaseService;
			// The setting is read only here, so this instance never re-reads it later.
			_listState = _settingsBaseService.Get<FinancialInfoListState>(null, "FinancialInfoListState");
		}

		public FinancialInfoListState ListState
		{
			get => _listState;
			set => _listState = value;
		}

		public void SaveState()
		{
			_settingsBaseService.Set(ListState, "FinancialInfoListState");
		}
	}
}
