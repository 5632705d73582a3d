using welbeTra.Core.Common.Entities;
using welbeTra.Core.Common.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Financial.Enums
{
	/// <summary>
	/// Тип перемещения денег
	/// </summary>
	[JsonConverter(typeof(EnumDescriptionTypeConverter))]
	public enum MoneyTransferTypeEnum
	{
		/// <summary>
		/// Приход
		/// </summary>
		[LocalizedDescription("Debit")]
		Debit,

		/// <summary>
		/// Расход
		/// </summary>
		[LocalizedDescription("Credit")]
		Credit,

		/// <summary>
		/// Перемещение
		/// </summary>
		[LocalizedDescription("Transfer")]
		Transfer
	}
}
