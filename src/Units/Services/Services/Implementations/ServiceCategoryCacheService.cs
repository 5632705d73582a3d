/*
 * Reads service categories from the local repository without contacting the API, either a single
 * category matched by Id or the whole table.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Services.Abstractions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.Services.Implementations
{
    internal class ServiceCategoryCacheService : IServiceCategoryCacheService
    {
        private readonly IDataContextService _dataContextService;
        private const string GetServiceCategoryString = "SELECT * FROM ServiceCategories WHERE Id = ?";

        public ServiceCategoryCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public Task<ServiceCategoryEntity> GetServiceCategory(string serviceCategoryId)
        {
            // The category is matched by exact string equality on Id through a repository
            // predicate.
            return _dataContextService.ServiceCategoriesRepository.Get(x => x.Id == serviceCategoryId);
        }

        public Task<List<ServiceCategoryEntity>> GetServiceCategories()
        {
            // Returns every stored category, with no filtering or ordering applied here.
            return _dataContextService.ServiceCategoriesRepository.GetAll();
        }
    }
}
