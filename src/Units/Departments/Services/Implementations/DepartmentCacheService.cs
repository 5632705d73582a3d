/*
 * Provides read-only access to department data through a shared data context, either through raw
 * SQL sent via its query wrapper or through its departments repository. The SQL templates are
 * string fields. Most templates hold a {0} slot that a method fills with one "?" per id, or with a
 * built filter, before the values are passed in the same order as the placeholders. Results are
 * mapped to view or entity types. Several methods re-sort results in memory by name. No state is
 * shared between calls apart from the injected data context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.Units.Departments.Services.Implementations
{
	internal class DepartmentCacheService : IDepartmentCacheService
	{
			#region Fields

			/// <summary>
			/// Every query and repository call goes through this context, which is supplied once
			/// through the constructor.
			/// </summary>
			private readonly IDataContextService _dataContextService;

			/// <summary>
			/// Payment view per department; {0} receives a comma-separated run of "?" placeholders,
			/// one per requested id.
			/// </summary>
			private readonly string GetDepartmentPayUtilViews = @"SELECT
                    department.Id as Id,
                    department.TaxType as TaxType,
                    department.CashPayAllowed as CashPayAllowed,
                    department.CardPayAllowed as CardPayAllowed,
                    department.BankPayAllowed as BankPayAllowed
            FROM Departments department
            WHERE department.Id IN ({0})";

			/// <summary>
			/// The inner subquery orders departments by Name with the UTF8CI collation before the
			/// region join. Only active departments whose id is in {0} are returned. A department
			/// with no region still appears, with null region columns.
			/// </summary>
			private readonly string GetDepartmentViewsByIdsString = @"SELECT 
                department.Id as Id, 
                department.Name as Name,
                department.Type as Type,
                department.IsActive as IsActive,
                region.NameUa as RegionName,
                region.Lat as RegionLat,
                region.Lon as RegionLon,
                region.Zoom as RegionZoom
            FROM (SELECT * FROM Departments ORDER BY Name collate UTF8CI) department
            LEFT JOIN Regions region ON (region.Id = department.RegionId)
            Where department.IsActive AND department.Id IN ({0})";
			/// <summary>
			/// Same shape as the active-by-ids view, but rows are further limited to Type = 2.
			/// </summary>
			private readonly string GetCalloutDepartmentViewsByIdsString = @"SELECT 
                department.Id as Id, 
                department.Name as Name,
                department.Type as Type,
                department.IsActive as IsActive,
                region.NameUa as RegionName,
                region.Lat as RegionLat,
                region.Lon as RegionLon,
                region.Zoom as RegionZoom
            FROM (SELECT * FROM Departments ORDER BY Name collate UTF8CI) department
            LEFT JOIN Regions region ON (region.Id = department.RegionId)
            Where department.IsActive AND department.Id IN ({0}) AND department.Type = 2";

			/// <summary>
			/// Paged list of active departments; the two trailing placeholders take count then
			/// offset, in that order.
			/// </summary>
			private readonly string GetDepartmentsString = @"SELECT 
                department.Id as Id, 
                department.Name as Name,
                department.Type as Type,
                department.IsActive as IsActive,
                region.NameUa as RegionName,
                region.Lat as RegionLat,
                region.Lon as RegionLon,
                region.Zoom as RegionZoom
            FROM (SELECT * FROM Departments ORDER BY Name collate UTF8CI) department
            LEFT JOIN Regions region ON (region.Id = department.RegionId)
            Where department.IsActive = 1 LIMIT ? OFFSET ?";
				
			/// <summary>
			/// Single department lookup by id, with no IsActive filter, so inactive departments are
			/// returned too.
			/// </summary>
			private readonly string DoctorViewQuery = @"SELECT 
                 department.Id as Id, 
                department.Name as Name,
                department.Type as Type,
                department.IsActive as IsActive,
                region.NameUa as RegionName,
                region.Lat as RegionLat,
                region.Lon as RegionLon,
                region.Zoom as RegionZoom
            FROM Departments department
            LEFT JOIN Regions region ON (region.Id = department.RegionId) 
            WHERE department.Id = ?";

			/// <summary>
			/// {0} receives the filter built by SearchDepartments. The rows are ordered by collated
			/// Name before the region join, and LIMIT/OFFSET come last, so their values must follow
			/// every filter value.
			/// </summary>
			private readonly string SearchDepartmentsQuery = @"SELECT 
                department.Id as Id, 
                department.Name as Name,
                department.Type as Type,
                department.IsActive as IsActive,
                region.NameUa as RegionName,
                region.Lat as RegionLat,
                region.Lon as RegionLon,
                region.Zoom as RegionZoom
            FROM (SELECT * FROM (SELECT * FROM Departments where {0}) ORDER BY Name collate UTF8CI) department
            LEFT JOIN Regions region ON (region.Id = department.RegionId)
            LIMIT ? OFFSET ?";

			private readonly string SearchDepartmentsWithRegionQuery = @"SELECT 
                department.Id as Id, 
                department.Name as Name,
                department.Type as Type,
                department.IsActive as IsActive,
                region.NameUa as RegionName,
                region.Lat as RegionLat,
                region.Lon as RegionLon,
                region.Zoom as RegionZoom
            FROM (SELECT * FROM (SELECT * FROM Departments where {0}) ORDER BY Name collate UTF8CI) department
            WHERE region.Id = ? LIMIT ? OFFSET ?";

			/// <summary>
			/// One row per department. It gives order and refund counts and sums, with IFNULL
			/// turning a missing sum into 0. CashboxAmount is the order sum minus the refund sum,
			/// so a department with no orders yields 0 for every amount.
			/// </summary>
			private readonly string GetDepartmentInfoViewsQuery = @"SELECT
                Departments.Id as DepartmentId,
                Departments.Name as DepartmentName,
	
                COUNT(Orders.Id) as OrdersCount,
	            IFNULL( SUM(Orders.Amount), 0) as OrdersAmount,
	
	            COUNT(OrderRefunds.Id) as OrderRefundsCount,
	            IFNULL( SUM(OrderRefunds.Amount), 0 ) as OrderRefundsAmount,
	
	            IFNULL( SUM(Orders.Amount), 0) - IFNULL( SUM(OrderRefunds.Amount), 0 ) as CashboxAmount
            FROM
                Departments
            LEFT JOIN Orders On Orders.DepartmentId = Departments.Id
            LEFT JOIN OrderRefunds ON OrderRefunds.OrderId = Orders.Id
            GROUP BY Departments.Id";
				
			private readonly string GetDepartmentsByCompanyIdsQuery = "SELECT * FROM `Departments` WHERE `CompanyId` IN({0})";
			
			private readonly string GetDepartmentsByCompanyIdsAndDepartmentTypeQuery = "SELECT * FROM `Departments` WHERE `CompanyId` IN({0}) AND Type = ?";
				
			/// <summary>
			/// Rows whose CompanyId is NULL also fail a &lt;&gt; comparison in SQL and are not
			/// returned.
			/// </summary>
			private readonly string GetDepartmentsWithoutCompanyIdQuery = "SELECT * FROM `Departments` WHERE `CompanyId` <> ?";
			
			/// <summary>
			/// Cities joined to departments through DepartmentCities; a city linked to several
			/// requested departments can appear once per link.
			/// </summary>
			private readonly string GetDepartmentCitiesQuery = @"SELECT * FROM Cities city
                LEFT JOIN DepartmentCities departmentcity ON (departmentcity.CityId = city.Id)
                WHERE departmentcity.DepartmentId IN ({0})
            ";

			/// <summary>
			/// Id and name only, for active departments in {0}, ordered by collated name.
			/// </summary>
			private readonly string GetDepartmentsForReportQuery = @"SELECT 
                department.Id as Id,
                department.Name as Name
                FROM Departments department
                WHERE department.Id IN ({0}) And department.IsActive = 1
                ORDER BY Name collate UTF8CI
                ";
			#endregion Fields

			#region ctor

			public DepartmentCacheService(IDataContextService dataContextService)
			{
				_dataContextService = dataContextService;
			}

			#endregion ctor
			#region Public Method Implementations

			/// <summary>
			/// Builds one "?" per id, for example ids [a, b, c] give "?,?,?". It formats that into
			/// the template and passes the ids as positional parameters, so the template never
			/// contains id text. The enumerable is materialised once so placeholder count and
			/// values match.
			/// </summary>
			public Task<List<DepartmentView>> GetDepartmentViewsByIds(IEnumerable<string> ids)
			{
				var idList = ids.ToList();
				var idsString = string.Join(",", idList.Select(x => "?"));
				return _dataContextService.QueryWrapper.QueryAsync<DepartmentView>(string.Format(GetDepartmentViewsByIdsString, idsString), idList.Cast<object>().ToArray());
			}
			/// <summary>
			/// Same placeholder expansion as GetDepartmentViewsByIds, against the Type = 2
			/// template.
			/// </summary>
			public Task<List<DepartmentView>> GetCalloutDepartmentViewsByIds(IEnumerable<string> ids)
			{
				var idList = ids.ToList();
				var idsString = string.Join(",", idList.Select(x => "?"));
				return _dataContextService.QueryWrapper.QueryAsync<DepartmentView>(string.Format(GetCalloutDepartmentViewsByIdsString, idsString), idList.Cast<object>().ToArray());
			}

			public Task<DepartmentEntity> GetDepartment(string departmentId)
			{
				return _dataContextService.DepartmentsRepository.Get(x => x.Id == departmentId);
			}

			/// <summary>
			/// Ordering and the IsActive filter happen in SQL; no in-memory sort is applied here.
			/// </summary>
			public Task<List<DepartmentView>> GetDepartments(int count, int offset)
			{
				return _dataContextService.QueryWrapper.QueryAsync<DepartmentView>(GetDepartmentsString, count, offset);
			}

			/// <summary>
			/// Loads every department through the repository, then sorts by Name in memory with the
			/// default string comparer rather than the SQL collation.
			/// </summary>
			public async Task<List<DepartmentEntity>> GetDepartments()
			{
				var resulList = await _dataContextService.DepartmentsRepository.GetAll();
				return resulList.OrderBy(x => x.Name).ToList();
			}

			public async Task<List<DepartmentEntity>> GetDepartments(DepartmentTypeEnum type)
			{
				var resulList = await _dataContextService.DepartmentsRepository.GetAll(x => x.Type == type);
				return resulList.OrderBy(x => x.Name).ToList();
			}

			/// <summary>
			/// Returns the first mapped row, or the default value when no department has this id.
			/// </summary>
			public async Task<DepartmentView> GetDepartmentView(string departmentId)
			{
				var viewResult = await _dataContextService.QueryWrapper.QueryAsync<DepartmentView>(DoctorViewQuery, departmentId);
				return viewResult.FirstOrDefault();
			}
		
			/// <summary>
			/// The in-memory sort by NameUa replaces any order the database returned.
			/// </summary>
			public async Task<List<CityEntity>> GetDepartmentCities(IEnumerable<string> departmentIds)
			{
				var idList = departmentIds.ToList();
				var ids = string.Join(",", idList.Select(x => "?"));
				var citiesResult = await _dataContextService.QueryWrapper.QueryAsync<CityEntity>(string.Format(GetDepartmentCitiesQuery, ids), idList.Cast<object>().ToArray());
				return citiesResult.OrderBy(x => x.NameUa).ToList();
			}
		
			public Task<List<ReportDepartmentView>> GetDepartmentsForReport(IEnumerable<string> departmentIds)
			{
				var idList = departmentIds.ToList();
				var idsString = string.Join(",", idList.Select(x => "?"));
				return _dataContextService.QueryWrapper.QueryAsync<ReportDepartmentView>(string.Format(GetDepartmentsForReportQuery, idsString), idList.Cast<object>().ToArray());
			}
		
			/// <summary>
			/// A null query is treated as empty before splitting it into search words. Each word
			/// adds an "UPPER(Name) LIKE ?" alternative, joined by OR inside parentheses. Type and
			/// active filters are then ANDed on as literals. Example: two words, a type value of 2
			/// and isActive true give "(UPPER(Name) LIKE ? OR UPPER(Name) LIKE ?) AND Type = '2'
			/// AND IsActive = 1". The parameters are then %WORD1%, %WORD2%, count, offset.
			/// </summary>
			public Task<List<DepartmentView>> SearchDepartments(string query, int count, int offset, DepartmentTypeEnum departmentType = DepartmentTypeEnum.Default, bool? isActive = null)
			{
				if (query == null)
				{
					query = string.Empty;
				}
				var queryParts = query.SearchWords();
				var whereFilter = string.Join(" OR ", queryParts.Select(queryPart => "UPPER(Name) LIKE ?"));
				whereFilter = string.Format("({0})", whereFilter);
				// Default means no type filter; any other value is written as its integer.
				if (departmentType != DepartmentTypeEnum.Default)
				{
					whereFilter += string.Format(" AND Type = '{0}'", (int)departmentType);
				}
				if (isActive.HasValue)
				{
					whereFilter += string.Format(" AND IsActive = {0}", isActive.Value ? 1 : 0);
				}
				var sqlQuery = string.Format(SearchDepartmentsQuery, whereFilter);
				// Words are upper-cased and wrapped in % so they match anywhere in the upper-cased
				// name. count and offset are appended after them to line up with LIMIT ? OFFSET ?.
				var parameters = queryParts.Select(queryPart => (object)string.Format("%{0}%", queryPart.ToUpper())).ToList();
				parameters.Add(count);
				parameters.Add(offset);
				return _dataContextService.QueryWrapper.QueryAsync<DepartmentView>(sqlQuery, parameters.ToArray());
			}

			/// <summary>
			/// An empty id sequence skips the query entirely and yields an empty list. Otherwise
			/// the ids are expanded into placeholders as in the other IN queries. The result is
			/// sorted by Name in memory.
			/// </summary>
			public async Task<List<DepartmentEntity>> GetDepartmentsByCompanyIds(IEnumerable<string> companyIds)
			{
				var resultList = new List<DepartmentEntity>();

				if (companyIds.Any())
				{
					var companyIdList = companyIds.ToList();
					var companyIdsQuery = string.Join(",", companyIdList.Select(x => "?"));
					var query = string.Format(GetDepartmentsByCompanyIdsQuery, companyIdsQuery);
					resultList = await _dataContextService.QueryWrapper.QueryAsync<DepartmentEntity>(query, companyIdList.Cast<object>().ToArray());
				}
				return resultList.OrderBy(x => x.Name).ToList();
			}

			public async Task<List<DepartmentEntity>> GetDepartmentsByCompanyIdsAndDepartmentType(IEnumerable<string> companyIds, DepartmentTypeEnum type)
			{
				var resultList = new List<DepartmentEntity>();

				if (companyIds.Any())
				{
					var companyIdList = companyIds.ToList();
					var companyIdsQuery = string.Join(",", companyIdList.Select(x => "?"));
					var query = string.Format(GetDepartmentsByCompanyIdsAndDepartmentTypeQuery, companyIdsQuery);
					// The type value is appended after the company ids because its "Type = ?"
					// placeholder follows the IN list in the template.
					resultList = await _dataContextService.QueryWrapper.QueryAsync<DepartmentEntity>(query, companyIdList.Cast<object>().Concat(new object[] { type }).ToArray());
				}
				return resultList.OrderBy(x => x.Name).ToList();
			}

			/// <summary>
			/// Placeholder expansion as in GetDepartmentViewsByIds, selecting tax type and the
			/// three payment-allowed flags.
			/// </summary>
			public Task<List<DepartmentPayUtilView>> GetPayDepartmentView(IEnumerable<string> ids)
			{
				var idList = ids.ToList();
				var idsString = string.Join(",", idList.Select(x => "?"));
				return _dataContextService.QueryWrapper.QueryAsync<DepartmentPayUtilView>(string.Format(GetDepartmentPayUtilViews, idsString), idList.Cast<object>().ToArray());
			}

			public async Task<List<DepartmentEntity>> GetDepartmentsWithExcludedCompanyId(string excludedCompanyId)
			{
				var resulList = await _dataContextService.QueryWrapper.QueryAsync<DepartmentEntity>(GetDepartmentsWithoutCompanyIdQuery, excludedCompanyId);
				return resulList.OrderBy(x => x.Name).ToList();
			}

			/// <summary>
			/// The id filter is passed to the repository as a predicate over the given list. The
			/// result is sorted by Name in memory.
			/// </summary>
			public async Task<List<DepartmentEntity>> GetDepartments(List<string> departmentIds)
			{
				var resultList = await _dataContextService.DepartmentsRepository.GetAll(x => departmentIds.Contains(x.Id));
				return resultList.OrderBy(x => x.Name).ToList();
			}
			#endregion Public Method Implementations
	}
}
