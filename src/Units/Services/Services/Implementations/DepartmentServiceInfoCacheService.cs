/*
 * Reads department-specific service data through the data context's query wrapper, passing values
 * to positional "?" placeholders in the order they appear in each SQL text. Each listing method
 * runs a main query and wraps every row in a view model. The order listings then run a second
 * query that fetches material ids for just the services on the returned page and attach them by
 * service id. The class keeps no state besides the injected data context and the fixed query
 * texts, so calls do not depend on each other.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Services.Models;
using welbeTra.Core.Units.Services.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Entities;

namespace welbeTra.Core.Units.Services.Services.Implementations
{
    internal class DepartmentServiceInfoCacheService : IDepartmentServiceInfoCacheService
    {
        private readonly IDataContextService _dataContextService;

        /// <summary>
        /// Grouping by DepartmentId yields one row per department offering the service, with
        /// material names joined by "; " into Materials; the LEFT JOINs keep a department that has
        /// no materials.
        /// </summary>
        private readonly string DepartmentServiceQuery =
            @"SELECT
                serviceInfo.Id as Id, 
		        serviceInfo.ServiceId as ServiceId,	
		        department.Id as DepartmentId,
		        department.Name as Department,
		        serviceInfo.Price as Price, 
		        group_concat(material.Name, '; ') as Materials
	        FROM DepartmentServiceInfo serviceInfo
            LEFT JOIN Departments department ON (department.Id = serviceInfo.DepartmentId) 
            LEFT JOIN MaterialDepartmentService materialDepartments ON
	        (materialDepartments.ServiceId = serviceInfo.ServiceId AND materialDepartments.DepartmentId = serviceInfo.DepartmentId)
	        LEFT JOIN Materials material ON (material.Id = materialDepartments.MaterialId )
	        WHERE serviceInfo.ServiceId = ?	
            GROUP By serviceInfo.DepartmentId";

        /// <summary>
        /// Returns flat (department, material) pairs for one service; GetDepartmentServiceInfo
        /// groups them in memory by DepartmentId.
        /// </summary>
        private readonly string DepartmentServiceMaterialsQuery =
            @"SELECT
                materialDepartments.DepartmentId as DepartmentId, 
		        materialDepartments.MaterialId as MaterialId
	        
				FROM MaterialDepartmentService materialDepartments
	        WHERE materialDepartments.ServiceId = ?";

        /// <summary>
        /// The {0} slot is filled by string.Format with one "?" per service id, and the department
        /// id always binds to the first "?" before them.
        /// </summary>
        private readonly string DepartmentServicesMaterialsQuery =
                      @"SELECT
		        materialDepartments.MaterialId as MaterialId,
                materialDepartments.ServiceId as ServiceId
	        
				FROM MaterialDepartmentService materialDepartments
	        WHERE materialDepartments.DepartmentId = ? AND materialDepartments.ServiceId IN ({0})";

        /// <summary>
        /// The condition on servicecategory.Type discards rows whose category join found nothing,
        /// so only services in a category of type 0 are listed; the last two values bind to LIMIT
        /// and then OFFSET.
        /// </summary>
        private readonly string DepartmentOrderServicesQuery =
          @"SELECT
                departmentserviceinfo.Id as Id,
                departmentserviceinfo.ServiceId as ServiceId,
                departmentserviceinfo.Price as Price,
                departmentserviceinfo.WorkingDays as WorkingDays,
                service.Code as Code,
                service.Name as Name,
                service.Remark as Remark,
                service.Questions as Questions,
                service.IsDiscountAllowed as IsDiscountAllowed,
                service.Plu as Plu
            FROM DepartmentServiceInfo departmentserviceinfo
            LEFT JOIN Services service ON (departmentserviceinfo.ServiceId = service.Id)
			LEFT JOIN ServiceCategories servicecategory ON (servicecategory.Id = service.CategoryId)
            WHERE departmentserviceinfo.DepartmentId = ? AND servicecategory.Type = 0
            ORDER BY service.Code LIMIT ? OFFSET ?";

        /// <summary>
        /// The {0} slot takes the search predicate; the parentheses around it keep its OR from
        /// bypassing the department and category conditions.
        /// </summary>
        private readonly string SearchDepartmentOrderServicesQuery =
          @"SELECT
                departmentserviceinfo.Id as Id,
                departmentserviceinfo.ServiceId as ServiceId,
                departmentserviceinfo.Price as Price,
                departmentserviceinfo.WorkingDays as WorkingDays,
                service.Code as Code,
                service.Name as Name,
                service.Remark as Remark,
                service.Questions as Questions,
                service.IsDiscountAllowed as IsDiscountAllowed,
                service.Plu as Plu
            FROM DepartmentServiceInfo departmentserviceinfo
            LEFT JOIN Services service ON (departmentserviceinfo.ServiceId = service.Id)
			LEFT JOIN ServiceCategories servicecategory ON (servicecategory.Id = service.CategoryId)
            WHERE departmentserviceinfo.DepartmentId = ? AND servicecategory.Type = 0 AND ({0}) 
            ORDER BY service.Code LIMIT ? OFFSET ?";

        /// <summary>
        /// Values bind as department id first, then category id; this query has no paging.
        /// </summary>
        private readonly string GetAvaliableServicesForCallout =
                  @"SELECT
                departmentserviceinfo.Id as Id,
                departmentserviceinfo.Id as Id,
                departmentserviceinfo.ServiceId as ServiceId,
                departmentserviceinfo.Price as Price,
                departmentserviceinfo.WorkingDays as WorkingDays,
                service.Code as Code,
                service.Name as Name,
                service.Remark as Remark,
                service.Questions as Questions,
                service.IsDiscountAllowed as IsDiscountAllowed,
                service.Plu as Plu
            FROM DepartmentServiceInfo departmentserviceinfo
            LEFT JOIN Services service ON (departmentserviceinfo.ServiceId = service.Id)
            LEFT JOIN ServiceCategories servicecategory ON (service.CategoryId = servicecategory.Id)
            WHERE departmentserviceinfo.DepartmentId = ? and servicecategory.Id = ?
            ORDER BY service.Code";

        public DepartmentServiceInfoCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        /// <summary>
        /// Runs two queries for the same service and joins them in memory: if the second returns
        /// (D1,M1), (D1,M2) and (D2,M3), the D1 entry gets [M1, M2] and D2 gets [M3]. A department
        /// with no pairs gets an empty list.
        /// </summary>
        public async Task<List<DepartmentService>> GetDepartmentServiceInfo(string serviceId)
        {
            var queryResult = await _dataContextService.QueryWrapper.QueryAsync<DepartmentServiceView>(
                DepartmentServiceQuery,
                serviceId);

            var info = queryResult.Select(x => new DepartmentService { DepartmentServiceView = x }).ToList();

            var qr = await _dataContextService.QueryWrapper.QueryAsync<DepartmentServiceMaterialView>(
                DepartmentServiceMaterialsQuery,
                serviceId);

            info.ForEach(item =>
                item.MaterialIds =
                    qr.Where(x => x.DepartmentId == item.DepartmentServiceView.DepartmentId)
                        .Select(x => x.MaterialId)
                        .ToList());


            return info;
        }

        public async Task<List<DepartmentOrderServiceMaterialView>> GetAvaliableServicesForDepartmentOrder(
            string departmentId, int limit, int offset)
        {
            var services = await _dataContextService.QueryWrapper.QueryAsync<DepartmentOrderServiceView>(
             DepartmentOrderServicesQuery, departmentId, limit, offset);

            var list =
                services.Select(x => new DepartmentOrderServiceMaterialView() { Service = x }).ToList();

            // One placeholder per service on the page: three services give "?,?,?" and parameters
            // [departmentId, s1, s2, s3], matching the placeholder order in
            // DepartmentServicesMaterialsQuery.
            var serviceIds = string.Join(",", list.Select(x => "?"));
            var parameters = new List<object> { departmentId };
            parameters.AddRange(list.Select(x => (object)x.Service.ServiceId));
            var materials = await _dataContextService.QueryWrapper.QueryAsync<OrderMaterialView>(
          string.Format(DepartmentServicesMaterialsQuery, serviceIds), parameters.ToArray());

            // The material rows are already limited to this department by the SQL, so matching on
            // ServiceId alone is enough; a service without materials gets an empty list.
            foreach (var view in list)
            {
                view.MaterialIds =
                    materials.Where(x => x.ServiceId == view.Service.ServiceId)
                        .Select(x => x.MaterialId)
                        .ToList();
            }

            return list;
        }

        /// <summary>
        /// The method takes categoryId first, but the query call passes departmentId first to match
        /// the placeholder order in GetAvaliableServicesForCallout. No material lookup is done
        /// here.
        /// </summary>
        public async Task<List<DepartmentCalloutServiceMaterialView>> GetAvaliableServicesForDepartmentCallout(
            string categoryId, string departmentId)
        {
            var services = await _dataContextService.QueryWrapper.QueryAsync<CalloutServiceView>(
                GetAvaliableServicesForCallout, departmentId, categoryId);

            var list =
                services.Select(x => new DepartmentCalloutServiceMaterialView() { Service = x }).ToList();

            return list;
        }

        public async Task<List<DepartmentOrderServiceMaterialView>> SearchAvaliableServicesForDepartmentOrder(
            string query, string departmentId, int limit, int offset)
        {
            // A null query becomes empty, so the pattern is "%%", which matches any non-null name
            // or code and lists the whole page.
            if (query == null)
                query = string.Empty;

            // UPPER on both the column and the bound pattern makes the match case-insensitive; the
            // same pattern is bound twice, once for Name and once for Code.
            var searchString =
                "UPPER(service.Name) LIKE UPPER(?) OR UPPER(service.Code) LIKE UPPER(?)";
            // Wraps the text for a substring match: "ab" becomes "%ab%". Any % or _ typed by the
            // user still acts as a LIKE wildcard.
            var pattern = $"%{query}%";

            // Values bind in placeholder order: departmentId, the two patterns inside {0}, then
            // limit and offset.
            var services =
                await _dataContextService.QueryWrapper.QueryAsync<DepartmentOrderServiceView>(
                    string.Format(SearchDepartmentOrderServicesQuery, searchString), departmentId, pattern, pattern, limit,
                    offset);
            var list =
                services.Select(x => new DepartmentOrderServiceMaterialView() { Service = x }).ToList();

            // Attaches materials to the search results the same way
            // GetAvaliableServicesForDepartmentOrder does, with one placeholder per returned
            // service.
            var serviceIds = string.Join(",", list.Select(x => "?"));
            var parameters = new List<object> { departmentId };
            parameters.AddRange(list.Select(x => (object)x.Service.ServiceId));
            var materials = await _dataContextService.QueryWrapper.QueryAsync<OrderMaterialView>(
                    string.Format(DepartmentServicesMaterialsQuery, serviceIds), parameters.ToArray());

            foreach (var view in list)
            {
                view.MaterialIds =
                    materials.Where(x => x.ServiceId == view.Service.ServiceId)
                        .Select(x => x.MaterialId)
                        .ToList();
            }

            return list;
        }


        /// <summary>
        /// Returns null when Get yields no record for the department and service pair, so callers
        /// can tell a missing record apart from a false flag.
        /// </summary>
        public async Task<bool?> IsDiscountAllowedForDepartmentService(string departmentId, string serviceId)
        {
            var query = await _dataContextService.DepartmentServiceInfoRepository.Get(x =>
                x.DepartmentId == departmentId && x.ServiceId == serviceId);

            return query?.IsDiscountAllowedForDepartment;
        }
    }
}
