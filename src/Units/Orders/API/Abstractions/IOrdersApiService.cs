using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Units.Orders.DTO;
using welbeTra.Core.Units.Orders.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Orders.API.Abstractions
{
	/// <summary>
	/// Сервис апи - слоя для заказов
	/// </summary>
	public interface IOrdersApiService
	{
		/// <summary>
		/// Получить актуальные данные заказов
		/// </summary>
		/// <param name="updatedTimestamp">Timestamp последней синхронизации</param>
		Task<TryApiResult<GetOrdersResponse>> GetUpdatedOrders(long updatedTimestamp);

		/// <summary>
		/// Получить заказы по переданным их Id
		/// </summary>
		/// <param name="orderData">Входные данные</param>
		Task<TryApiResult<GetOrderResponse>> GetOrders(IEnumerable<string> orderData);

		/// <summary>
		/// Создать заказ
		/// </summary>
		/// <param name="addOrderData">Входные данные запроса</param>
		Task<TryOfflineApiResult<AddOrderResponse>> SaveOrder(Order addOrderData);

		/// <summary>
		/// Отредактировать заказ
		/// </summary>
		/// <param name="editOrderData">Входные данные запроса</param>
		Task<TryOfflineApiResult<EditOrderResponse>> ProceedOrder(Order editOrderData);

		/// <summary>
		/// Выполнить поиск заказов
		/// </summary>
		/// <param name="query">Строка поиска</param>
		Task<TryApiResult<GetOrdersResponse>> SearchOrders(string query);

		/// <summary>
		/// Удалить заказы
		/// </summary>
		/// <param name="ids">Список идентификаторов заказов для удаления</param>
		Task<TryApiResult<ResponseStatus>> DeleteOrders(IEnumerable<string> ids);

		/// <summary>
		/// Обновить штрих - код заказа
		/// </summary>
		/// <param name="orderId">Входные данные запроса</param>
		/// <param name="barcode">Штрих - код</param>
		Task<TryOfflineApiResult<AddOrderResponse>> UpdateOrderBarcode(string orderId, long barcode);

		/// <summary>
		/// Обновить врача заказа
		/// </summary>
		Task<TryApiResult<AddOrderResponse>> UpdateOrderDoctor(string orderId, string doctorId);

		/// <summary>
		/// Получить кол - во компонентов в закэшированных услугах
		/// </summary>
		Task<TryApiResult<GetPreanalyticsResponse>> GetPreanalytics(string departmentId,
			List<string> serviceCodes);
	}
}
