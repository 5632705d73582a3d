/*
 * Reads region records from the local database through the data-context service, returning either
 * full RegionEntity rows or RegionView projections of id and name. Most queries sort by NameUa in
 * an inner subquery and then filter and page with LIMIT/OFFSET outside it, so pages follow name
 * order. Search builds its WHERE clause at run time from the query words and binds every value
 * through positional ? parameters, whose order must match the placeholders. The service keeps no
 * state beyond the injected data context.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Regions.Entities;
using welbeTra.Core.Units.Regions.DbViews;
using welbeTra.Core.Units.Regions.Services.Abstractions;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.Units.Regions.Services.Implementations
{
    class RegionCacheService : IRegionCacheService
    {
        readonly IDataContextService _dataContextService;
        #region query

        /// <summary>
        /// Paging is applied to the already sorted subquery, so with count 20 and offset 40 the
        /// result is rows 41 to 60 in name order.
        /// </summary>
        readonly string RegionsQuery = $"SELECT * FROM (SELECT * FROM Regions ORDER BY NameUa collate UTF8CI)  LIMIT ? OFFSET ?";

        /// <summary>
        /// The first placeholder takes the active flag as an integer, followed by count and offset.
        /// </summary>
        readonly string RegionsWithActiveQuery = $"SELECT * FROM (SELECT * FROM Regions ORDER BY NameUa collate UTF8CI) region WHERE region.IsActive = ? LIMIT ? OFFSET ?";

        /// <summary>
        /// SearchRegions fills {0} with one LIKE clause per search word, and the three remaining
        /// placeholders take the active flag, count and offset in that order.
        /// </summary>
        readonly string SearchRegionsString =
            "SELECT * FROM (SELECT * FROM(SELECT * FROM Regions where {0}) ORDER BY NameUa collate UTF8CI) region WHERE region.IsActive = ?  LIMIT ? OFFSET ? ";

        /// <summary>
        /// Maps NameUa to the Name column of RegionView, for all regions in name order and without
        /// paging.
        /// </summary>
        readonly string GetRegionsViewsQuery =
            $@"SELECT
                region.Id as Id,
                region.NameUa as Name
                FROM (SELECT * FROM Regions ORDER BY NameUa collate UTF8CI) region";

        readonly string GetRegionViewQuery =
            $@"SELECT
                    region.Id as Id,
                    region.NameUa as Name
                FROM Regions region WHERE region.Id = ?";

        /// <summary>
        /// Unlike the other listing queries, this one sorts without the UTF8CI collation.
        /// </summary>
        readonly string GetAllRegionsQuery = $"Select * From Regions Order by NameUa";

        #endregion

        public RegionCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }
        public Task<List<RegionEntity>> GetRegions(int count, int offset)
        {
            return _dataContextService.RegionsRepository.QueryAsync(RegionsQuery, count, offset);
        }

        public Task<List<RegionEntity>> GetRegions()
        {
            return _dataContextService.RegionsRepository.QueryAsync(GetAllRegionsQuery);
        }
        public Task<List<RegionEntity>> GetRegionsWithActive(bool isActive, int count, int offset)
        {
            // Convert.ToInt32 turns true into 1 and false into 0 for comparison with the IsActive
            // column.
            var boolNumber = Convert.ToInt32(isActive);
            return _dataContextService.RegionsRepository.QueryAsync(RegionsWithActiveQuery, boolNumber, count, offset);
        }

        public async Task<RegionEntity> GetRegion(string regionId)
        {
            var data =
                await _dataContextService.RegionsRepository.GetAll(x => x.Id == regionId);
            // Returns null when no region has the given id.
            return data.FirstOrDefault();
        }

        public Task<List<RegionEntity>> SearchRegions(string query, bool isActive, int count, int offset)
        {
            if (query == null) query = string.Empty;
            // Each space splits off a word, and a name matches if any word occurs in it.
            // Consecutive spaces yield no empty parts.
            var queryParts = query.SearchWords();
            // For the words "kyiv" and "lviv" this yields "UPPER(NameUa) LIKE ? OR UPPER(NameUa)
            // LIKE ?".
            var sqlSearchString = string.Join(" OR ",
                queryParts.Select(queryPart => "UPPER(NameUa) LIKE ?"));
            var boolNumber = Convert.ToInt32(isActive);
            // Each word is upper-cased and wrapped in % so that it matches anywhere in the
            // upper-cased name: "kyiv" becomes "%KYIV%". The list puts the words first, then the
            // active flag, count and offset, matching the order of the placeholders.
            var parameters = queryParts.Select(queryPart => (object)$"%{queryPart.ToUpper()}%").ToList();
            parameters.Add(boolNumber);
            parameters.Add(count);
            parameters.Add(offset);
            var data = _dataContextService.QueryWrapper
                .QueryAsync<RegionEntity>(string.Format(SearchRegionsString, sqlSearchString), parameters.ToArray());
            return data;
        }

        public Task<List<RegionView>> GetRegionViews()
        {
            return _dataContextService.QueryWrapper.QueryAsync<RegionView>(GetRegionsViewsQuery);
        }

        public async Task<RegionView> GetRegionView(string regionId)
        {
            var view =
                await _dataContextService.QueryWrapper.QueryAsync<RegionView>(GetRegionViewQuery, regionId);
            // Null when the id matches no row.
            return view.FirstOrDefault();
        }
    }
}
