/*
 * Pulls material categories changed since the newest locally stored LastUpdated value and writes
 * them to the local store, one page at a time. SyncMaterialCategories reads that watermark from
 * the MaterialCategories table. SyncRecursiveMaterialCategories then fetches a page, upserts it,
 * and calls itself with the page's largest LastUpdated until a page comes back shorter than
 * AppSettings.DefaultPageSize. An unsuccessful API result ends the run with false. Exceptions,
 * including those from nested calls, are sent to the exception handler and also give false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Abstractions;
using MvvmCross.Platform;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Materials.API.Abstractions;
using welbeTra.Core.Units.Materials.Mappers;
using welbeTra.Core.Units.Materials.Models;
using welbeTra.Core.Units.Materials.Services.Abstractions;


namespace welbeTra.Core.Units.Materials.Services.Implementation
{
    internal class MaterialCategoriesSyncService : IMaterialCategoriesSyncService
    {
        private readonly ISyncDataContextService _syncDataContextService;

        private readonly IMaterialCategoriesApiService _materialCategoriesApiService;

        private readonly IDataContextService _dataContextService;

        public MaterialCategoriesSyncService(ISyncDataContextService syncDataContextService,
            IDataContextService dataContextService, IMaterialCategoriesApiService materialCategoriesApiService)
        {
            _syncDataContextService = syncDataContextService;
            _dataContextService = dataContextService;
            _materialCategoriesApiService = materialCategoriesApiService;
        }

        public async Task<bool> SyncMaterialCategories()
        {
            try
            {
                // IFNULL turns an empty table into 0, so the first sync asks for everything
                // updated since 0.
                var last = await _dataContextService.MaterialCategoriesRepository.ExecuteScalarAsync(
                    "SELECT IFNULL(MAX(LastUpdated), 0) FROM MaterialCategories");

                return await SyncRecursiveMaterialCategories(last);
            }
            catch (Exception e)
            {
                // The handler is resolved from the MvvmCross container when the failure happens,
                // not injected through the constructor.
                Mvx.Resolve<IExceptionHandlerService>().HandleException(e);
                return false;
            }
        }

        private async Task<bool> SyncRecursiveMaterialCategories(long from)
        {
            var result = await _materialCategoriesApiService.GetUpdatedMaterialCategories(from)
                .ConfigureAwait(false);

            // A failed page stops the run, but pages already upserted stay stored.
            if (!result.OperationSucceeded)
                return false;

            var materialCategories = result.Result.MaterialCategories;

            await _syncDataContextService.MaterialCategoriesEntitySyncService.InsertOrUpdate(
                    MaterialCategoryMapper.ToEntities(materialCategories))
                .ConfigureAwait(false);

            // A short page means nothing is left to fetch. With a page size of 50, a 49-item page
            // returns true and a 50-item page triggers another request. An empty page ends here
            // too, before Max is called.
            if (materialCategories.Count() < AppSettings.DefaultPageSize)
                return true;

            // The next request starts from the highest LastUpdated in this page.
            return await SyncRecursiveMaterialCategories(materialCategories.Max(x => x.LastUpdated));
        }
    }
}
