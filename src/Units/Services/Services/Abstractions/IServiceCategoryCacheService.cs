/*
 * Declares asynchronous reads of service categories: one by id, or the full list with no filter or
 * paging parameters.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Services.Entities;

namespace welbeTra.Core.Units.Services.Services.Abstractions
{
    public interface IServiceCategoryCacheService
    {
        Task<ServiceCategoryEntity> GetServiceCategory(string serviceCategoryId);
        Task<List<ServiceCategoryEntity>> GetServiceCategories();
    }
}
