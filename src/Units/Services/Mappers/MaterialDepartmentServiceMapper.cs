/*
 * Extension methods that turn material ids into rows linking each material to a department, a
 * service and a department service info record. Each row gets a new GUID key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Models;

namespace welbeTra.Core.Units.Services.Mappers
{
    public static class MaterialDepartmentServiceMapper
    {
        /// <summary>
        /// Returns null when departmentId or materialId is null or empty. serviceId and
        /// departmentServiceInfoId are stored without a check. Each call makes a new GUID, so
        /// mapping the same ids twice gives rows with different keys.
        /// </summary>
        public static MaterialDepartmentServiceEntity ToEntity(this string materialId, string departmentId, string serviceId, string departmentServiceInfoId)
        {
            if (string.IsNullOrEmpty(departmentId) || string.IsNullOrEmpty(materialId))
            {
                return null;
            }

            return new MaterialDepartmentServiceEntity
            {
                Id = Guid.NewGuid().ToString(),
                MaterialId = materialId,
                DepartmentId = departmentId,
                ServiceId = serviceId,
                DepartmentServiceInfoId = departmentServiceInfoId
            };
        }

        /// <summary>
        /// Null results are filtered out, so ["m1", "", "m2"] becomes two rows that share the
        /// department, service and info ids. Null or empty input gives an empty list.
        /// </summary>
        public static List<MaterialDepartmentServiceEntity> ToEntities(this IEnumerable<string> materialIds, string departmentId, string serviceId, string departmentServiceInfoId)
        {
            var list = new List<MaterialDepartmentServiceEntity>();

            if (materialIds == null || !materialIds.Any())
            {
                return list;
            }

            list.AddRange(materialIds.Select(x => x.ToEntity(departmentId, serviceId, departmentServiceInfoId)).Where(x => x != null));
            return list;
        }
    }
}
