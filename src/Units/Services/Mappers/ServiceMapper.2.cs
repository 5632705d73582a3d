/*
 * Extension methods that copy ShortService models into ServiceEntity rows field by field. The
 * single-item method returns null for null input, and the list method filters those nulls out.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Models;

namespace welbeTra.Core.Units.Services.Mappers
{
    public static class ServiceMapper
    {
        /// <summary>
        /// Copies DefaultPrice into the row but no department price, which lives in
        /// DepartmentServiceInfoEntity.
        /// </summary>
        public static ServiceEntity ToEntity(this ShortService service)
        {
            if(service == null)
            {
                return null;
            }

            return new ServiceEntity
            {
                Id = service.Id,
                Code = service.Code,
                Name = service.Name,
                Remark = service.Remark,
                Questions = service.Questions,
                IsDiscountAllowed = service.IsDiscountAllowed,
                ExtId = service.ExtId,
                DefaultPrice = service.DefaultPrice,
                CategoryId = service.CategoryId,
                IsActive = service.IsActive,
                LastUpdated = service.LastUpdated,
                Plu = service.Plu,
            };
        }

        /// <summary>
        /// Never returns null: null or empty input gives an empty list, and null elements are
        /// dropped, so [s1, null, s2] becomes two entities.
        /// </summary>
        public static List<ServiceEntity> ToEntities(this IEnumerable<ShortService> services)
        {
            var list = new List<ServiceEntity>();

            if(services == null || !services.Any())
            {
                return list;
            }

            list.AddRange(services.Select(x => x.ToEntity()).Where(x => x != null));
            return list;
        }
    }
}
