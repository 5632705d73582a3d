/*
 * Reads material categories only from the local repository that the sync service fills, without
 * contacting the server. GetMaterialCategories returns all stored rows, and GetMaterialCategory
 * filters them by Id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Materials.Entities;
using welbeTra.Core.Units.Materials.Services.Abstractions;

namespace welbeTra.Core.Units.Materials.Services.Implementation
{
    internal class MaterialCategoryCacheService: IMaterialCategoryCacheService
    {
        private readonly IDataContextService _dataContextService;

        public MaterialCategoryCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public Task<List<MaterialCategoryEntity>> GetMaterialCategories()
        {
            return _dataContextService.MaterialCategoriesRepository.GetAll();
        }

        public async Task<MaterialCategoryEntity> GetMaterialCategory(string materialCategoryId)
        {
            var result = await _dataContextService.MaterialCategoriesRepository.GetAll(x => x.Id == materialCategoryId);
            // Gives null when no stored row has this Id. If several rows match, the first one the
            // repository returns is used.
            return result.FirstOrDefault();
        }
    }
}
