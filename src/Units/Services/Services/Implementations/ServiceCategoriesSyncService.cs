/*
 * Brings the local service-category table up to date with the API, one page at a time.
 * SyncServiceCategories reads the newest stored LastUpdated value and hands it to the recursive
 * helper. The helper fetches the categories changed since that value, upserts them, and calls
 * itself again from the page's highest LastUpdated. It stops when a page is shorter than
 * AppSettings.DefaultPageSize. Any exception is passed to the resolved exception handler and
 * reported as false.
 */
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Services.API.Abstractions;
using welbeTra.Core.Units.Services.Mappers;
using welbeTra.Core.Units.Services.Services.Abstractions;
using MvvmCross.Platform;
using System.Linq;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.Services.Implementations
{
    internal class ServiceCategoriesSyncService : IServiceCategoriesSyncService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IDataContextService _dataContextService;
        private readonly IServiceCategoriesApiService _serviceCategoriesApiService;
        public ServiceCategoriesSyncService(ISyncDataContextService syncDataContextService
            , IDataContextService dataContextService, IServiceCategoriesApiService serviceCategoriesApiService)
        {
            _syncDataContextService = syncDataContextService;
            _dataContextService = dataContextService;
            _serviceCategoriesApiService = serviceCategoriesApiService;
        }

        public async Task<bool> SyncServiceCategories()
        {
            try
            {
                // IFNULL turns an empty table into 0, so the first sync asks the API for every
                // category.
                var lastUpdated = await _dataContextService.ServiceCategoriesRepository.ExecuteScalarAsync<long>("SELECT IFNULL(MAX(LastUpdated), 0) FROM ServiceCategories");
                return await SyncRecursiveServiceCategories(lastUpdated);
            }
            catch (System.Exception e)
            {
                Mvx.Resolve<IExceptionHandlerService>().HandleException(e);
                return false;
            }
        }

        private async Task<bool> SyncRecursiveServiceCategories(long from)
        {
            var result = await _serviceCategoriesApiService.GetUpdatedServiceCategories(from).ConfigureAwait(false);

            // A failed call ends the sync with false, but pages stored by earlier recursion steps
            // stay written.
            if (!result.OperationSucceeded)
            {
                return false;
            }

            var serviceCategories = result.Result.ServiceCategories;

            await _syncDataContextService.ServiceCategoriesEntitySyncService.InsertOrUpdate(
                ServiceCategoryMapper.ToEntities(serviceCategories)).ConfigureAwait(false);

            // A short page means nothing is left to fetch. For example, with a page size of 50, a
            // page of 50 triggers another request, while a page of 12 or 0 ends the sync with
            // true.
            if (serviceCategories.Count() < AppSettings.DefaultPageSize) return true;

            // The next page starts from the newest timestamp just stored, so each step moves the
            // starting point forward.
            return await SyncRecursiveServiceCategories(serviceCategories.Max(x => x.LastUpdated));
        }
    }
}
