/*
 * Turns a discount's department ids into link entities, each with a fresh random GUID string as
 * its own id. The list method runs the single-item method on each id and drops the nulls it
 * returns, so one null id is skipped rather than failing the whole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Discounts.Entities;

namespace welbeTra.Core.Units.Discounts.Mappers
{
    public static class DiscountDepartmentMapper
    {
        public static DiscountDepartmentEntity ToDiscountDepartmentEntity(this string departmentId, string discountId)
        {
            // A null department or discount id gives null instead of a half-filled link.
            if (departmentId == null || discountId == null) return null;
            return new DiscountDepartmentEntity
            {
                Id = Guid.NewGuid().ToString(),
                DiscountId = discountId,
                DepartmentId = departmentId,
            };
        }

        public static List<DiscountDepartmentEntity> ToDiscountDepartmentEntities(this IEnumerable<string> departmentIds, string discountId)
        {
            var result = new List<DiscountDepartmentEntity>();
            // Null or empty input gives an empty list, never null, so the sync can flatten results
            // with SelectMany without checks.
            if (departmentIds == null || !departmentIds.Any()) return result;

            result.AddRange(from x in departmentIds let mapped = ToDiscountDepartmentEntity(x, discountId) where mapped != null select mapped);
            return result;
        }
    }
}
