/*
 * Declares async region reads: all regions, paged lists with or without an active filter, a single
 * entity by id, and paged search by query and active flag. It also returns region views, either
 * all of them or one by id. Paging parameters come as count, then offset.
 */
using welbeTra.Core.Units.Regions.DbViews;
using welbeTra.Core.Units.Regions.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Regions.Services.Abstractions
{
    public interface IRegionCacheService
    {
        Task<List<RegionEntity>> GetRegions(int count, int offset);

        Task<List<RegionEntity>> GetRegions();

        Task<List<RegionEntity>> GetRegionsWithActive(bool isActive, int count, int offset);

        Task<RegionEntity> GetRegion(string regionId);
        
        Task<List<RegionEntity>> SearchRegions(string query, bool isActive, int count, int offset);
       
        Task<List<RegionView>> GetRegionViews();
        
        Task<RegionView> GetRegionView(string regionId);
    }
}
