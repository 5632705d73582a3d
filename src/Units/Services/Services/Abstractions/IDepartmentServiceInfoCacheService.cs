/*
 * Declares async reads of department service data: per-service department entries, paged and
 * searchable service-material views for department orders, and callout views by category and
 * department. It also declares a discount check. Paging here uses limit, then offset.
 */
using welbeTra.Core.Common.Database.DbView;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.Services.Abstractions
{
    public interface IDepartmentServiceInfoCacheService
    {
        Task<List<DepartmentService>> GetDepartmentServiceInfo(string serviceId);

        Task<List<DepartmentOrderServiceMaterialView>> GetAvaliableServicesForDepartmentOrder(string departmentId, int limit, int offset);

        Task<List<DepartmentOrderServiceMaterialView>> SearchAvaliableServicesForDepartmentOrder(string query, string departmentId, int limit, int offset);

        Task<List<DepartmentCalloutServiceMaterialView>> GetAvaliableServicesForDepartmentCallout(string categoryId, string departmentId);

        /// <summary>
        /// Returns a nullable bool, so callers must handle null as well as true and false.
        /// </summary>
        Task<bool?> IsDiscountAllowedForDepartmentService(string departmentId, string serviceId);
    }
}
