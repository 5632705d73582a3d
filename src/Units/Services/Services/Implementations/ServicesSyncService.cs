/*
 * Pulls changed services from the API into local SQLite storage, one page at a time. SyncServices
 * finds the newest LastUpdated already stored and passes it to SyncRecursiveServices, which
 * fetches a page, upserts the service rows, rebuilds their component rows, and calls itself with
 * the page's newest stamp until a short page arrives. An exception anywhere is reported to
 * IExceptionHandlerService and turned into false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Services.API.Abstractions;
using welbeTra.Core.Units.Services.Mappers;
using welbeTra.Core.Units.Services.Models;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Services.DTO;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Services.Abstractions;

namespace welbeTra.Core.Units.Services.Services.Implementations
{
    internal class ServicesSyncService : IServicesSyncService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IDataContextService _dataContextService;
        private readonly IServicesApiService _servicesApiService;

        public ServicesSyncService(ISyncDataContextService syncDataContextService,
                                   IDataContextService dataContextService,
                                   IServicesApiService servicesApiService)
        {
            _syncDataContextService = syncDataContextService;
            _dataContextService = dataContextService;
            _servicesApiService = servicesApiService;
        }

        public async Task<bool> SyncServices()
        {
            try {
                // IFNULL makes an empty Services table yield 0, so the first sync asks for every
                // service.
                var lastUpdated = await _dataContextService.ServicesRepository.ExecuteScalarAsync("SELECT IFNULL(MAX(LastUpdated), 0) FROM Services");
                return await SyncRecursiveServices(lastUpdated);
            } catch (Exception ex) {
                Mvx.Resolve<IExceptionHandlerService>().HandleException(ex);
                return false;
            }
        }

        private async Task<bool> SyncRecursiveServices(long from)
        {
            var result = await _servicesApiService.GetUpdatedServices(from).ConfigureAwait(false);
            // A failed call stops the sync at this page; rows saved from earlier pages stay
            // stored.
            if (!result.OperationSucceeded)
                return false;

            var tests = result.Result.Services.ToList();


            await _syncDataContextService.ServicesEntitySyncService.InsertOrUpdate(tests.ToEntities()).ConfigureAwait(false);
            // Existing components of these services are deleted before reinserting, so components
            // the server no longer lists do not remain.
            await _syncDataContextService.ServiceComponentEntitySyncService.Delete(tests.Select(x => x.Id).ToList()).ConfigureAwait(false);

            var departmentIdServiceComponentIds =
                tests
                .Select(x => new KeyValuePair<string, IEnumerable<string>>(x.Id, x.ComponentIds))
                .ToList();
            var testComponentEntities = departmentIdServiceComponentIds
                                        .SelectMany(x => x.Value.ToServiceComponentEntities(x.Key))
                                        .ToList();

            await _syncDataContextService.ServiceComponentEntitySyncService.InsertOrUpdate(testComponentEntities).ConfigureAwait(false);

            // A page smaller than DefaultPageSize is taken as the last; with a size of 50, a page
            // of 12 ends the sync while a page of 50 triggers another request.
            if (tests.Count < AppSettings.DefaultPageSize) return true;

            // The next request starts from the newest stamp in this page, such as 1700 when that
            // is the largest LastUpdated returned.
            return await SyncRecursiveServices(tests.Max(x => x.LastUpdated));
        }
    }
}
