/*
 * Copies API Department models field by field into DepartmentEntity rows, either one at a time or
 * in bulk; CityIds is not part of this mapping.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Models;

namespace welbeTra.Core.Units.Departments.Mappers
{
    public static class DepartmentMapper
    {
        /// <summary>
        /// Null in gives null out; otherwise the remaining fields, including the nullable Location
        /// and TaxType, are copied as they are onto a new entity.
        /// </summary>
        public static DepartmentEntity ToEntity(this Department department)
        {
            if (department == null)
            {
                return null;
            }

            return new DepartmentEntity
            {
                Id = department.Id,
                Name = department.Name,
                CompanyId = department.CompanyId,
                Phone = department.Phone,
                Email = department.Email,
                Type = department.Type,
                Comment = department.Comment,
                IntegrationType = department.IntegrationType,
                IsActive = department.IsActive,
                LastUpdated = department.LastUpdated,
                Location = department.Location,
                TaxType = department.TaxType,
                CashPayAllowed = department.CashPayAllowed,
                CardPayAllowed = department.CardPayAllowed,
                BankPayAllowed = department.BankPayAllowed,
                RegionId = department.RegionId
            };
        }

        /// <summary>
        /// Never returns null: null or empty input gives an empty list, and null items are skipped,
        /// so three departments with one null give two entities.
        /// </summary>
        public static List<DepartmentEntity> ToEntities(this IEnumerable<Department> departments)
        {
            var entities = new List<DepartmentEntity>();

            if (departments == null || !departments.Any())
            {
                return entities;   
            }
            
            entities.AddRange(departments.Select(x => x.ToEntity()).Where(x => x != null));
            return entities;    
        }
    }
}
