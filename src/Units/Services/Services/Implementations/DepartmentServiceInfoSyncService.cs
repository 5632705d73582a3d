/*
 * Pulls changed department service info records from the server page by page and applies each page
 * to the local database. The starting point is the newest Updated value already stored locally.
 * SyncDepartmentServiceInfo reads that starting point and hands it to
 * SyncRecursiveDepartmentServiceInfo. That method applies one page, removing deleted records,
 * upserting the rest and rebuilding their material links, then calls itself with the page's
 * highest Updated value. Any exception is passed to the resolved exception handler and reported as
 * false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Services.API.Abstractions;
using welbeTra.Core.Units.Services.Mappers;
using welbeTra.Core.Units.Services.Services.Abstractions;
using MvvmCross.Platform;

namespace welbeTra.Core.Units.Services.Services.Implementations
{
    internal class DepartmentServiceInfoSyncService : IDepartmentServiceInfoSyncService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IDataContextService _dataContextService;
        private readonly IServicesApiService _servicesApiService;

        public DepartmentServiceInfoSyncService(ISyncDataContextService syncDataContextService, IDataContextService dataContextService, IServicesApiService servicesApiService)
        {
            _syncDataContextService = syncDataContextService;
            _dataContextService = dataContextService;
            _servicesApiService = servicesApiService;
        }

        public async Task<bool> SyncDepartmentServiceInfo()
        {
            try
            {
                // IFNULL turns an empty table into 0, so a first sync asks the server for every
                // record.
                var from = await _dataContextService.DepartmentServiceInfoRepository.ExecuteScalarAsync<long>("SELECT IFNULL(MAX(Updated), 0) FROM DepartmentServiceInfo");
                return await SyncRecursiveDepartmentServiceInfo(from);
            }
            catch (Exception ex)
            {
                // Exceptions thrown anywhere in the recursion surface here, so pages applied
                // before the failure stay written while the caller sees false.
                Mvx.Resolve<IExceptionHandlerService>().HandleException(ex);
                return false;
            }
        }

        private async Task<bool> SyncRecursiveDepartmentServiceInfo(long from)
        {
            // A failed request returns false without touching the database for this page; earlier
            // pages remain applied.
            var result = await _servicesApiService.GetUpdatedDepartmentServiceInfo(from).ConfigureAwait(false);
            if (!result.OperationSucceeded)
            {
                return false;
            }

            var deletedDepartmentServiceInfoIds = result.Result.DepartmentServiceInfos.Where(x => x.IsDeleted).Select(x => x.Id).ToList();

            await _syncDataContextService.DepartmentServiceInfoEntitySyncService.Delete(deletedDepartmentServiceInfoIds).ConfigureAwait(false);
            // Material links of deleted records are removed too, so no link points at a removed
            // record.
            await _syncDataContextService.MaterialDepartmentServiceEntitySyncService.DeleteMaterialDepartmentServices(deletedDepartmentServiceInfoIds).ConfigureAwait(false);

            var departmentServiceInfos = result.Result.DepartmentServiceInfos.Where(x => !x.IsDeleted).ToList();

            await _syncDataContextService.DepartmentServiceInfoEntitySyncService.InsertOrUpdate(departmentServiceInfos.ToEntities()).ConfigureAwait(false);

            // Existing links of every upserted record are cleared first, so after reinsertion the
            // stored links match the record's current MaterialIds instead of accumulating old
            // ones.
            await _syncDataContextService.MaterialDepartmentServiceEntitySyncService.DeleteMaterialDepartmentServices(departmentServiceInfos.Select(y => y.Id).ToList()).ConfigureAwait(false);

            var materialDepartmentServiceInfo = departmentServiceInfos.SelectMany(y => MaterialDepartmentServiceMapper.ToEntities(y.MaterialIds, y.DepartmentId, y.ServiceId, y.Id)).ToList();

            await _syncDataContextService.MaterialDepartmentServiceEntitySyncService.InsertMaterialDepartmentService(materialDepartmentServiceInfo).ConfigureAwait(false);
            // The count includes deleted records; a short page ends the sync, e.g. with a page
            // size of 50, a page of 12 returns true while exactly 50 requests another page.
            if (result.Result.DepartmentServiceInfos.Count() < AppSettings.DefaultPageSize)
            {
                return true;
            }

            // The next request starts at this page's newest Updated value, deleted records
            // included.
            return await SyncRecursiveDepartmentServiceInfo(result.Result.DepartmentServiceInfos.Max(x => x.Updated));
        }
    }
}
