using System;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Regions.API.Abstractions;
using welbeTra.Core.Units.Regions.Mappers;
using welbeTra.Core.Units.Regions.Services.Abstractions;
using MvvmCross.Platform;

namespace welbeTra.Core.Units.Regions.Services.Implementations
{
    /// <summary>
    /// Pulls region records changed since the newest local one and stores them, one server page per
    /// round. The regions' cities are linked by the city sync, through each city's RegionId.
    /// </summary>
    internal class RegionsSyncService : IRegionsSyncService
    {
        #region Fields

        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IDataContextService _dataContextService;
        private readonly IRegionsApiService _regionsApiService;

        #endregion


        public RegionsSyncService(ISyncDataContextService syncDataContextService,
            IDataContextService dataContextService,
            IRegionsApiService regionsApiService)
        {
            _syncDataContextService = syncDataContextService;
            _dataContextService = dataContextService;
            _regionsApiService = regionsApiService;
        }

        /// <summary>
        /// False when a page request fails or anything throws; pages saved before that stay saved.
        /// </summary>
        public async Task<bool> SyncRegions()
        {
            try
            {
                // The highest stored LastUpdated is the cursor; an empty table gives 0, so the
                // first sync asks for everything.
                var lastUpdated = await _dataContextService.RegionsRepository.ExecuteScalarAsync(
                    "SELECT IFNULL(MAX(LastUpdated), 0) FROM Regions");

                while (true)
                {
                    var response = await _regionsApiService.GetUpdatedRegions(lastUpdated).ConfigureAwait(false);

                    if (!response.OperationSucceeded)
                        return false;

                    var regions = response.Result.Regions?.ToList();
                    if (regions == null)
                        return true;

                    await _syncDataContextService.RegionsEntitySyncService.InsertOrUpdate(regions.ToEntities()).ConfigureAwait(false);

                    // A page shorter than DefaultPageSize is the last one.
                    if (regions.Count < AppSettings.DefaultPageSize)
                        return true;

                    lastUpdated = regions.Max(x => x.LastUpdated);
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
