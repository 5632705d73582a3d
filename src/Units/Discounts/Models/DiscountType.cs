/*
 * Pairs a display name with a discount type value.
 */
using welbeTra.Core.Units.Discounts.Enums;

namespace welbeTra.Core.Units.Discounts.Models
{
    public class DiscountType
    {
        public string Name { get; set; }
        public DiscountTypeEnum Type { get; set; }
    }
}
