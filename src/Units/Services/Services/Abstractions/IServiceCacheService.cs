/*
 * Declares asynchronous read queries over services: id lookups returning an entity or a view,
 * count-and-offset pages, text searches and batch lookups by lists of codes or ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Entities;

namespace welbeTra.Core.Units.Services.Services.Abstractions
{
    public interface IServiceCacheService
    {
        Task<ServiceEntity> GetService(string serviceId);

        Task<List<ServiceView>> GetServices(int count, int offset);

        Task<List<ServiceView>> GetServicesForDiscount(int count, int offset);

        Task<List<ServiceView>> SearchServicesForDiscount(string query, int count, int offset);

        Task<ServiceView> GetServiceView(string serviceId);

        /// <summary>
        /// The three trailing filters default to null, so a caller may pass only query and paging.
        /// </summary>
        Task<List<ServiceView>> SearchServices(string query, int count, int offset, string categoryId = null, string departmentId = null, bool? isActive = null);

        Task<List<ServiceView>> BulkGetServices(List<string> codes);

        Task<List<ServiceDepartmentIdView>> GetServiceDepartmentIds(List<string> serviceIds, string departmentId);
    }
}
