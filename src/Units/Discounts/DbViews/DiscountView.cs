/*
 * Discount shape for lists: id, name, type, optional date range and active flag, without value or
 * comment.
 */
using System;
using welbeTra.Core.Units.Discounts.Enums;

namespace welbeTra.Core.Units.Discounts.DbViews
{
	public class DiscountView
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public DiscountTypeEnum Type { get; set; }
		public DateTime? DateStart { get; set; }
		public DateTime? DateEnd { get; set; }
		public bool IsActive { get; set; }
	}
}
