using welbeTra.Core.Common.Entities;
using welbeTra.Core.Common.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.Models
{
	/// <summary>
	/// Тип статуса заказа
	/// </summary>
	[JsonConverter(typeof(EnumDescriptionTypeConverter))]
	public enum OrderStatuses
	{
		/// <summary>
		/// Новый
		/// </summary>
		[LocalizedDescription("OrderStatus0")]
		NewOrder,

		/// <summary>
		/// Сохранен
		/// </summary>
		[LocalizedDescription("OrderStatus1")]
		SavedOrder,

		/// <summary>
		/// Проведён
		/// </summary>
		[LocalizedDescription("OrderStatus2")]
		ProceededOrder,

		/// <summary>
		/// Закрыт
		/// </summary>
		[LocalizedDescription("OrderStatus3")]
		CompletedOrder,

		/// <summary>
		/// Неверный штрих - код[в лаборатории пожелали тоже называть Закрытым]
		/// </summary>
		[LocalizedDescription("OrderStatus4")]
		BarcodeFix,

		/// <summary>
		/// Отменён
		/// </summary>
		[LocalizedDescription("OrderStatus5")]
		CanceledOrder
	}
}
