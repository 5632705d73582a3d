using welbeTra.Core.Units.Financial.Models;

namespace welbeTra.Core.Units.Financial.Services.Abstractions
{
	/// <summary>
	/// Сохранение состояния списка финансовых операций
	/// </summary>
	public interface IFinancialListStateSaveService
	{
		/// <summary>
		/// Состояние списка финансовых операций
		/// </summary>
		FinancialInfoListState ListState { get; set; }

		/// <summary>
		/// Сохранить состояние
		/// </summary>
		void SaveState();
	}
}
