/*
 * Pulls the open duties from the API and upserts them into local storage through the entity sync
 * service. It returns true only when both steps finish without error.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Platform;

using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Duties.API.Abstractions;
using welbeTra.Core.Units.Duties.Mappers;
using welbeTra.Core.Units.Duties.Services.Abstractions;

namespace welbeTra.Core.Units.Duties.Services.Implementation
{
    class DutiesSyncService : IDutiesSyncService
    {
        readonly ISyncDataContextService _syncDataContextService;
        readonly IDutiesApiService _dutiesApiService;

        public DutiesSyncService(ISyncDataContextService syncDataContextService, IDutiesApiService dutiesApiService)
        {
            _syncDataContextService = syncDataContextService;
            _dutiesApiService = dutiesApiService;
        }

        public async Task<bool> SyncDuties()
        {
            try
            {
                var response = await _dutiesApiService.GetOpenDuties().ConfigureAwait(false);

                // When the API reports a failure, it returns false without touching local data.
                if (!response.OperationSucceeded)
                {
                    return false;
                }

                // Maps the response duties to entities and hands them to InsertOrUpdate. Ids
                // already stored are updated and the rest are inserted.
                await _syncDataContextService.DutiesEntitySyncService
                                             .InsertOrUpdate(DutyMapper.ToEntities(response.Result.Duties))
                                             .ConfigureAwait(false);

                return true;

            }
            catch (Exception ex)
            {
                // Any exception from the fetch, the mapping or the storage is passed to the
                // exception handler resolved from the MvvmCross container, with no user
                // notification, and the method reports false.
                var mvxLog = Mvx.Resolve<IExceptionHandlerService>();

                mvxLog.HandleExceptionWithoutNotify(ex);

                return false;
            }
        }
    }
}
