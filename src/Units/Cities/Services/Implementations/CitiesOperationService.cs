/*
 * Creates and updates cities through the remote cities API, then copies each successful change
 * into the local synced store and announces it through the internal notification hub. Create and
 * update follow the same order: API call first, local upsert second, then a cache read of the
 * stored city passed to the hub. A failed API call returns its error key and leaves local state
 * untouched. Two further methods run raw SQL on the Cities table to detach cities from a region or
 * assign a set of cities to one.
 */
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Cities.API.Abstractions;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Cities.Mappers;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Cities.Services.Implementations
{
	internal class CitiesOperationService : ICitiesOperationService
    {
        private readonly ISyncDataContextService _syncDataContextService;

        private readonly IDataContextService _dataContextService;

        private readonly IInternalNotificationHubService _internalNotificationHubService;

        private readonly ICityCacheService _citiesCacheService;

		private readonly ICitiesApiService _citiesApiService;

		public CitiesOperationService(ISyncDataContextService syncDataContextService, IDataContextService dataContextService, IInternalNotificationHubService internalNotificationHubService, ICityCacheService citiesCacheService, ICitiesApiService citiesApiService)
        {
            _syncDataContextService = syncDataContextService;

            _dataContextService = dataContextService;

            _internalNotificationHubService = internalNotificationHubService;

            _citiesCacheService = citiesCacheService;

			_citiesApiService = citiesApiService;
        }

        /// <summary>
        /// The caller's City is changed in place: after a successful add its Id is replaced with
        /// the id the API returned.
        /// </summary>
        public async Task<TryResult<string>> CreateCity(City city)
        {
	        var response = await _citiesApiService.AddCity(city);

	        if(!response.OperationSucceeded)
		        return TryResult.Create(false, response.ErrorKey);

	        var cityId = response.Result.Id;

			// The id must be set before mapping, so that the local entity is stored under the
			// server-assigned id and the following cache lookup finds it.
			city.Id = cityId;

			await _syncDataContextService.CitiesEntitySyncService.InsertOrUpdateWithoutTime(new List<CityEntity>() { CityMapper.ToEntity(city) });

            var notificationHub = _internalNotificationHubService;

            var citiesEntities = new List<CityEntity>();

            // The cache is read only after the upsert has finished, so the notification carries
            // the stored entity rather than the incoming model.
            citiesEntities.Add(await _citiesCacheService.GetCity(cityId));

            notificationHub.CitiesChanged(citiesEntities);

            return TryResult.Create(true, cityId);
        }

        /// <summary>
        /// Unlike create, the city keeps its own Id, which the API response does not change.
        /// </summary>
        public async Task<TryResult<string>> UpdateCity(City city)
        {
	        var response = await _citiesApiService.EditCity(city);

	        if (!response.OperationSucceeded)
		        return TryResult.Create(false, response.ErrorKey);

            await _syncDataContextService.CitiesEntitySyncService.InsertOrUpdateWithoutTime(new List<CityEntity>() { CityMapper.ToEntity(city) });

            var notificationHub = _internalNotificationHubService;

            var citiesEntities = new List<CityEntity>();

            citiesEntities.Add(await _citiesCacheService.GetCity(city.Id));

            notificationHub.CitiesChanged(citiesEntities);

            return TryResult.Create(true, city.Id);
        }

        /// <summary>
        /// This takes one positional parameter; every city whose RegionId equals it is left with no
        /// region.
        /// </summary>
        private string _removeCitiesFromRegionQuery = @"UPDATE Cities
															    SET RegionId = null
															WHERE RegionId = ?"; 
        public async Task RemoveCitiesFromRegion(string regionId)
        {
            await _dataContextService.CitiesRepository.ExecuteAsync(_removeCitiesFromRegionQuery, regionId);
        }

        private string _addCitiesToRegion = @"UPDATE Cities
											    SET RegionId = ?
											WHERE Id in({0})";
        public async Task AddCitiesToRegion(string regionId, List<string> cityIds)
        {
            // Builds one placeholder for each id; for example, ids ["a","b","c"] give "?,?,?".
            var citiesIdsInQueryFormat = string.Join(",", cityIds.Select(x => "?"));

            // regionId must come first because the SET placeholder comes before the IN list, so
            // the arguments become [regionId,"a","b","c"].
            var queryArguments = new List<object> { regionId };

            queryArguments.AddRange(cityIds);

            await _dataContextService.CitiesRepository.ExecuteAsync(string.Format(_addCitiesToRegion, citiesIdsInQueryFormat), queryArguments.ToArray());
        }
    }
}
