/*
 * Reads service records, joined with their category names, from the database for lookup by id or
 * code, paged listing and word search. Every SQL text here binds its ? placeholders by position
 * from one argument array, so each method builds that array in the order the placeholders appear
 * in the final text. Methods that take a variable number of values first put a generated fragment
 * into a {0} slot with String.Format and then append the bound values. Listings sort by Name in a
 * subquery and page with LIMIT and OFFSET. The class stores nothing between calls except the
 * injected data context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Services.Abstractions;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.Units.Services.Services.Implementations
{
    /// <summary>
    /// Each method issues one independent query, so the methods can be called in any order.
    /// </summary>
    internal class ServiceCacheService : IServiceCacheService
    {
        private readonly IDataContextService _dataContextService;

        public ServiceCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public Task<ServiceEntity> GetService(string serviceId)
        {
            // Goes through the repository's predicate lookup rather than raw SQL, so it returns
            // the stored entity and not the joined view with the category name.
            return _dataContextService.ServicesRepository.Get(x => x.Id == serviceId);
        }

        /// <summary>
        /// The {0} slot receives one ? per code from BulkGetServices. Only discount-allowed
        /// services are returned, active or not, and a code with no matching row simply adds no
        /// row.
        /// </summary>
        private const string BulkGetServicesString = @"SELECT 
                service.Id as Id, 
                service.Name as Name,
                service.Code as Code,
                service.DefaultPrice as Price,
                service.IsActive as IsActive,
                category.Name as Category,
                category.Id as CategoryId
            FROM Services service 
            LEFT JOIN ServiceCategories category ON (category.Id = service.CategoryId)
            WHERE service.Code IN ({0}) AND service.IsDiscountAllowed = 1";

        public async Task<ServiceView> GetServiceView(string serviceId)
        {
            // GetServiceString has a single ? bound to serviceId; as a const it can be used here
            // even though it is declared further down.
            var data = await _dataContextService.QueryWrapper.QueryAsync<ServiceView>(GetServiceString, serviceId);
            // An id with no matching row gives the default value rather than an exception.
            return data.FirstOrDefault();
        }

        /// <summary>
        /// The first ? is the page size and the second the number of rows to skip, so count 20 with
        /// offset 40 returns rows 41 to 60 of the active, discount-allowed services sorted by name.
        /// </summary>
        private const string GetServicesString = @"SELECT 
                service.Id as Id, 
                service.Name as Name,
                service.Code as Code,
                service.DefaultPrice as Price,
                service.IsActive as IsActive,
                category.Name as Category,
                category.Id as CategoryId
            FROM (SELECT * FROM Services ORDER BY Name collate UTF8CI) service
            LEFT JOIN ServiceCategories category ON (category.Id = service.CategoryId) 
			WHERE service.IsActive = 1 AND service.IsDiscountAllowed = 1
            LIMIT ? OFFSET ?";

        public Task<List<ServiceView>> GetServices(int count, int offset)
        {
            return _dataContextService.QueryWrapper.QueryAsync<ServiceView>(GetServicesString, count, offset);
        }

        /// <summary>
        /// The text matches GetServicesString, so GetServicesForDiscount and GetServices return the
        /// same page for the same arguments.
        /// </summary>
        private const string GetServicesForDiscountString = @"SELECT 
                service.Id as Id, 
                service.Name as Name,
                service.Code as Code,
                service.DefaultPrice as Price,
                service.IsActive as IsActive,
                category.Name as Category,
                category.Id as CategoryId
            FROM (SELECT * FROM Services ORDER BY Name collate UTF8CI) service
            LEFT JOIN ServiceCategories category ON (category.Id = service.CategoryId) 
			WHERE service.IsActive = 1 AND service.IsDiscountAllowed = 1
            LIMIT ? OFFSET ?";

        public Task<List<ServiceView>> GetServicesForDiscount(int count, int offset)
        {
            return _dataContextService.QueryWrapper.QueryAsync<ServiceView>(GetServicesForDiscountString, count, offset);
        }

        private const string GetServiceString = @"SELECT 
                service.Id as Id, 
                service.Name as Name,
                service.Code as Code,
                service.DefaultPrice as Price,
                service.IsActive as IsActive,
                category.Name as Category,
                category.Id as CategoryId
            FROM Services service
            LEFT JOIN ServiceCategories category ON (category.Id = service.CategoryId) 
            WHERE service.Id = ?";

        public Task<List<ServiceView>> BulkGetServices(List<string> codes)
        {
            // Builds one placeholder per code, so ["A","B","C"] gives "?,?,?", which goes into the
            // IN list; the codes are then bound to those placeholders in list order.
            var queryCodes = String.Join(",", codes.Select(x => "?"));
            return _dataContextService.QueryWrapper.QueryAsync<ServiceView>(String.Format(BulkGetServicesString, queryCodes), codes.Cast<object>().ToArray());
        }

        /// <summary>
        /// The word filter in {0} runs on Services before sorting, while the discount filter
        /// applies after the category join; no IsActive filter is applied.
        /// </summary>
        private const string SearchServicesForDiscountString = @"SELECT 
                service.Id as Id, 
                service.Name as Name,
                service.Code as Code,
                service.DefaultPrice as Price,
                service.IsActive as IsActive,
                category.Name as Category,
                category.Id as CategoryId
            FROM (SELECT * FROM (SELECT * FROM Services where {0}) ORDER BY Name collate UTF8CI) service
            LEFT JOIN ServiceCategories category ON (category.Id = service.CategoryId)
            WHERE service.IsDiscountAllowed = 1
            LIMIT ? OFFSET ?";

        public Task<List<ServiceView>> SearchServicesForDiscount(string query, int count, int offset)
        {
            query = query ?? String.Empty;
            var queryParts = query.SearchWords();
            // Joins the word conditions with OR, so a service matching any one word is returned.
            var whereQuery = String.Join(" OR ", queryParts.Select(queryPart => "UPPER(Name) LIKE ? OR UPPER(Code) LIKE ?"));
            // Two values per word, one for the Name placeholder and one for the Code placeholder,
            // uppercased to match UPPER() on the column side so the match ignores case.
            var parameters = new List<object>(queryParts.SelectMany(queryPart => new object[] { $"%{queryPart.ToUpper()}%", $"%{queryPart.ToUpper()}%" }));
            // The parentheses keep the OR chain together if further conditions are added with AND.
            whereQuery = $"({whereQuery})";
            // Count and offset go last because LIMIT ? OFFSET ? comes after the {0} text in the
            // query.
            parameters.Add(count);
            parameters.Add(offset);
            return _dataContextService.QueryWrapper.QueryAsync<ServiceView>(string.Format(SearchServicesForDiscountString, whereQuery), parameters.ToArray());
        }

        public Task<List<ServiceDepartmentIdView>> GetServiceDepartmentIds(List<string> serviceIds, string departmentId)
        {
            var queryIds = String.Join(",", serviceIds.Select(x => "?"));
            // For ids ["s1","s2"] and department "d1" the text reads IN (?,?) AND DepartmentId = ?
            // and binds s1, s2, d1 in that order.
            var parameters = new List<object>(serviceIds);
            parameters.Add(departmentId);
            return _dataContextService.QueryWrapper.QueryAsync<ServiceDepartmentIdView>(String.Format(GetServiceDepartmentIdsQuery, queryIds), parameters.ToArray());
        }

        /// <summary>
        /// A readonly instance field, initialized before the constructor body runs, so it is set by
        /// the time GetServiceDepartmentIds reads it even though it is declared below.
        /// </summary>
        private readonly string GetServiceDepartmentIdsQuery = @"SELECT 
                serviceDepartment.ServiceId as ServiceId,
                serviceDepartment.DepartmentId as DepartmentId
            FROM DepartmentServiceInfo serviceDepartment
            WHERE serviceDepartment.ServiceId IN ({0}) AND serviceDepartment.DepartmentId = ?";

        /// <summary>
        /// Applies no discount or active filter of its own, and Price comes from DefaultPrice.
        /// </summary>
        private const string SearchServicesString = @"SELECT 
                service.Id as Id, 
                service.Name as Name,
                service.Code as Code,
                service.DefaultPrice as Price,
                service.IsActive as IsActive,
                category.Name as Category,
                category.Id as CategoryId
            FROM (SELECT * FROM (SELECT * FROM Services where {0}) ORDER BY Name collate UTF8CI) service
            LEFT JOIN ServiceCategories category ON (category.Id = service.CategoryId)
            LIMIT ? OFFSET ?";

        /// <summary>
        /// Price comes from the department row instead of DefaultPrice. The WHERE on DepartmentId
        /// drops services with no row for that department, and GROUP BY service.Id gives one row
        /// per service.
        /// </summary>
        private const string SearchServicesWithDepartmentString = @"SELECT 
                service.Id as Id, 
                service.Name as Name,
                service.Code as Code,
                service.IsActive as IsActive,
                departmentService.Price as Price,
                category.Name as Category,
                category.Id as CategoryId
            FROM (SELECT * FROM (SELECT * FROM Services where {0}) ORDER BY Name collate UTF8CI) service
            LEFT JOIN ServiceCategories category ON (category.Id = service.CategoryId) 
            LEFT JOIN DepartmentServiceInfo departmentService ON (departmentService.ServiceId = service.Id) 
            WHERE departmentService.DepartmentId = ?
			GROUP BY service.Id
            LIMIT ? OFFSET ?";

        public Task<List<ServiceView>> SearchServices(string query, int count, int offset, string categoryId = null,
            string departmentId = null, bool? isActive = null)
        {
            query = query ?? String.Empty;
            var queryParts = query.SearchWords();
            // Each space-separated word must match either the name or the code. For example,
            // "blood test" gives four placeholders bound to "%BLOOD%", "%BLOOD%", "%TEST%" and
            // "%TEST%". Repeated spaces give no empty words; an empty query gives one, and "%%"
            // matches every non-null value.
            var whereQuery = String.Join(" OR ", queryParts.Select(queryPart => "UPPER(Name) LIKE ? OR UPPER(Code) LIKE ?"));
            var parameters = new List<object>(queryParts.SelectMany(queryPart => new object[] { $"%{queryPart.ToUpper()}%", $"%{queryPart.ToUpper()}%" }));
            whereQuery = $"({whereQuery})";
            if (!String.IsNullOrEmpty(categoryId))
            {
                // The category condition goes inside {0}, so it narrows the rows before sorting
                // and paging; its value follows the word values because its ? comes after theirs.
                whereQuery += " AND CategoryId = ?";
                parameters.Add(categoryId);
            }
            if (isActive != null)
            {
                // Written into the text as a literal 1 or 0, so no value is added and the
                // positions of later placeholders do not shift.
                whereQuery += $" AND IsActive = {(isActive.Value == true ? 1 : 0)}";
            }
            if (!String.IsNullOrEmpty(departmentId))
            {
                // The department ? sits after the {0} text and before LIMIT and OFFSET. For
                // example, "blood" with category "c1" and department "d1" binds "%BLOOD%",
                // "%BLOOD%", "c1", "d1", count, offset.
                parameters.Add(departmentId);
                parameters.Add(count);
                parameters.Add(offset);
                return _dataContextService.QueryWrapper.QueryAsync<ServiceView>(string.Format(SearchServicesWithDepartmentString, whereQuery), parameters.ToArray());
            }
            // Without a department the plain search text is used, so only count and offset follow
            // the filter values.
            parameters.Add(count);
            parameters.Add(offset);
            return _dataContextService.QueryWrapper.QueryAsync<ServiceView>(string.Format(SearchServicesString, whereQuery), parameters.ToArray());
        }

        /// <summary>
        /// The {0} slot takes a WHERE condition on Departments, and the two trailing placeholders
        /// take count and offset, in that order.
        /// </summary>
        private readonly string SearchDepartmentsQuery = @"SELECT 
                service.Id as Id, 
                service.Name as Name,
                service.Code as Code,
                service.DefaultPrice as Price,
                service.IsActive as IsActive,
                category.Name as Category,
                category.Id as CategoryId
            FROM (SELECT * FROM (SELECT * FROM Departments where {0}) ORDER BY Name collate UTF8CI) department
            LEFT JOIN Cities city ON (city.Id = department.CityId) 
            LEFT JOIN Regions region ON (region.Id = department.RegionId) LIMIT ? OFFSET ?";
    }
}
