/*
 * Copies an API discount into its stored entity field by field and adjusts the two optional dates
 * on the way. The list method maps each item, skips nulls and returns an empty list for null or
 * empty input. Department and service id lists are not copied; the separate link mappers handle
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Discounts.Entities;
using welbeTra.Core.Units.Discounts.Models;

namespace welbeTra.Core.Units.Discounts.Mappers
{
    public static class DiscountMapper
    {
        public static DiscountEntity ToEntity(this Discount discount)
        {
            if (discount == null) return null;
            return new DiscountEntity
            {
                Id = discount.Id,
                Comment = discount.Comment,
                Name = discount.Name,
                IsActive = discount.IsActive,
                DateEnd = discount.DateEnd?.Kind == DateTimeKind.Unspecified ? discount.DateEnd : discount.DateEnd?.ToLocalTime(),
                DateStart = discount.DateStart?.Kind == DateTimeKind.Unspecified ? discount.DateStart : discount.DateStart?.ToLocalTime(),
                Type = discount.Type,
                Value = discount.Value,
                LastUpdated = discount.LastUpdated
            };
        }

        public static List<DiscountEntity> ToEntities(this IEnumerable<Discount> discounts)
        {
            var result = new List<DiscountEntity>();
            if (discounts == null || !discounts.Any()) return result;

            result.AddRange(from x in discounts let mapped = x.ToEntity() where mapped != null select mapped);
            return result;
        }
    }
}
