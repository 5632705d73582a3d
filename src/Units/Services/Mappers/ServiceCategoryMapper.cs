/*
 * Extension methods that copy ServiceCategory models into table entities field by field. The
 * single-item method returns null for null input. The list method skips those nulls and never
 * returns null.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Services.Entities;

namespace welbeTra.Core.Units.Services.Mappers
{
    public static class ServiceCategoryMapper
    {
        public static ServiceCategoryEntity ToEntity(this Models.ServiceCategory serviceCategory)
        {
            if(serviceCategory == null)
            {
                return null;
            }

            return new ServiceCategoryEntity
            {
                Id = serviceCategory.Id,
                Name = serviceCategory.Name,
                Type = serviceCategory.Type,
                CanEdit = serviceCategory.CanEdit,
                LastUpdated = serviceCategory.LastUpdated,
            };
        }

        /// <summary>
        /// Null or empty input gives an empty list, and null elements are dropped, so [c1, null]
        /// becomes one entity.
        /// </summary>
        public static List<ServiceCategoryEntity> ToEntities(this IEnumerable<Models.ServiceCategory> serviceCategories)
        {
            var list = new List<ServiceCategoryEntity>();

            if(serviceCategories == null || !serviceCategories.Any())
            {
                return list;
            }

            list.AddRange(serviceCategories.Select(x => x.ToEntity()).Where(x => x != null));
            return list;
        }
    }
}
