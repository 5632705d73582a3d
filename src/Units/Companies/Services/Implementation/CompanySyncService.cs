/*
 * Brings the Companies table up to date with the server by paging through companies changed since
 * the newest stored LastUpdated. SyncCompanies reads that cursor. SyncRecursiveCompanies then
 * fetches a page, upserts it and calls itself with the page's largest LastUpdated until a page
 * shorter than the default page size arrives. Any exception along the way goes to the resolved
 * exception handler and is reported as false, and pages already stored stay stored.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Companies.API.Abstractions;
using welbeTra.Core.Units.Companies.Mappers;
using welbeTra.Core.Units.Companies.Models;
using MvvmCross.Platform;

namespace welbeTra.Core.Units.Companies.Services.Implementation
{
    class CompanySyncService : Abstractions.ICompanySyncService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly ICompaniesApiService _companiesApiService;
        private readonly IDataContextService _dataContextService;

        public CompanySyncService(ISyncDataContextService syncDataContextService, ICompaniesApiService companiesApiService, IDataContextService dataContextService)
        {
            _syncDataContextService = syncDataContextService;
            _companiesApiService = companiesApiService;
            _dataContextService = dataContextService;
        }

        public async Task<bool> SyncCompanies()
        {
            try
            {
                // IFNULL gives 0 on an empty table, so a first sync asks for everything updated
                // after 0.
                var updatedTime = await _dataContextService.CompaniesRepository
                    .ExecuteScalarAsync<long>("SELECT IFNULL(MAX(LastUpdated), 0) FROM Companies");
                var result = await SyncRecursiveCompanies(updatedTime);
                return result;
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IExceptionHandlerService>().HandleException(ex);
                return false;
            }
        }

        private async Task<bool> SyncRecursiveCompanies(long from)
        {
            var getCompaniesResult = await _companiesApiService.GetUpdatedCompanies(from).ConfigureAwait(false);
            // A failed request ends the sync with false, and pages written earlier are kept.
            if (!getCompaniesResult.OperationSucceeded)
            {
                return false;
            }

            var companies = getCompaniesResult.Result.Companies;
            await _syncDataContextService.CompanyEntitySyncService.InsertOrUpdate(companies.ToEntities())
                .ConfigureAwait(false);

            // The request asked for DefaultPageSize items, so a short page means no more changes,
            // while a full page may have more after it. An empty page also ends here with true.
            if (companies.Count() < AppSettings.DefaultPageSize)
            {
                return true;
            }
            // The next page starts after this page's newest stamp: if the newest LastUpdated in
            // the page is 1700, the next request sends last_updated_after 1700.
            var result = await SyncRecursiveCompanies(companies.Max(x => x.LastUpdated));
            return result;
        }
    }
}
