using welbeTra.Core.Units.OrderRefunds.Entities;
using welbeTra.Core.Units.OrderRefunds.Models;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Payments.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.OrderRefunds.Services.Abstractions
{
	/// <summary>
	/// Операции над возвратами по заказам
	/// </summary>
	public interface IOrderRefundOperationService
	{
		/// <summary>
		/// Создаёт возврат по заказу, по возможности на сервере
		/// </summary>
		/// <param name="orderRefund">Данные возврата</param>
		/// <param name="payment">Данные платежа</param>
		/// <param name="orderServices">Данные услуг в заказе</param>
		Task CreateOrderRefund(OrderRefundEntity orderRefund, PaymentEntity payment,
			List<OrderServicePOCO> orderServices);

		/// <summary>
		/// Создаёт возврат по заявке с выезда, по возможности на сервере
		/// </summary>
		/// <param name="orderRefund">Данные возврата</param>
		/// <param name="orderServices">Данные услуг в заказе</param>
		Task CreateCalloutOrderRefund(CalloutOrderRefund orderRefund, List<OrderServicePOCO> orderServices);
	}
}
