using welbeTra.Core.Units.Discounts.Models;
using welbeTra.Core.Units.Orders.Models;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Orders.Services.Abstractions
{
	/// <summary>
	/// Сервис, считающий скидки
	/// </summary>
	public interface IDiscountCounterService
	{
		/// <summary>
		/// Расчитывает для списка услуг в заказе цену со скидкой
		/// </summary>
		/// <param name="discount">Скидка</param>
		/// <param name="orderServices">Список услуг в заказе</param>
		/// <param name="departmentId">Идентификатор отделения</param>
		/// <returns>Список услуг с ценой со скидкой</returns>
		Task<List<OrderServicePOCO>> CalculateOrderServicesDiscount(OrderComplexDiscount discount, List<OrderServicePOCO> orderServices, string departmentId);

		/// <summary>
		/// Расчитывает для одной услуги в заказе цену со скидкой
		/// </summary>
		/// <param name="discount">Скидка</param>
		/// <param name="orderService">Услуга в заказе</param>
		/// <param name="departmentId">Идентификатор отделения</param>
		/// <returns>Услуга в заказе с ценой со скидкой</returns>
		Task<OrderServicePOCO> CalculteOrderServiceDiscount(OrderComplexDiscount discount, OrderServicePOCO orderService, string departmentId);
	}
}
