/*
 * Bulk write contract for city entities: delete by a list of city ids, and two upserts that each
 * take and return a list of entities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Cities.Entities;

namespace welbeTra.Core.Units.Cities.Services.Abstractions
{
    public interface ICitiesEntitySyncService
    {
        Task Delete(List<string> cityIds);
        Task<List<CityEntity>> InsertOrUpdate(List<CityEntity> cityEntities);
        Task<List<CityEntity>> InsertOrUpdateWithoutTime(List<CityEntity> cityEntities);
    }
}
