/*
 * Pairs an order discount view with the ids of the services it covers. Both are set once in the
 * constructor, are read-only afterwards and are not checked for null.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Discounts.DbViews;

namespace welbeTra.Core.Units.Discounts.Models
{
    public class OrderComplexDiscount
    {
        public OrderDiscountView Discount { get; }
        public List<string> ServiceIds { get; }

        public OrderComplexDiscount(OrderDiscountView discount, List<string> serviceIds)
        {
            Discount = discount;
            ServiceIds = serviceIds;
        }
    }
}
