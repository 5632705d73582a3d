/*
 * Declares batch writes of service zone entities: an upsert returning a list, and a delete keyed
 * by user ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Users.Entities;

namespace welbeTra.Core.Units.Users.Services.Abstractions
{
    public interface IServiceZoneEntitySyncService
    {
        Task<List<ServiceZoneEntity>> InsertOrUpdate(List<ServiceZoneEntity> serviceZones);
        Task Delete(List<string> userIds);
    }
}
