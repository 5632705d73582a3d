/*
 * Builds link entities that tie service ids to one discount, each with a new GUID string id. The
 * list method applies the single-item method to every id and leaves out the nulls, so null or
 * empty input returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Discounts.Entities;

namespace welbeTra.Core.Units.Discounts.Mappers
{
    public static class DiscountServiceMapper
    {
        public static DiscountServiceEntity ToEntity(this string serviceId, string discountId)
        {
            // If either id is null, no link is built and the list method skips it.
            if (serviceId == null || discountId == null) return null;
            return new DiscountServiceEntity
            {
                Id = Guid.NewGuid().ToString(),
                DiscountId = discountId,
                ServiceId = serviceId,
            };
        }

        public static List<DiscountServiceEntity> ToEntities(this IEnumerable<string> serviceIds, string discountId)
        {
            var result = new List<DiscountServiceEntity>();
            if (serviceIds == null || !serviceIds.Any()) return result;

            result.AddRange(from x in serviceIds let mapped = ToEntity(x, discountId) where mapped != null select mapped);
            return result;
        }
    }
}
