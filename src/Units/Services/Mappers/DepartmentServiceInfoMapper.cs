/*
 * Extension methods that copy DepartmentServiceInfo models into table entities field by field. The
 * single-item method returns null for null input. The list method builds on it and skips those
 * nulls.
 */
using welbeTra.Core.Units.Services.Entities;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Services.Models;
using welbeTra.Core.Settings;

namespace welbeTra.Core.Units.Services.Mappers
{
    public static class DepartmentServiceInfoMapper
    {
        public static DepartmentServiceInfoEntity ToEntity(this Models.DepartmentServiceInfo departmentServiceInfo)
        {
            // Null in gives null out, which the list method relies on to skip missing elements.
            if(departmentServiceInfo == null)
            {
                return null;
            }

            return new DepartmentServiceInfoEntity
            {
                Id = departmentServiceInfo.Id,
                ServiceId = departmentServiceInfo.ServiceId,
                DepartmentId = departmentServiceInfo.DepartmentId,
                Price = departmentServiceInfo.Price,
                WorkingDays = departmentServiceInfo.WorkingDays,
                Updated = departmentServiceInfo.Updated,
                IsDiscountAllowedForDepartment = departmentServiceInfo.IsDiscountAllowedForDepartment,
            };
        }

        /// <summary>
        /// Never returns null: null or empty input gives an empty list. Null elements are dropped,
        /// so [a, null, b] becomes two entities.
        /// </summary>
        public static List<DepartmentServiceInfoEntity> ToEntities(this IEnumerable<Models.DepartmentServiceInfo> departmentServiceInfo)
        {
            var list = new List<DepartmentServiceInfoEntity>();

            if(departmentServiceInfo == null || !departmentServiceInfo.Any())
            {
                return list;
            }

            list.AddRange(departmentServiceInfo.Select(x => x.ToEntity()).Where(x => x != null));
            return list;
        }
    }
}
