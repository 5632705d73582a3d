using welbeTra.Core.Common.Entities;
using welbeTra.Core.Common.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.Models
{
	/// <summary>
	/// Тип заказа
	/// </summary>
	[JsonConverter(typeof(EnumDescriptionTypeConverter))]
	public enum OrderTypes
	{
		/// <summary>
		/// Услуга
		/// </summary>
		[LocalizedDescription("OrderType0")]
		Service,

		/// <summary>
		/// Продажа
		/// </summary>
		[LocalizedDescription("OrderType1")]
		Sell,

		/// <summary>
		/// Повторы
		/// </summary>
		[LocalizedDescription("OrderType2")]
		Repeat
	}
}
