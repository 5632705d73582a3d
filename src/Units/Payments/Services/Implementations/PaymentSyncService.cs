/*
 * Brings the local Payments table up to date with the server. SyncPayments reads the newest stored
 * LastUpdated value. SyncRecursivePayments then fetches one page of payments changed after it,
 * writes the page through the sync data context, and calls itself with that page's highest
 * LastUpdated until a page comes back short. Both methods pass any exception to the handler
 * resolved from Mvx and return false, so callers only see a bool.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Payments.API.Abstractions;
using welbeTra.Core.Units.Payments.Mappers;
using welbeTra.Core.Units.Payments.Services.Abstractions;

using MvvmCross.Platform;

namespace welbeTra.Core.Units.Payments.Services.Implementations
{
    internal class PaymentSyncService : IPaymentSyncService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IPaymentApiService _paymentApiService;
        private readonly IDataContextService _dataContextService;

        public PaymentSyncService(
            IDataContextService dataContextService,
            IPaymentApiService paymentApiService,
            ISyncDataContextService syncDataContextService)
        {
            _dataContextService = dataContextService;
            _paymentApiService = paymentApiService;
            _syncDataContextService = syncDataContextService;
        }

        #region Public
        public async Task<bool> SyncPayments()
        {
            bool taskResult;
            try
            {
                // IFNULL turns the MAX of an empty table into 0, so a first sync asks for
                // everything changed after timestamp 0.
                long timestamp = await _dataContextService.PaymentRepository
                                                          .ExecuteScalarAsync("SELECT IFNULL(MAX(LastUpdated), 0) FROM Payments");
                taskResult = await SyncRecursivePayments(timestamp);
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IExceptionHandlerService>().HandleException(ex);
                taskResult = false;
            }
            return taskResult;
        }

        #endregion

        #region Private
        private async Task<bool> SyncRecursivePayments(long from)
        {
            bool taskResult;
            try
            {
                var tryApiResult = await _paymentApiService.GetUpdatedPayments(from).ConfigureAwait(false);
                if (!tryApiResult.OperationSucceeded)
                {
                    taskResult = false;
                }
                else
                {
                    var payments = tryApiResult.Result.Payments;
                    await _syncDataContextService.PaymentEntitySyncService
                                                 .InsertOrUpdate(payments.ToEntities()).ConfigureAwait(false);
                    // A page shorter than DefaultPageSize, which is also the count sent in the
                    // request, means nothing is left. For example, with a page size of 100, a page
                    // of 37 ends the loop while a page of 100 recurses. An empty page also ends
                    // here, so Max below never runs on an empty list.
                    if (payments.Count < AppSettings.DefaultPageSize)
                    {
                        taskResult = true;
                    }
                    else
                    {
                        taskResult = await SyncRecursivePayments(payments.Max(x => x.LastUpdated));
                    }
                }
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IExceptionHandlerService>().HandleException(ex);
                taskResult = false;
            }
            return taskResult;
        }
        #endregion
    }
}
