using welbeTra.Core.Units.OrderRefunds.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.OrderRefunds.Services.Abstractions
{
	/// <summary>
	/// Сервис получения данных из кэша для возвратов по заказам
	/// </summary>
	public interface IOrderRefundCacheService
	{
		/// <summary>
		/// Получить возврат по заказу из кэша по идентификатору
		/// </summary>
		/// <param name="orderRefundId">Идентификатор возврата по заказу</param>
		Task<OrderRefundEntity> GetOrderRefund(string orderRefundId);

		/// <summary>
		/// Возвращает список возвратов по заказу, поддерживает пагинацию
		/// </summary>
		/// <param name="offset">смещение</param>
		/// <param name="limit">лимит возвратов по заказу на страницу</param>
		Task<List<OrderRefundEntity>> GetOrderRefunds(int offset, int limit = 20);
	}
}
