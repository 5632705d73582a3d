using welbeTra.Core.Units.OrderRefunds.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.OrderRefunds.Services.Abstractions
{
	/// <summary>
	/// Сервис синхронизации возвратов по заказу в БД
	/// </summary>
	public interface IOrderRefundEntitySyncService
	{
		/// <summary>
		/// Создает возвраты по заказу, если их нет или обновляет
		/// </summary>
		/// <param name="orderRefundEntities">Список возвратов по заказу</param>
		Task<List<OrderRefundEntity>> InsertOrUpdate(List<OrderRefundEntity> orderRefundEntities);

		/// <summary>
		/// Создает возвраты по заказу, которых еще нет или обновляет, игнорируя поле обновления
		/// </summary>
		/// <param name="orderRefundEntities">Список возвратов по заказу</param>
		Task<List<OrderRefundEntity>> InsertOrUpdateWithoutTime(List<OrderRefundEntity> orderRefundEntities);

		/// <summary>
		/// Удаляет возвраты по заказу по списку их Id
		/// </summary>
		/// <param name="orderRefundsIds">Список Id-ов возвратов по заказу</param>
		Task Delete(List<string> orderRefundsIds);
	}
}
