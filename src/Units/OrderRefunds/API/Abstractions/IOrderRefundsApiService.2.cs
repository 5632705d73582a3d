using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.OrderRefunds.DTO;
using welbeTra.Core.Units.OrderRefunds.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.OrderRefunds.API.Abstractions
{
	/// <summary>
	/// Сервис апи - слоя для возвратов по заказам
	/// </summary>
	public interface IOrderRefundsApiService
	{
		/// <summary>
		/// Получить актуальные данные возвратов
		/// </summary>
		/// <param name="updatedTimestamp">Timestamp последней синхронизации</param>
		Task<TryApiResult<GetOrderRefundsResponse>> GetUpdatedOrderRefunds(long updatedTimestamp);

		/// <summary>
		/// Получить возвраты по переданным Id
		/// </summary>
		Task<TryApiResult<GetOrderRefundsResponse>> GetOrderRefunds(IEnumerable<string> ids);

		/// <summary>
		/// Получить возвраты по заказам
		/// </summary>
		Task<TryApiResult<GetOrderRefundsResponse>> GetOrderRefundsByOrders(IEnumerable<string> orderIds);

		/// <summary>
		/// Создать возврат по заказу
		/// </summary>
		/// <param name="orderRefund">Входные данные</param>
		Task<TryOfflineApiResult<AddOrderRefundResponse>> AddOrderRefund(OrderRefund orderRefund);

		/// <summary>
		/// Создать возврат по заявке с выезда
		/// </summary>
		/// <param name="orderRefund">Входные данные</param>
		Task<TryOfflineApiResult<AddOrderRefundResponse>> AddCalloutOrderRefund(CalloutOrderRefund orderRefund);
	}
}
