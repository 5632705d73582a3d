/*
 * Pulls updated callouts from the API page by page and mirrors them into the local database.
 * SyncCallouts picks a starting timestamp from local data. SyncRecursiveCallouts then fetches a
 * page and writes addresses, order links, service links and callouts through the sync data
 * context. It calls itself with the page's newest Updated value until a page comes back shorter
 * than the configured page size. Any exception along the way goes to the exception handler and the
 * sync reports false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Addresses.Mappers;
using welbeTra.Core.Units.Callouts.API.Abstractions;
using welbeTra.Core.Units.Callouts.Mappers;
using welbeTra.Core.Units.Callouts.Repositories;
using welbeTra.Core.Units.Callouts.Services.Abstractions;
using welbeTra.Core.Units.Orders.API.Abstractions;
using welbeTra.Core.Settings;

namespace welbeTra.Core.Units.Callouts.Services.Implementations
{
    internal class CalloutSyncService : ICalloutSyncService
    {
        private readonly IDataContextService _dataContextService;
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly ICalloutsApiService _calloutsApiService;


        /// <summary>
        /// Returns the oldest Updated among callouts that have no CalloutOrders rows. When every
        /// callout has links, it falls back to the newest Updated overall, and to 0 when the table
        /// is empty.
        /// </summary>
        private const string GetCalloutsMaxUpdatedString = @"SELECT
IFNULL(MIN(Updated), (SELECT IFNULL(MAX(Updated), 0) FROM Callouts))
FROM Callouts callout LEFT JOIN CalloutOrders callOrders on (callout.Id = callOrders.CalloutId)
WHERE callOrders.CalloutId IS NULL";


        public CalloutSyncService(IDataContextService dataContextService,
            ISyncDataContextService syncDataContextService,
            ICalloutsApiService calloutsApiService
           )
        {
            _dataContextService = dataContextService;
            _syncDataContextService = syncDataContextService;
            _calloutsApiService = calloutsApiService;
        }


        public async Task<bool> SyncCallouts()
        {
            try
            {
                var syncFrom = await _dataContextService.CalloutsRepository
                                                        .ExecuteScalarAsync<long>(GetCalloutsMaxUpdatedString);

                // Starts 10 units earlier so that records at the boundary are fetched again; for
                // example, a stored 1000 requests from 990.
                return await SyncRecursiveCallouts(syncFrom - 10);
            }
            catch (Exception e)
            {
                Mvx.Resolve<IExceptionHandlerService>().HandleException(e);
                return false;
            }
        }


        private async Task<bool> SyncRecursiveCallouts(long from)
        {
            var result = await _calloutsApiService.GetUpdatedCallouts(from)
                .ConfigureAwait(false);

            // A failed API call ends the whole sync with false, and pages written by earlier calls
            // stay in the database.
            if (!result.OperationSucceeded)
            {
                return false;
            }

            var calloutsResult = result.Result.Callouts.ToList();

            var deletedCallouts = calloutsResult.Where(x => x.Deleted).ToList();
            var syncedCallouts = calloutsResult.Where(x => !x.Deleted).ToList();


            // Several callouts may share an address, so duplicates by Id are collapsed to their
            // first occurrence before the upsert.
            var addresses = calloutsResult.Where(x => x.Address != null)
                                          .Select(x => x.Address)
                                          .GroupBy(x => x.Id)
                                          .Select(y => y.First())
                                          .ToList();


            await _syncDataContextService.AddressEntitySyncService.InsertOrUpdate(addresses.ToEntities());

            // Links for every returned callout, deleted or not, are removed first, so the reinsert
            // below replaces the set instead of merging with stale order ids.
            await _syncDataContextService.CalloutOrderEntitySyncService
                .Delete(calloutsResult.Select(x => x.Id).ToList());

            await
                _syncDataContextService.CalloutOrderEntitySyncService
                    .InsertOrUpdate(syncedCallouts.SelectMany(x => CalloutOrderMapper.ToEntities(x.OrderIds, x.Id)).ToList());

            // Services
            await
                _syncDataContextService.CalloutServiceEntitySyncService.Delete(
                    calloutsResult.Select(x => x.Id).ToList());

            await
                _syncDataContextService.CalloutServiceEntitySyncService.InsertOrUpdate(
                    syncedCallouts.SelectMany(x => x.ServiceIds.ToEntities(x.Id)).ToList());

            // Callouts
            await _syncDataContextService.CalloutEntitySyncService.Delete(
                deletedCallouts.Select(x => x.Id)
                    .ToList());
            await _syncDataContextService.CalloutEntitySyncService.InsertOrUpdate(syncedCallouts.ToEntities());

          

            // A short page ends the loop; a full page continues from its largest Updated value.
            if (calloutsResult.Count < AppSettings.DefaultPageSize)
            {
                return true;
            }

            return await SyncRecursiveCallouts(result.Result.Callouts.Max(x => x.Updated));
        }
    }
}
