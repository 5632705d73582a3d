/*
 * Discount shape for orders, which has the same fields as DiscountView plus Value.
 */
using System;
using welbeTra.Core.Units.Discounts.Enums;

namespace welbeTra.Core.Units.Discounts.DbViews
{
	public class OrderDiscountView
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public DiscountTypeEnum Type { get; set; }
		public DateTime? DateStart { get; set; }
		public DateTime? DateEnd { get; set; }
		public double Value { get; set; }
		public bool IsActive { get; set; }

	    /// <summary>
	    /// Returns Name, so controls that show an item through ToString display the discount name;
	    /// this is null when Name is null.
	    /// </summary>
	    public override string ToString()
	    {
	        return Name;
	    }
    }
}
