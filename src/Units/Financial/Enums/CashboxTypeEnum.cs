using welbeTra.Core.Common.Entities;
using welbeTra.Core.Common.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Financial.Enums
{
	/// <summary>
	/// Тип кассы
	/// </summary>
	[JsonConverter(typeof(EnumDescriptionTypeConverter))]
	public enum CashboxTypeEnum
	{
		/// <summary>
		/// Рабочее место
		/// </summary>
		[LocalizedDescription("CashboxTypeName0")]
		User,

		/// <summary>
		/// Отделения
		/// </summary>
		[LocalizedDescription("CashboxTypeName1")]
		Department,

		/// <summary>
		/// Предприятия
		/// </summary>
		[LocalizedDescription("CashboxTypeName2")]
		Company
	}
}
