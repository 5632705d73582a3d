/*
 * Converts companies received from the server into database entities by copying each field one to
 * one. ToEntity returns null for a null company. ToEntities always returns a new list and drops
 * null results, so a null or empty input gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Companies.Models;

namespace welbeTra.Core.Units.Companies.Mappers
{
    public static class CompanyMapper
    {
        public static CompanyEntity ToEntity(this Company company)
        {
            if (company == null) return null;
            return new CompanyEntity
            {
                Id = company.Id,
                AddressLaw = company.AddressLaw,
                AddressReal = company.AddressReal,
                Code = company.Code,
                Director = company.Director,
                Email = company.Email,
                IsActive = company.IsActive,
                Name = company.Name,
                Phone = company.Phone,
                LastUpdated = company.LastUpdated,
                CalloutServiceCategoryId = company.CalloutServiceCategoryId
            };
        }

        public static List<CompanyEntity> ToEntities(this IEnumerable<Company> companies)
        {
            var result = new List<CompanyEntity>();
            if (companies == null || !companies.Any()) return result;
            result.AddRange(companies.Select(x => x.ToEntity()).Where(x => x != null));
            return result;
        }
    }
}
