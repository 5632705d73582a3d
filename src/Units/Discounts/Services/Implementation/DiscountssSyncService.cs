/*
 * Pulls changed discounts from the API page by page into the local store. It starts from the
 * newest stored LastUpdated, then for each page upserts the discounts, rewrites their department
 * and service links and recurses from the page's highest LastUpdated. It stops when a page is
 * shorter than the page size. Exceptions from any page reach the catch here, get passed to the
 * exception handler and end the run with false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Discounts.API.Abstractions;
using welbeTra.Core.Units.Discounts.Entities;
using welbeTra.Core.Units.Discounts.Mappers;
using welbeTra.Core.Units.Discounts.Services.Abstractions;

namespace welbeTra.Core.Units.Discounts.Services.Implementation
{
    internal class DiscountssSyncService : IDiscountssSyncService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IDiscountsApiService _discountsApiService;
        private readonly IDataContextService _dataContextService;

        public DiscountssSyncService(ISyncDataContextService syncDataContextService, IDiscountsApiService discountsApiService, IDataContextService dataContextService)
        {
            _syncDataContextService = syncDataContextService;
            _discountsApiService = discountsApiService;
            _dataContextService = dataContextService;
        }

        public async Task<bool> SyncDiscounts()
        {
            try
            {
                // On an empty table IFNULL makes the start 0, so the first run asks for
                // everything. nameof yields the string "Discounts" as the table name.
                var from = await _dataContextService.DiscountsRepository.ExecuteScalarAsync<long>(
                    $"SELECT IFNULL(MAX(LastUpdated), 0) FROM {nameof(Discounts)}");
                return await SyncRecursiveDiscounts(from);
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IExceptionHandlerService>().HandleException(ex);
                return false;
            }
        }

        private async Task<bool> SyncRecursiveDiscounts(long from)
        {
            var result = await _discountsApiService.GetUpdatedDiscounts(from).ConfigureAwait(false);

            // A failed API call stops the chain with false, and pages already written stay in the
            // store.
            if (!result.OperationSucceeded) return false;

            var discounts = result.Result.Discounts;

            await _syncDataContextService.DiscountsEntitySyncService.InsertOrUpdate(discounts.ToEntities()).ConfigureAwait(false);

            // Links for the page's discount ids are deleted before new ones are written, so a link
            // that is gone from the server does not stay in the store.
            await _syncDataContextService.DiscountDepartmentEntitySyncService.Delete(discounts.Select(x => x.Id).ToList());
            // A null DepartmentIds list adds no links, because the extension mapper returns an
            // empty list for null.
            var departmentIds = discounts.SelectMany(x => x.DepartmentIds.ToDiscountDepartmentEntities(x.Id)).ToList();
            await _syncDataContextService.DiscountDepartmentEntitySyncService.ReplaceDiscountDepartments(departmentIds);

            await _syncDataContextService.DiscountServiceEntitySyncService.Delete(discounts.Select(x => x.Id).ToList());
            // The same happens with DiscountServicesIds: null gives no links, and null ids inside
            // the list are skipped.
            var discountServiceIds = discounts.SelectMany(x => x.DiscountServicesIds.ToEntities(x.Id)).ToList();
            await _syncDataContextService.DiscountServiceEntitySyncService.ReplaceDiscountServices(discountServiceIds);

            // If the page size were 50, a page of 50 would fetch again and 49 would finish. An
            // empty page also finishes here, before Max could throw on an empty sequence.
            if (discounts.Count() < AppSettings.DefaultPageSize) return true;

            var updatedResult = await SyncRecursiveDiscounts(discounts.Max(x => x.LastUpdated));
            return updatedResult;
        }
    }
}
