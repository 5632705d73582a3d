/*
 * Reads city rows from the local SQLite store through the data context's CitiesRepository. Most
 * lookups run raw SQL with "?" placeholders; the lookup by id uses a predicate instead. Every
 * method either returns the repository's task directly or awaits it and reshapes the result. The
 * class keeps no state beyond the injected data context.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Cities.Services.Abstractions;

namespace welbeTra.Core.Units.Cities.Services.Implementations
{
    /// <summary>
    /// Reads cities from the local database, sorted by Ukrainian name, by region, by department or
    /// by id.
    /// </summary>
    class CityCacheService : ICityCacheService
    {
        readonly IDataContextService _dataContextService;
        #region query

        readonly string CitiesForRegionQuery =
            "SELECT * FROM Cities WHERE RegionId = ? ORDER BY NameUa collate UTF8CI";

        /// <summary>
        /// A city counts as having no region whether RegionId is NULL or an empty string, so both
        /// forms are matched.
        /// </summary>
        readonly string CitiesWithoutRegionQuery =
            "SELECT * FROM Cities WHERE RegionId IS NULL OR RegionId = '' ORDER BY NameUa collate UTF8CI";

        /// <summary>
        /// The placeholder {0} takes one "?" per region id.
        /// </summary>
        readonly string CitiesForRegionsQuery =
            "SELECT * FROM Cities WHERE RegionId IN ({0}) ORDER BY NameUa collate UTF8CI";

        /// <summary>
        /// The join keeps only cities that have a DepartmentCities row for the given department,
        /// and selecting city.* leaves out the link table's columns.
        /// </summary>
        readonly string CitiesForDepartmentQuery =
            @"SELECT city.* FROM Cities city
                INNER JOIN DepartmentCities departmentCity ON (departmentCity.CityId = city.Id)
                WHERE departmentCity.DepartmentId = ?
                ORDER BY city.NameUa collate UTF8CI";

        #endregion

        public CityCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public Task<List<CityEntity>> GetCitiesForRegion(string regionId)
        {
            // regionId is bound to the single "?" as a parameter instead of being spliced into the
            // SQL text.
            return _dataContextService.CitiesRepository.QueryAsync(CitiesForRegionQuery, regionId);
        }

        public Task<List<CityEntity>> GetCitiesWithoutRegion()
        {
            return _dataContextService.CitiesRepository.QueryAsync(CitiesWithoutRegionQuery);
        }

        public async Task<CityEntity> GetCity(string cityId)
        {
            // FirstOrDefault gives null when nothing matches, so an unknown id returns null rather
            // than throwing.
            var data = await _dataContextService.CitiesRepository.GetAll(x => x.Id == cityId);
            return data.FirstOrDefault();
        }

        /// <summary>
        /// Ids are bound in chunks of 999 so each IN-list stays within the parameter limit; the
        /// chunks' results are joined, each chunk sorted on its own.
        /// </summary>
        public async Task<List<CityEntity>> GetCitiesForRegions(IEnumerable<string> regionIds)
        {
            // For example, 2500 ids make chunks of 999, 999 and 502. Each chunk becomes an object
            // array so it can be passed as the query's bound values.
            var chunks = regionIds.Batch(999).Select(x => x.Cast<object>().ToArray());
            // Every chunk query is started before any is awaited, so they run together. For a
            // chunk of 3 ids the IN list reads "?,?,?".
            var data = await Task.WhenAll(chunks.Select(x => _dataContextService.CitiesRepository.QueryAsync(
                string.Format(CitiesForRegionsQuery, string.Join(",", x.Select(_ => "?"))), x)));
            // Task.WhenAll returns results in chunk order, whatever order the queries finish in,
            // so the flattened list follows the chunk order.
            return data.SelectMany(x => x).ToList();
        }

        public Task<List<CityEntity>> GetCitiesForDepartment(string departmentId)
        {
            return _dataContextService.CitiesRepository.QueryAsync(CitiesForDepartmentQuery, departmentId);
        }
    }
}
