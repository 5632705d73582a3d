using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Financial.DTO;
using welbeTra.Core.Units.Financial.Models;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Financial.Services.Abstractions
{
	/// <summary>
	/// Сервис операций над записями перемещения денег в кассах
	/// </summary>
	public interface IMoneyTransferOperationService
	{
		/// <summary>
		/// Список перемещений денег
		/// </summary>
		MoneyTransferListPOCO MoneyTransferList { get; set; }

		/// <summary>
		/// Инициализировать данные
		/// </summary>
		Task Initialize();

		/// <summary>
		/// Применить фильтры
		/// </summary>
		/// <param name="data">Данные для фильтров</param>
		Task<TryResult<string>> ApplyFilter(GetMoneyTransferData data);

		/// <summary>
		/// Подгрузить еще данные
		/// </summary>
		/// <param name="data">Данные для запроса на подгрузку</param>
		Task<TryResult<int>> LoadMore(GetMoneyTransferData data);

		/// <summary>
		/// Добавить запись перемещения денег в кассах
		/// </summary>
		/// <param name="moneyTransfer">Запись перемещения денег в кассах</param>
		Task<TryResult<string>> AddMoneyTransfer(MoneyTransfer moneyTransfer);

		/// <summary>
		/// Редактировать запись перемещения денег в кассах
		/// </summary>
		/// <param name="moneyTransfer">Запись перемещения денег в кассах</param>
		Task<TryResult<string>> EditMoneyTransfer(MoneyTransfer moneyTransfer);

		/// <summary>
		/// Удалить перемещение денег
		/// </summary>
		/// <param name="moneyTransfer">Идентификатор записи перемещения денег для удаления</param>
		Task<TryResult<string>> DeleteMoneyTransfer(MoneyTransfer moneyTransfer);
	}
}
