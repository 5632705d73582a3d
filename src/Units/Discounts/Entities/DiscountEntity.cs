/*
 * Database row in the Discounts table holding a discount's full stored data, including value,
 * comment and last-update stamp.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;
using welbeTra.Core.Units.Discounts.Enums;

namespace welbeTra.Core.Units.Discounts.Entities
{
	[Table("Discounts")]
	public class DiscountEntity : Entity
	{
		[Key]
		public string Id { get; set; }

		public string Name { get; set; }

		public DiscountTypeEnum Type { get; set; }

		public double Value { get; set; }

		/// <summary>
		/// Both bounds are nullable, so a discount may have no start, no end, or neither.
		/// </summary>
		public DateTime? DateStart { get; set; }

		public DateTime? DateEnd { get; set; }

		public bool IsActive { get; set; }

	    public string Comment { get; set; }

		/// <summary>
		/// Stored as a long, the same type the API uses for last_updated and last_updated_after.
		/// </summary>
		public long LastUpdated { get; set; }
	}
}
