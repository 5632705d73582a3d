/*
 * Brings order refunds changed on the server into the local OrderRefunds table, one page at a
 * time. SyncOrderRefunds reads the newest local Updated value and passes it to
 * SyncRecursiveOrderRefunds. That method fetches refunds updated after the value and inserts or
 * updates them. It then repeats from the page's highest Updated until a page is shorter than
 * AppSettings.DefaultPageSize. An exception is handed to the resolved IExceptionHandlerService and
 * returns false, and a failed API call also returns false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.OrderRefunds.API.Abstractions;
using welbeTra.Core.Units.OrderRefunds.Mappers;
using welbeTra.Core.Units.OrderRefunds.Services.Abstractions;
using MvvmCross.Platform;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.OrderRefunds.Entities;
using welbeTra.Core.Units.OrderRefunds.Models;

namespace welbeTra.Core.Units.OrderRefunds.Services.Implementation
{
    internal class OrderRefundsSyncService : IOrderRefundsSyncService
    {
        #region Fields

        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IOrderRefundsApiService _orderRefundsApiService;
        private readonly IDataContextService _dataContextService;
        #endregion

        #region Constructors

        public OrderRefundsSyncService(ISyncDataContextService syncDataContextService, IOrderRefundsApiService orderRefundsApiService, IDataContextService dataContextService)
        {
            _syncDataContextService = syncDataContextService;
            _orderRefundsApiService = orderRefundsApiService;
            _dataContextService = dataContextService;
        }

        #endregion

        #region IOrderRefundsSyncService implementation

        /// <summary>
        /// Synchronizes the orderRefunds.
        /// </summary>
        /// <returns>A Ok/error task</returns>
        public async Task<bool> SyncOrderRefunds()
        {
            try
            {
                // IFNULL turns the empty-table case into 0, so a first sync asks for every refund
                // updated after 0.
                var lastOrderRefundsUpdated = await _dataContextService.OrderRefundsRepository.ExecuteScalarAsync<long>("SELECT IFNULL(MAX(Updated), 0) FROM OrderRefunds");
                return await SyncRecursiveOrderRefunds(lastOrderRefundsUpdated);
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IExceptionHandlerService>().HandleException(ex);
                return false;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Synchronizes the OrderRefunds modified after timestamp.
        /// </summary>
        /// <param name="from">Timestamp.</param>
        /// <returns>Boolean that returns true if there was no error</returns>
        private async Task<bool> SyncRecursiveOrderRefunds(long from)
        {
            var updatedOrderRefunds = await _orderRefundsApiService.GetUpdatedOrderRefunds(from).ConfigureAwait(false);

            // On failure nothing is written for this page, and rows stored from earlier pages stay
            // in place.
            if (updatedOrderRefunds.OperationSucceeded)
            {
                var onlineOrderRefunds = updatedOrderRefunds.Result.OrderRefunds.ToList();

                await _syncDataContextService.OrderRefundEntitySyncService.InsertOrUpdate(onlineOrderRefunds.ToEntities()).ConfigureAwait(false);

                // With a page size of 50, a page of 50 rows leads to another request, while 49 or
                // 0 rows ends the sync with true.
                if (onlineOrderRefunds.Count < AppSettings.DefaultPageSize)
                    return true;

                // Each recursion starts from the highest Updated just stored; for example, a full
                // page whose newest row has Updated 1700 continues with a request from 1700.
                return await SyncRecursiveOrderRefunds(onlineOrderRefunds.Max(x => x.Updated));
            }

            return false;
        }
        #endregion
    }
}
