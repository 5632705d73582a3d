/*
 * Declares batch writes for service category entities: deletion by an id list and two upsert
 * variants, each returning a list of entities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Services.Entities;

namespace welbeTra.Core.Units.Services.Services.Abstractions
{
    public interface IServiceCategoriesEntitySyncService
    {
        Task Delete(List<string> serviceCategoriesIds);
        Task<List<ServiceCategoryEntity>> InsertOrUpdate(List<ServiceCategoryEntity> serviceCategoriesEntities);
        Task<List<ServiceCategoryEntity>> InsertOrUpdateWithoutTime(List<ServiceCategoryEntity> serviceCategoriesEntities);
    }
}
