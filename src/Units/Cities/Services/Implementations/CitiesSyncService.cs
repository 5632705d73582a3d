using System;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Cities.API.Abstractions;
using welbeTra.Core.Units.Cities.Mappers;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using MvvmCross.Platform;

namespace welbeTra.Core.Units.Cities.Services.Implementations
{
    /// <summary>
    /// Pulls city records changed since the newest local one and stores them, one server page per
    /// round; each city carries its RegionId.
    /// </summary>
    internal class CitiesSyncService : ICitiesSyncService
    {
        #region Fields

        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IDataContextService _dataContextService;
        private readonly ICitiesApiService _citiesApiService;

        #endregion


        public CitiesSyncService(ISyncDataContextService syncDataContextService,
            IDataContextService dataContextService,
            ICitiesApiService citiesApiService)
        {
            _syncDataContextService = syncDataContextService;
            _dataContextService = dataContextService;
            _citiesApiService = citiesApiService;
        }

        /// <summary>
        /// False when a page request fails or anything throws; pages saved before that stay saved.
        /// </summary>
        public async Task<bool> SyncCities()
        {
            try
            {
                // The highest stored LastUpdated is the cursor; an empty table gives 0, so the
                // first sync asks for everything.
                var lastUpdated = await _dataContextService.CitiesRepository.ExecuteScalarAsync(
                    "SELECT IFNULL(MAX(LastUpdated), 0) FROM Cities");

                while (true)
                {
                    var response = await _citiesApiService.GetUpdatedCities(lastUpdated).ConfigureAwait(false);

                    if (!response.OperationSucceeded)
                        return false;

                    var cities = response.Result.Cities?.ToList();
                    if (cities == null)
                        return true;

                    await _syncDataContextService.CitiesEntitySyncService.InsertOrUpdate(cities.ToEntities()).ConfigureAwait(false);

                    // A page shorter than DefaultPageSize is the last one.
                    if (cities.Count < AppSettings.DefaultPageSize)
                        return true;

                    lastUpdated = cities.Max(x => x.LastUpdated);
                }
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IExceptionHandlerService>().HandleException(ex);
                return false;
            }
        }
    }
}
