/*
 * Turns city ids into DepartmentCityEntity link rows for one department, giving each row a new
 * GUID string as its Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Departments.Entities;

namespace welbeTra.Core.Units.Departments.Mappers
{
    public static class DepartmentCityMapper
    {
        /// <summary>
        /// If either id is null it returns null; each call makes a new Guid, so mapping the same
        /// pair twice gives two rows with different Ids.
        /// </summary>
        public static DepartmentCityEntity ToEntity(this string cityId, string departmentId)
        {
            if (departmentId == null || cityId == null)
            {
                return null;
            }

            return new DepartmentCityEntity
            {
                Id = Guid.NewGuid().ToString(),
                CityId = cityId,
                DepartmentId = departmentId
            };
        }

        public static List<DepartmentCityEntity> ToEntities(
            this IEnumerable<string> cityIds, string departmentId)
        {
            var entities = new List<DepartmentCityEntity>();

            // Never returns null: null or empty input gives an empty list.
            if (cityIds == null || !cityIds.Any())
            {
                return entities;   
            }
            
            // Null results are dropped, so ["a", null, "b"] with "d1" gives two rows, and a null
            // departmentId gives an empty list.
            entities.AddRange(cityIds.Select(x => x.ToEntity(departmentId)).Where(x => x != null));
            return entities;    
        }
    }
}
