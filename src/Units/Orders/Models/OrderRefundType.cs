using welbeTra.Core.Common.Entities;
using welbeTra.Core.Common.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.Models
{
	/// <summary>
	/// Тип возврата по заказу
	/// </summary>
	[JsonConverter(typeof(EnumDescriptionTypeConverter))]
	public enum OrderRefundType
	{
		/// <summary>
		/// По умолчанию
		/// </summary>
		[LocalizedDescription("EmptyFilterName")]
		Default,

		/// <summary>
		/// Частичный возврат
		/// </summary>
		[LocalizedDescription("OrderRefundType0")]
		Partial,

		/// <summary>
		/// Полный возврат
		/// </summary>
		[LocalizedDescription("OrderRefundType1")]
		Full
	}
}
