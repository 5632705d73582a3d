using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Financial.DTO;
using welbeTra.Core.Units.Financial.Models;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Financial.API.Abstractions
{
	/// <summary>
	/// Сервис апи-слоя для касс
	/// </summary>
	public interface ICashboxApiService
	{
		/// <summary>
		/// Получить список статей перемещения денег в зависимости от типа
		/// </summary>
		Task<TryApiResult<GetMoneyTransferArticlesResponse>> GetMoneyTransferArticles();

		/// <summary>
		/// Получить список касс
		/// </summary>
		Task<TryApiResult<GetCashboxesResponse>> GetCashboxes();

		/// <summary>
		/// Добавить запись перемещения денег в кассах
		/// </summary>
		/// <param name="moneyTransfer">Данные запроса</param>
		Task<TryApiResult<AddMoneyTransferResponse>> AddMoneyTransfer(MoneyTransfer moneyTransfer);

		/// <summary>
		/// Редактировать запись перемещения денег в кассах
		/// </summary>
		/// <param name="moneyTransfer">Данные запроса</param>
		Task<TryApiResult<EditMoneyTransferResponse>> EditMoneyTransfer(MoneyTransfer moneyTransfer);

		/// <summary>
		/// Получить список перемещений денег
		/// </summary>
		/// <param name="getMoneyTransferData">Данные запроса</param>
		/// <returns>Список перемещений денег</returns>
		Task<TryApiResult<GetMoneyTransfersResponse>> GetMoneyTransfers(GetMoneyTransferData getMoneyTransferData);

		/// <summary>
		/// Удалить перемещение денег
		/// </summary>
		/// <param name="moneyTransfer">Идентификатор перемещения для удаления</param>
		Task<TryApiResult<DeleteMoneyTransferResponse>> DeleteMoneyTransfer(MoneyTransfer moneyTransfer);
	}
}
