/*
 * Declares batch writes of service entities: two upsert variants returning entity lists, and a
 * delete by a list of service ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Services.Entities;

namespace welbeTra.Core.Units.Services.Services.Abstractions
{
    public interface IServicesEntitySyncService
    {
        Task<List<ServiceEntity>> InsertOrUpdate(List<ServiceEntity> serviceEntities);

        Task<List<ServiceEntity>> InsertOrUpdateWithoutTime(List<ServiceEntity> serviceEntities);

        Task Delete(List<string> serviceIds);
    }
}
