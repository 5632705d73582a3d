/*
 * Declares batch writes of service component entities: an upsert returning a list, and a delete
 * keyed by service ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Services.Entities;

namespace welbeTra.Core.Units.Services.Services.Abstractions
{
    public interface IServiceComponentEntitySyncService
    {
        Task<List<ServiceComponentEntity>> InsertOrUpdate(List<ServiceComponentEntity> serviceComponentEntities);
        Task Delete(List<string> serviceIds);
    }
}
