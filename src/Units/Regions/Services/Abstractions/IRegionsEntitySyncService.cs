/*
 * Declares an async delete by region ids and two upserts of region entities, InsertOrUpdate and
 * InsertOrUpdateWithoutTime, each returning a list.
 */
using welbeTra.Core.Units.Regions.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Regions.Services.Abstractions
{
    public interface IRegionsEntitySyncService
    {
        Task Delete(List<string> regionIds);

        Task<List<RegionEntity>> InsertOrUpdate(List<RegionEntity> regionEntities);

        Task<List<RegionEntity>> InsertOrUpdateWithoutTime(List<RegionEntity> regionEntities);
    }
}
