/*
 * Creates and edits regions by sending each change to the remote regions API first. Only when that
 * call succeeds does it mirror the change into the local synced store, relink the region's cities
 * and raise a regions-changed notification. A remote failure returns its error key and leaves
 * local data, city links and notifications untouched. Both operations return the region id on
 * success.
 */
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Regions.API.Abstractions;
using welbeTra.Core.Units.Regions.Entities;
using welbeTra.Core.Units.Regions.Mappers;
using welbeTra.Core.Units.Regions.Models;
using welbeTra.Core.Units.Regions.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Regions.Services.Implementations
{
    public class RegionOperationService : IRegionOperationService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IInternalNotificationHubService _internalNotificationHubService;
        private readonly ICitiesOperationService _citiesOperationService;
        private readonly IRegionsApiService _regionsApiService;


        public RegionOperationService(ISyncDataContextService syncDataContextService, IInternalNotificationHubService internalNotificationHubService,
            ICitiesOperationService citiesOperationService, IRegionsApiService regionsApiService)
        {
            _syncDataContextService = syncDataContextService;
            _internalNotificationHubService = internalNotificationHubService;
            _citiesOperationService = citiesOperationService;
            _regionsApiService = regionsApiService;
        }


        public async Task<TryResult<string>> CreateRegion(Region region)
        {
            var fromRemote = await _regionsApiService.AddRegion(region);
            if (!fromRemote.OperationSucceeded)
                return TryResult.Create(false, fromRemote.ErrorKey);

            // The id comes from the server's reply and is written onto the region before ToEntity
            // runs, so the stored and notified entities carry it.
            string id = fromRemote.Result.Id;
            region.Id = id;
            await _syncDataContextService.RegionsEntitySyncService.InsertOrUpdateWithoutTime(new List<RegionEntity> { region.ToEntity() });

            // A null or empty CityIds list skips linking, because the lifted comparison null > 0
            // is false.
            if (region.CityIds?.Count > 0)
                await _citiesOperationService.AddCitiesToRegion(id, region.CityIds);

            // Sent last, after the local store and city links have been updated.
            _internalNotificationHubService.RegionsChanged(new RegionEntity[] { region.ToEntity() });

            return TryResult.Create(true, id);
        }


        public async Task<TryResult<string>> UpdateRegion(Region region)
        {
            var fromRemote = await _regionsApiService.EditRegion(region);
            if (!fromRemote.OperationSucceeded)
                return TryResult.Create(false, fromRemote.ErrorKey);

            await _syncDataContextService.RegionsEntitySyncService.InsertOrUpdateWithoutTime(new List<RegionEntity> { region.ToEntity() });

            // Only a non-empty list replaces the links: existing ones are removed first, then the
            // new set is added. A null or empty list keeps the current links.
            if (region.CityIds?.Count > 0)
            {
                await _citiesOperationService.RemoveCitiesFromRegion(region.Id);
                await _citiesOperationService.AddCitiesToRegion(region.Id, region.CityIds);
            }

            _internalNotificationHubService.RegionsChanged(new RegionEntity[] { region.ToEntity() });

            return TryResult.Create(true, region.Id);
        }
    }
}
