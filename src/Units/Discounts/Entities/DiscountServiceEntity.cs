/*
 * Database row in the DiscountServices table that links one discount to one service by their
 * string ids.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Discounts.Entities
{
	[Table("DiscountServices")]
	public class DiscountServiceEntity : Entity
	{
		/// <summary>
		/// Row key, separate from the two link ids.
		/// </summary>
		[Key]
        public string Id { get; set; }
		public string DiscountId { get; set; }
		public string ServiceId { get; set; }
	}
}
